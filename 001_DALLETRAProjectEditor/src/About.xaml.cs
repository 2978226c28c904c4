using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace DALLETRA.ProjectEditor
{
	/// <summary>
	/// Interaction logic for about.xaml
	/// </summary>
	public partial class About : Window
	{
		public About()
		{
			// Loads the window content from About.xaml; named elements exist only after this call.
			InitializeComponent();
		}
	}
}
