using System.Windows;
using System.Windows.Controls;
using DALLETRA.ViewModel;

namespace DALLETRA.ProjectEditor
{
	/// <summary>
	/// Interaction logic for BreakpointEditorWindow.xaml
	/// </summary>
	public partial class BreakpointEditorWindow : Window
	{
		/// <summary>
		/// Registered without metadata, so the default is null and changes raise no callback;
		/// bindings see null until a caller assigns it.
		/// </summary>
		public static readonly DependencyProperty BehaviourProperty = DependencyProperty.Register(
			"Behaviour", typeof(CompositePauseBehaviourViewModel), typeof(BreakpointEditorWindow));

		public CompositePauseBehaviourViewModel Behaviour
		{
			get { return (CompositePauseBehaviourViewModel)GetValue(BehaviourProperty); }
			set { SetValue(BehaviourProperty, value); }
		}

		public BreakpointEditorWindow()
		{
			InitializeComponent();
			// The dialog's grid takes the selections the editor publishes for its owner.
			((PropertyGridViewModel)PropertyGrid.DataContext).Owner = WorkspaceOwners.BreakpointEditor;
		}
	}
}
