/*
 * Runs an action on a thread-pool thread through delegate BeginInvoke while a modal dialog, bound
 * to this object, shows a title and description and offers a cancel command. When the action
 * finishes, its callback records any exception and closes the dialog through the dialog's
 * dispatcher; Show then rethrows that exception on the calling thread. A close attempt before
 * completion is intercepted and turned into the cancel command. That command disables itself,
 * shows the cancel description and runs the caller's cancel action.
 */
using DALLETRA.MvvmCore;
using System;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.Windows;
using System.Windows.Input;

namespace DALLETRA.ProjectEditor.Services
{
    internal sealed class CancellableOperationInstance : ViewModelBase
    {
        #region Private members

        private CancellableOperationDialogue m_dialogue;
        /// <summary>
        /// Set when the operation ends or when cancel is requested; once true, Dialogue_Closing
        /// lets the window close.
        /// </summary>
        private bool m_opConcluded;
        private string m_title;
        private string m_description;
        private bool m_canCancel = true;
        /// <summary>
        /// Holds an exception captured on the worker thread so Show can rethrow it after the dialog
        /// closes.
        /// </summary>
        private ExceptionDispatchInfo m_opError;

        #endregion

        #region Constructors

        public CancellableOperationInstance()
        {
        }

        #endregion

        #region External API

        public void Show(string title, string description, string cancelDescription, Action operation, Action cancelAction)
        {
            this.Title = title;
            this.Description = description;
            this.CancelCommand = new RelayCommand(
                _ => this.ExecuteCancelAction(cancelDescription, cancelAction),
                    _ => this.m_canCancel);

            this.m_dialogue = new CancellableOperationDialogue()
            {
                Owner = Application.Current.MainWindow,
                DataContext = this,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };

            this.m_dialogue.Closing += this.Dialogue_Closing;

            // The operation starts before ShowDialog because ShowDialog blocks. If the operation
            // finishes first, its close is queued on the dispatcher and handled once the dialog's
            // message loop runs.
            this.StartOperation(operation);
            this.m_dialogue.ShowDialog();

            // ExceptionDispatchInfo.Throw keeps the worker thread's stack trace; only an error
            // captured before the dialog closed is rethrown here.
            if (this.m_opError != null)
            {
                this.m_opError.Throw();
            }
        }

        #region Private Implementation

        private void StartOperation(Action operation)
        {
            // Delegate BeginInvoke runs the action on a thread-pool thread and calls EndOperation
            // on that thread when it finishes.
            operation.BeginInvoke(this.EndOperation, operation);
        }

        private void EndOperation(IAsyncResult result)
        {
            // NOTE  The async state is the operation that was invoked through
            //       BeginInvoke; it is needed to conclude the call.
            var act = (Action)result.AsyncState;
            try
            {
                // EndInvoke rethrows any exception the operation raised, which is how failures
                // reach the catch below.
                act.EndInvoke(result);
            }
            catch (Exception ex)
            {
                this.m_opError = ExceptionDispatchInfo.Capture(ex);
            }

            // m_opConcluded is set just before Close so the Closing handler lets this close
            // through instead of treating it as a cancel request; both run on the dialog's thread.
            var dispatcherAction = new Action(() =>
                {
                    this.m_opConcluded = true;
                    this.m_dialogue.Close();
                });

            this.m_dialogue.Dispatcher.BeginInvoke(dispatcherAction);
        }

        /// <summary>
        /// Clearing m_canCancel makes the command's CanExecute false, and
        /// InvalidateRequerySuggested makes bound buttons query it again. Setting m_opConcluded
        /// stops the next close request from being intercepted. A null cancel action is skipped.
        /// </summary>
        private void ExecuteCancelAction(string cancelDescription, Action action)
        {
            this.m_canCancel = false;
            this.m_opConcluded = true;
            this.Description = cancelDescription;
            CommandManager.InvalidateRequerySuggested();

            if (action != null)
            {
                action();
            }
        }

        /// <summary>
        /// A close attempt while the operation runs is turned into a cancel request and the window
        /// stays open; once cancel has run, a further close goes through.
        /// </summary>
        private void Dialogue_Closing(object sender, CancelEventArgs e)
        {
            if (this.m_opConcluded)
            {
                return;
            }

            e.Cancel = true;

            var cmd = this.CancelCommand;
            if (cmd != null && cmd.CanExecute(null))
            {
                cmd.Execute(null);
            }
        }

        #endregion

        #endregion

        #region Properties

        public string Title
        {
            get { return this.m_title; }
            private set
            {
                SetProperty(ref this.m_title, value, () => this.Title);
            }
        }

        public string Description
        {
            get { return this.m_description; }
            private set
            {
                SetProperty(ref this.m_description, value, () => this.Description);
            }
        }

        public ICommand CancelCommand { get; private set; }

        #endregion
    }
}
