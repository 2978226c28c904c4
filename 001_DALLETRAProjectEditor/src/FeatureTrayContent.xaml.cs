/*
 * Supplies the feature tray pane as dockable workspace content, exported through MEF as the view
 * for the feature tray view model, with a separate instance created for each import.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel.Composition;
using Cinch;
using DALLETRA.ViewModel;
using MEFedMVVM.ViewModelLocator;
namespace DALLETRA.ProjectEditor
{
    /// <summary>
    /// Interaction logic for FeatureTrayContent.xaml
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ExportViewFor(typeof(FeatureTrayViewModel))]
    [DockableContentMetadata(WorkspaceDockableContentViews.FeatureTrayView)]
    [ExportAsDockableContent]
    public partial class FeatureTrayContent : WorkspaceDockableContent
    {
        public FeatureTrayContent()
        {
            // Builds the pane's visual tree from its XAML; all other behaviour comes from the XAML
            // and the view model.
            InitializeComponent();
        }
    }
}
