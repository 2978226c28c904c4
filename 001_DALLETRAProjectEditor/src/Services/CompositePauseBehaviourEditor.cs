/*
 * Opens the breakpoint editor as a modal dialog for a composite pause behaviour view model and
 * reports whether the user accepted it.
 */
namespace DALLETRA.ProjectEditor.Services
{
    using System.ComponentModel.Composition;
    using System.Windows;
    using System.Windows.Data;
    using MEFedMVVM.ViewModelLocator;
    using DALLETRA.ViewModel;
    using DALLETRA.ViewModel.Reference;
    using DALLETRA.ViewModel.Services.Contracts;

    [ExportService(ServiceType.Runtime, typeof(ICompositePauseBehaviourEditor))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class CompositePauseBehaviourEditor :
        LongOperationPerformer,
        ICompositePauseBehaviourEditor
    {
        public CompositePauseBehaviourEditor()
        {
        }

        public bool Edit(CompositePauseBehaviourViewModel viewModel)
        {
            BreakpointEditorWindow bew = null;

            // bew is assigned only inside this action, so the ShowDialog call below relies on
            // PerformLongOperation having run the action before it returns.
            PerformLongOperation(() =>
                {
                    bew = new BreakpointEditorWindow();
                    bew.Owner = Application.Current.MainWindow;

                    Binding binding = new Binding("BehaviourViewModel");
                    binding.Mode = BindingMode.TwoWay;
                    bew.SetBinding(BreakpointEditorWindow.BehaviourProperty, binding);

                    // Set after the two-way binding is in place, so the value is also pushed to
                    // the binding's BehaviourViewModel source when one exists.
                    bew.Behaviour = viewModel;
                }
            );

            bool? result = bew.ShowDialog();
            // A null dialog result counts as false.
            return result == true ? true : false;
        }
    }
}
