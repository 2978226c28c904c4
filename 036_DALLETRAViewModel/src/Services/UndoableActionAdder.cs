/*
 * Runs work inside named undo/redo transactions and records undoable actions on an undo/redo
 * service. PerformOperationWithinUndoableTransaction starts a transaction, runs the callback, and
 * commits only when the callback returns true. It aborts when the callback returns false or
 * throws. TryAddUndoableAction builds an action of the requested type by reflection and passes it
 * to the service, but skips this while an undo or redo is in progress. A shared MEF export binds
 * the base class to the project-level undo/redo instance.
 */
namespace DALLETRA.ViewModel.Services
{
    using MEFedMVVM.ViewModelLocator;
    using DALLETRA.Common;
    using DALLETRA.MvvmCore.Contracts;
    using DALLETRA.ViewModel.Services.Contracts;
    using System;
    using System.ComponentModel.Composition;

    [ExportService(ServiceType.Both, "ProjectUndoableActionAdder", typeof(IUndoableActionAdder))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class ProjectUndoableActionAdder : UndoableActionAdder
    {
        [ImportingConstructor]
        public ProjectUndoableActionAdder([Import("ProjectUndoRedo", typeof(IUndoRedo))]IUndoRedo undoRedo)
            : base(undoRedo)
        { }
    }

    internal class UndoableActionAdder : IUndoableActionAdder
    {
        public UndoableActionAdder(IUndoRedo undoRedo)
        {
            ArgumentValidator.CheckForNullReference(undoRedo, "undoRedo");
            UndoRedo = undoRedo;
        }

        public void PerformOperationWithinUndoableTransaction(string name, bool undoable, Func<bool> operation)
        {
            var undoRedo = UndoRedo;
            undoRedo.StartTransaction(name);
            // Starts false so that if the operation throws, the finally block aborts instead of
            // committing, and the exception still propagates afterwards.
            bool operationSucceeded = false;
            try
            {
                operationSucceeded = operation();
            }
            finally
            {
                if (operationSucceeded)
                {
                    undoRedo.CommitTransaction(undoable);
                }
                else
                {
                    undoRedo.AbortTransaction();
                }
            }
        }

        public bool TryAddUndoableAction<T>(params object[] args) where T : IUndoableAction
        {
            var undoRedo = UndoRedo;
            // Despite its name, this first means no undo or redo is running; while one is, nothing
            // is created and false is returned.
            var hasUndoRedoBegun = !undoRedo.UndoRedoInProgress;
            if (hasUndoRedoBegun)
            {
                // The args must fit a constructor of T in count and type, otherwise Activator
                // throws.
                var undoableAction = (T)Activator.CreateInstance(typeof(T), args);
                // From here the result is whatever the service's TryAdd reports.
                hasUndoRedoBegun = undoRedo.TryAdd(undoableAction);
            }

            return hasUndoRedoBegun;
        }

        public IUndoRedo UndoRedo { get; private set; }
    }
}
