using System.Windows;

namespace DALLETRA.FrameworkToolkit.Wpf.Services
{
	/// <summary>
	/// The window of <see cref="WebPageViewerManager"/>, showing one web page in Browser.
	/// </summary>
	public partial class WebPageViewerWindow : Window
	{
		public WebPageViewerWindow()
		{
			InitializeComponent();
		}
	}
}
