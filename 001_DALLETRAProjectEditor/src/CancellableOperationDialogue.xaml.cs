/*
 * A WPF window that MEF exports as the view for a cancellable operation instance, with a new,
 * unshared part made for each request.
 */
using System.ComponentModel.Composition;
using System.Windows;
using DALLETRA.ViewModel;
using MEFedMVVM.ViewModelLocator;

namespace DALLETRA.ProjectEditor
{
    /// <summary>
    /// Interaction logic for CancellableOperationDialogue.xaml
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ExportViewFor(typeof(Services.CancellableOperationInstance))]
    [ExportAsWindow(WorkspaceWindowViews.OperationDialogueView)]
    public partial class CancellableOperationDialogue : Window
    {
        public CancellableOperationDialogue()
        {
            // Builds the window's content from its XAML, since the class adds no logic of its own.
            InitializeComponent();
        }        
    }
}
