/*
 * View model for a progress dialog that appears only when an operation runs longer than the
 * provider's delay. The constructor copies the provider's name and cancellable flag, hooks its
 * name and percent events and starts a one-shot timer. When the timer elapses, the dialog is built
 * on its own STA thread with this monitor as DataContext. Synchronise, a base-class hook, runs the
 * actions it is given on that dialog's dispatcher, or drops them while no dialog exists. Until
 * Dispose sets m_canClose, close attempts routed through ClosingCommand are refused. Dispose then
 * unhooks the provider, stops the timer and wait cursor, and closes the dialog.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Input;

using Cinch;
using DALLETRA.Common;
using DALLETRA.ViewModel.Services.Contracts;

using DALLETRA.MvvmCore;
using DALLETRA.Resources;
using DALLETRA.WpfCommon;

using Timer = System.Timers.Timer;

namespace DALLETRA.ProjectEditor.Services
{
    internal sealed class LongOperationMonitor : ViewModelBase, IDisposable
    {
        #region Construction

        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification = "OpenFeedbackDialog gets called from an async method.")]
        public LongOperationMonitor(ILongOperationFeedbackProvider provider)
        {
            ArgumentValidator.CheckForNullReference(provider, "provider");

            // The wait cursor is created at construction, before any dialog shows, and kept until
            // Dispose.
            m_waitCursor = new ApplicationWaitCursor();
            m_timer = new Timer
            {
                AutoReset = false,
                Interval = 1000 * provider.Delay // convert from seconds to ms
            };
            m_timer.Elapsed += Timer_Elapsed;
            m_timer.Enabled = true;

            OperationName = provider.OperationName;
            IsCancellable = provider.IsCancellable;

            // Both handlers re-read the value from the provider rather than from the event
            // arguments.
            provider.OperationNameChanged += Provider_OperationNameChanged;
            provider.PercentCompleteChanged += Provider_PercentCompleteChanged;

            CancelCommand = new RelayCommand(ExecuteCancelCommand);
            ClosingCommand = new SimpleCommand<object, EventToCommandArgs>(ExecuteClosingCommand);

            CancelButtonText = TextResources.ButtonText_Cancel;
            m_provider = provider;
        }

        #endregion Construction

        #region Properties

        public string Title
        {
            get
            {
                return m_title;
            }
            private set
            {
                SetProperty(ref m_title, value, () => Title);
            }
        }

        #region OperationName

        private void Provider_OperationNameChanged(object sender, EventArgs e)
        {
            OperationName = m_provider.OperationName;
        }

        public string OperationName
        {
            get
            {
                return m_operationName;
            }
            private set
            {
                SetProperty(ref m_operationName, value, () => OperationName);
            }
        }

        #endregion OperationName

        #region PercentComplete

        private void Provider_PercentCompleteChanged(object sender, EventArgs e)
        {
            PercentComplete = m_provider.PercentComplete;
        }

        public double PercentComplete
        {
            get
            {
                return m_percentComplete;
            }
            private set
            {
                // Values are clamped to 0..100 before storing, so 150 stores 100 and -5 stores 0;
                // CompletedFraction is re-announced only when SetProperty reports a change.
                CoercePercentage(ref value);
                if (SetProperty(ref m_percentComplete, value, () => PercentComplete))
                {
                    OnPropertyChanged(() => CompletedFraction);
                }
            }
        }

        public double CompletedFraction
        {
            get
            {
                // Scales the clamped percentage to 0..1, so 42 gives 0.42.
                return PercentComplete / 100;
            }
        }

        #endregion PercentComplete

        #region IsCancellable

        public bool IsCancellable
        {
            get;
            private set;
        }

        #endregion IsCancellable

        #region CancelCommand

        public ICommand CancelCommand
        {
            get;
            private set;
        }

        private void ExecuteCancelCommand(object param)
        {
            Cancel();
        }

        private void Cancel()
        {
            // Setting CancelButtonEnabled to false also stops ExecuteClosingCommand from
            // requesting cancellation a second time.
            CancelButtonEnabled = false;
            CancelButtonText = TextResources.ButtonText_Wait;
            m_provider.Cancel();
        }

        #endregion CancelCommand

        #region ClosingCommand

        public ICommand ClosingCommand
        {
            get;
            private set;
        }

        // Cinch's command passes the event arguments, so the closing event can be cancelled.
        private void ExecuteClosingCommand(EventToCommandArgs args)
        {
            // Until Dispose sets m_canClose every close is refused; the first refused close also
            // requests cancellation, so closing the dialog acts like the Cancel button.
            if (!m_canClose)
            {
                // The cast requires the command to be bound to a cancellable event such as
                // Window.Closing.
                var e = (CancelEventArgs)args.EventArgs;
                e.Cancel = true;

                if (CancelButtonEnabled)
                {
                    Cancel();
                }
            }
        }

        #endregion ClosingCommand

        #region CancelButtonText

        public string CancelButtonText
        {
            get
            {
                return m_cancelButtonText;
            }
            private set
            {
                SetProperty(ref m_cancelButtonText, value, () => CancelButtonText);
            }
        }

        #endregion CancelButtonText

        #region CancelButtonEnabled

        public bool CancelButtonEnabled
        {
            get
            {
                return m_cancelButtonEnabled;
            }
            private set
            {
                SetProperty(ref m_cancelButtonEnabled, value, () => CancelButtonEnabled);
            }
        }

        #endregion CancelButtonEnabled

        #endregion Properties

        #region Utility Methods

        private void CoercePercentage(ref double value)
        {
            if (value < 0)
            {
                value = 0;
            }
            else if (value > 100)
            {
                value = 100;
            }
        }

        protected override void Synchronise(Action action)
        {
            // Runs the action asynchronously on the dialog's thread; before the timer has opened
            // the dialog, the action is dropped.
            InvokeOnDialogDispatcher(action);
        }

        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            OpenFeedbackDialog();
        }

        private void OpenFeedbackDialog()
        {
            // create a dialog and pass it this monitor as its data context
            // note: dialog must be created on the UI thread from which it will run
            var thread = new Thread(() =>
            {
                // m_dialog is written here on the dialog thread and read from other threads, which
                // is why InvokeOnDialogDispatcher copies it to a local first.
                m_dialog = new LongOperationFeedbackDialog { DataContext = this };
                
                m_dialog.Closed += (object s, EventArgs e) =>
                {
                    // Shutting down the dispatcher on close lets Dispatcher.Run return, so the
                    // thread finishes.
                    m_dialog.Dispatcher.InvokeShutdown();                    
                };

                m_dialog.Show();
                System.Windows.Threading.Dispatcher.Run();
            });

            // WPF windows need a single-threaded apartment, and IsBackground keeps this thread
            // from holding the process open.
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
        }

        private void InvokeOnDialogDispatcher(Action action)
        {
            // Copied once so the null check and the call see the same dialog even if the field
            // changes between them.
            LongOperationFeedbackDialog dialog = m_dialog;
            if (dialog != null)
            {
                dialog.Dispatcher.BeginInvoke(action);
            }
        }

        #endregion Utility Methods

        #region IDisposable Members

        public void Dispose()
        {
            // Set first so the Close requested below is not refused by ExecuteClosingCommand.
            m_canClose = true;

            m_provider.OperationNameChanged -= Provider_OperationNameChanged;
            m_provider.PercentCompleteChanged -= Provider_PercentCompleteChanged;

            m_timer.Dispose();
            m_waitCursor.Dispose();
            // The close is queued on the dialog thread; if the timer never fired there is no
            // dialog and nothing is queued.
            InvokeOnDialogDispatcher(() => m_dialog.Close());
        }

        #endregion

        #region Fields

        private string m_title;
        private string m_operationName;
        private double m_percentComplete;
        /// <summary>
        /// Starts true, so cancelling stays possible until Cancel has run once.
        /// </summary>
        private bool m_cancelButtonEnabled = true;
        private bool m_canClose;
        private string m_cancelButtonText;
        private ApplicationWaitCursor m_waitCursor;
        private Timer m_timer;
        private ILongOperationFeedbackProvider m_provider;
        private LongOperationFeedbackDialog m_dialog;

        #endregion Fields
    }
}
