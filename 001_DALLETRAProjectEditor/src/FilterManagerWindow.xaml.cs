using System.Windows;
using System.Windows.Controls;
using System.ComponentModel.Composition;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.ViewModel;
using DALLETRA.ProjectEditor.UserControls;
using Cinch;

namespace DALLETRA.ProjectEditor
{
    /// <summary>
    /// Interaction logic for FilterManagerWindow.xaml
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ExportViewFor(typeof(FilterManagerWindowViewModel))]
    [ExportAsWindow(WorkspaceWindowViews.FilterManagementWindowView)]
    public partial class FilterManagerWindow : Window
    {
        /// <summary>
        /// NonShared yields a new window for each import, which matters because a closed WPF Window
        /// cannot be shown again.
        /// </summary>
        public FilterManagerWindow()
        {
            InitializeComponent();
            // The dialog's builder, tray and cache publish to, and follow, the dialog's own grid
            // and builder rather than the main window's.
            ((WorkspaceViewModelBase)PropertyGrid.DataContext).Owner = ((WorkspaceViewModelBase)Builder.DataContext).Owner =
                ((WorkspaceViewModelBase)Tray.DataContext).Owner = ((WorkspaceViewModelBase)Cache.DataContext).Owner = WorkspaceOwners.FilterManager;
        }
    }
}
