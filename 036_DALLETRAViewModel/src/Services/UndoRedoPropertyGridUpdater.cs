/*
 * Makes the property grid refresh after every undo and redo by sending a "RefreshPropertyGrid"
 * mediator message with a null payload. MEF exports it as a shared IPostUndoRedoService.
 */
namespace DALLETRA.ViewModel.Services
{
    using System;
    using System.ComponentModel.Composition;
    using DALLETRA.Common;
    using DALLETRA.MvvmCore.Contracts;
    using MEFedMVVM.ViewModelLocator;

    [ExportService(ServiceType.Both, typeof(IPostUndoRedoService))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class UndoRedoPropertyGridUpdater : IPostUndoRedoService
    {
        private IMediator m_mediator;

        [ImportingConstructor]
        public UndoRedoPropertyGridUpdater(IMediator mediator)
        {
            ArgumentValidator.CheckForNullReference(mediator, "mediator");
            this.m_mediator = mediator;
        }

        public Action PostUndoAction
        {
            // Each access returns a new delegate; the undo and redo actions behave identically.
            get { return () => this.UpdatePropertyGrid(); }
        }

        public Action PostRedoAction
        {
            get { return () => this.UpdatePropertyGrid(); }
        }

        private void UpdatePropertyGrid()
        {
            this.m_mediator.NotifyColleagues<object>("RefreshPropertyGrid", null);
        }
    }
}
