/*
 * Provides undo and redo commands and the undo and redo stacks of whichever IUndoRedo service the
 * mediator last named as active. A "SetActiveUndoRedoService" message swaps that service in and
 * raises change notifications for both stacks. With no service set, both stacks read as one shared
 * empty array and every command is disabled. The single-step commands call Undo or Redo once,
 * while the "many" commands take a stack entry and undo or redo down to it. Each operation is
 * wrapped in "UndoRedoStarted" and "UndoRedoEnded" messages, then "BatchRefreshConnectionManager",
 * even when it throws.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows.Input;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.ViewModel.Reference;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel
{
    /// <summary>
    /// Shared creation means the MEF container hands the same instance to every importer, so all
    /// views bind to one set of stacks and commands.
    /// </summary>
    [ExportViewModel("DALLETRA.ViewModel.UndoManagerViewModel")]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class UndoManagerViewModel : MediatorViewModel
    {
        [ImportingConstructor]
        public UndoManagerViewModel( IMediator mediator ) : base(mediator)
        {
            UndoCommand = new RelayCommand(ExecuteUndoCommand, CanExecuteUndoCommand);
            UndoManyCommand = new RelayCommand(ExecuteUndoManyCommand, CanExecuteUndoCommand);
            RedoCommand = new RelayCommand(ExecuteRedoCommand, CanExecuteRedoCommand);
            RedoManyCommand = new RelayCommand(ExecuteRedoManyCommand, CanExecuteRedoCommand);
        }

        protected override void AcquireMediatorMessageHandlerInfo(MediatorRegistrar registrar)
        {
            base.AcquireMediatorMessageHandlerInfo(registrar);
            // The active service changes only through this message; the payload's Data becomes the
            // new UndoRedo.
            registrar.Add<WorkspaceOwnerInfo<IUndoRedo>>("SetActiveUndoRedoService", SetUndoRedoService);
        }

        private void SetUndoRedoService(WorkspaceOwnerInfo<IUndoRedo> info)
        {
            UndoRedo = info.Data;
        }

        private IUndoRedo m_undoRedo;
        public IUndoRedo UndoRedo
        {
            get
            {
                return m_undoRedo;
            }
            set
            {
                // Bound stack views re-read UndoStack and RedoStack only when SetProperty reports
                // a change, because both getters forward to the current service.
                if (SetProperty(ref m_undoRedo, value, () => UndoRedo))
                {
                    OnPropertyChanged(() => UndoStack);
                    OnPropertyChanged(() => RedoStack);
                }
            }
        }

        /// <summary>
        /// A zero-length array stands in for both stacks when no service is set, so bindings get an
        /// empty collection rather than null and Count stays 0.
        /// </summary>
        private static readonly IUndoableAction[] s_dummyStack = new IUndoableAction[0];

        public ICollection<IUndoableAction> UndoStack
        {
            get
            {
                if (m_undoRedo != null)
                {
                    return m_undoRedo.UndoStack;
                }
                return s_dummyStack;
            }
        }

        public ICollection<IUndoableAction> RedoStack
        {
            get
            {
                if (m_undoRedo != null)
                {
                    return m_undoRedo.RedoStack;
                }
                return s_dummyStack;
            }
        }

        public ICommand UndoCommand { get; private set; }

        private bool CanExecuteUndoCommand(object parameter)
        {
            // UndoManyCommand also uses this test, so both undo commands are enabled only while a
            // service is set, it is Enabled and it has at least one entry.
            return m_undoRedo != null && m_undoRedo.Enabled && UndoStack.Count > 0;
        }

        private void ExecuteUndoCommand(object parameter)
        {
            ExecuteSingleOperation(ur => ur.Undo());
        }

        public ICommand UndoManyCommand { get; private set; }

        private void ExecuteUndoManyCommand(object parameter)
        {
            // A parameter that is not an IUndoableAction becomes null, which GetActionsCount turns
            // into a count of 0.
            IUndoableAction parameterAction = parameter as IUndoableAction;
            ExecuteManyOperations(UndoStack, parameterAction, (ur, i) => ur.Undo(i));
        }

        public ICommand RedoCommand { get; private set; }

        private bool CanExecuteRedoCommand(object parameter)
        {
            return m_undoRedo != null && m_undoRedo.Enabled && RedoStack.Count > 0;
        }

        private void ExecuteRedoCommand(object parameter)
        {
            ExecuteSingleOperation(ur => ur.Redo());
        }

        private void ExecuteSingleOperation(Action<IUndoRedo> undoRedoAction)
        {
            // The field is copied into a local first, so the lambda works on the service read here
            // rather than reading m_undoRedo again later.
            IUndoRedo undoRedo = m_undoRedo;
            if (undoRedo != null)
            {
                ExecuteAction(() => undoRedoAction(undoRedo));
            }
        }

        public ICommand RedoManyCommand { get; private set; }

        private void ExecuteRedoManyCommand(object parameter)
        {
            IUndoableAction parameterAction = parameter as IUndoableAction;
            ExecuteManyOperations(RedoStack, parameterAction, (ur, i) => ur.Redo(i));
        }

        /// <summary>
        /// Counts entries in the stack's enumeration order up to and including the target. For a
        /// stack enumerating A, B, C with target B the result is 2. A null target gives 0, and a
        /// target that is not found gives the full count, here 3.
        /// </summary>
        private int GetActionsCount(IUndoableAction targetUndoableAction, ICollection<IUndoableAction> stack)
        {
            int result = 0;
            if (targetUndoableAction != null)
            {
                foreach(var action in stack)
                {
                    result++;
                    if (action == targetUndoableAction)
                        break;
                }
            }

            return result;
        }

        private void ExecuteManyOperations(ICollection<IUndoableAction> stack, IUndoableAction targetUndoableAction, Action<IUndoRedo, int> undoRedoAction)
        {
            IUndoRedo undoRedo = m_undoRedo;
            if (undoRedo == null)
                return;

            // The count has to be taken before the operation runs, because undoing or redoing
            // changes the stack that is being counted.
            int actionCount = GetActionsCount(targetUndoableAction, stack);
            ExecuteAction(() => undoRedoAction(undoRedo, actionCount));

            // make sure command option is updated
            System.Windows.Input.CommandManager.InvalidateRequerySuggested();
        }
        
        private void ExecuteAction(Action action)
        {
            // Listeners get "UndoRedoStarted" before the operation. The finally block still sends
            // the end and refresh messages if the action throws, and the exception then carries on
            // to the caller.
            Mediator.NotifyColleagues<object>("UndoRedoStarted", null);
            try
            {
                action();
            }
            finally
            {
                Mediator.NotifyColleagues<object>("UndoRedoEnded", null);
                Mediator.NotifyColleagues<object>("BatchRefreshConnectionManager", null);
            }
        }
    }
}
