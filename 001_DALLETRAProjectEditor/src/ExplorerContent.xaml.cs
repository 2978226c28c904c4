/*
 * Supplies the explorer pane as dockable workspace content, exported through MEF as the view for
 * the explorer view model, with a separate instance created for each import.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel.Composition;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.ViewModel;
using DALLETRA.ProjectEditor.UserControls;

namespace DALLETRA.ProjectEditor
{
    /// <summary>
    /// Interaction logic for ExplorerContent.xaml
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ExportViewFor(typeof(ExplorerViewModel))]
    [DockableContentMetadata(WorkspaceDockableContentViews.ExplorerView)]
    [ExportAsDockableContent]
    public partial class ExplorerContent : WorkspaceDockableContent
    {
        public ExplorerContent()
        {
            // Builds the pane's visual tree from its XAML; all other behaviour comes from the XAML
            // and the view model.
            InitializeComponent();
        }
    }
}
