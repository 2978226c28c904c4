using System.Windows;

namespace DALLETRA.FrameworkToolkit.Wpf.Services
{
	/// <summary>
	/// The window of <see cref="ParametersPromptManager"/>; everything it shows comes from the
	/// manager set as its DataContext.
	/// </summary>
	public partial class ParametersPromptWindow : Window
	{
		public ParametersPromptWindow()
		{
			InitializeComponent();
		}
	}
}
