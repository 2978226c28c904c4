using System.Windows;
using DALLETRA.ViewModel;

namespace DALLETRA.ProjectEditor
{
	/// <summary>
	/// Interaction logic for FindResultsContent.xaml
	/// </summary>
	public partial class FindResultsContent : WorkspaceDockableContent
	{
		public FindResultsContent()
			: base()
		{
			// Builds the panel's visual tree from its XAML; named controls are null before this
			// call.
			InitializeComponent();
		}
	}
}
