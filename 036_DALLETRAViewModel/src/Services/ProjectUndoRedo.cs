/*
 * Exports the project's undo/redo service to MEFedMVVM; all behaviour comes from the UndoRedo base
 * class.
 */
using MEFedMVVM.ViewModelLocator;
using System.ComponentModel.Composition;

namespace DALLETRA.ViewModel.Services
{
    /// <summary>
    /// The shared policy makes the MEF container give every importer the same instance.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [ExportService(ServiceType.Both, "ProjectUndoRedo", typeof(Contracts.IUndoRedo))]
    sealed class ProjectUndoRedo : UndoRedo
    {
        /// <summary>
        /// MEF supplies these four imports, which pass unchanged to the base.
        /// </summary>
        [ImportingConstructor]
        public ProjectUndoRedo(DALLETRA.MvvmCore.Contracts.IUndoManager undoManager,
            Contracts.IPasswordPromptNegationManager promptNegationManager,
            Contracts.IBatchManager batchManager, Contracts.IBaseSettingsStore store)
            : base(undoManager, promptNegationManager, batchManager, store)
        {
        }
    }
}
