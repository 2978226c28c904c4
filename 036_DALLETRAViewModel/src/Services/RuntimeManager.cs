/*
 * Runs one interactive project at a time through the runtime service and reports its state to the
 * rest of the UI through mediator messages. Start clears the output, begins asynchronous execution
 * and stores the project and the run's keyed handle. Every later control or query call reads that
 * handle and does nothing while none is stored. Service callbacks are not posted to the UI
 * context, so output text, interrupt and feature notifications and resets are marshalled through
 * the UI synchroniser. The stored state is cleared when the run concludes, when the service
 * becomes unavailable, or when the application closes.
 */
using System;
using System.ComponentModel.Composition;
using System.ServiceModel;
using System.Windows.Input;

using DALLETRA.Common;
using DALLETRA.Events;
using DALLETRA.FrameworkAdapter;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.TransformFramework.Server;
using DALLETRA.TransformFramework.Server.Services;
using DALLETRA.ViewModel.Reference;
using DALLETRA.ViewModel.Services.Contracts;

using TR = DALLETRA.Resources.TextResources;

namespace DALLETRA.ViewModel.Services
{
    /// <summary>
    /// The shared creation policy makes MEF hand the same instance to importers of either exported
    /// contract. UseSynchronizationContext false keeps WCF from dispatching callbacks on the UI
    /// context, which is why the callbacks below call Synchronise themselves.
    /// </summary>
    [Export(typeof(IRuntimeManager))]
    [Export(typeof(IRuntimeOutputTextSource))]
    [CallbackBehavior(UseSynchronizationContext = false)]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class RuntimeManager : LongOperationPerformer,
                                           IRuntimeManager,
                                           IRuntimeOutputTextSource,
                                           IProjectInteractionCallback,
                                           IOutputServiceCallback,
                                           IInterruptServiceCallback,
                                           IStatusServiceCallback,
                                           IDiscardable
    {
        private readonly IMediator m_mediator;
        private readonly IPasswordPromptNegationManager m_promptNegationManager;
        private readonly IMessageBoxHelper m_helper;
        private readonly IInteractiveRuntimeService m_runtimeService;

        /// <summary>
        /// The current run's project and handle, null whenever no run is stored. Callback threads
        /// read them without a lock, so methods copy them into locals before use.
        /// </summary>
        private IProject m_project;
        private IKeyedAsyncResult m_kar;

        [ImportingConstructor]
        public RuntimeManager(IInteractiveRuntimeService runtimeService,
                              IMediator mediator,
                              IPasswordPromptNegationManager promptNegationManager,
                              IMessageBoxHelper helper)
        {
            ArgumentValidator.CheckForNullReference(runtimeService, "runtimeService");
            ArgumentValidator.CheckForNullReference(mediator, "mediator");
            ArgumentValidator.CheckForNullReference(promptNegationManager, "promptNegationManager");
            ArgumentValidator.CheckForNullReference(helper, "helper");

            m_runtimeService = runtimeService;
            m_mediator = mediator;
            m_promptNegationManager = promptNegationManager;
            m_helper = helper;

            // Unsubscribed again in Discard.
            m_runtimeService.ServiceAvailabilityChanged += Adapter_ServiceAvailabilityChanged;

            // On application close, any stored run is stopped and the state is reset.
            mediator.RegisterHandler<object>("ApplicationClosing", StopIfNecessaryAndReset);
        }

        #region event handlers

        /// <summary>
        /// Only a loss of availability (Data false) resets the state; becoming available again
        /// changes nothing here.
        /// </summary>
        private void Adapter_ServiceAvailabilityChanged(object sender, EventArgs<bool> e)
        {
            if (!e.Data)
            {
                Synchronise(() => Reset());
            }
        }

        #endregion

        #region IRuntimeManager Members

        /// <summary>
        /// Begins execution with this instance as the callback object and ProjectConcluded as the
        /// completion callback. The run array from the core Start becomes the async state.
        /// </summary>
        public bool Start(IProject project, bool withFeedback)
        {
            return Start(project,
                         (a, run) => a.BeginExecute(project,
                                             withFeedback,
                                             this,
                                             ProjectConcluded,
                                             run));
        }

        public bool Start(IProject project, CommaSeparableString startupData, bool withFeedback)
        {
            return Start(project,
                         (a, run) => a.BeginExecute(project,
                                             startupData,
                                             withFeedback,
                                             this,
                                             ProjectConcluded,
                                             run));
        }

        /// <summary>
        /// The result becomes true only after the lambda has stored the handle and written the
        /// starting message. Any exception caught here writes its message and clears the project
        /// and handle.
        /// </summary>
        private bool Start(IProject project, Func<IInteractiveRuntimeService, object, IKeyedAsyncResult> func)
        {
            bool result = false;

            try
            {
                PerformLongOperation(() =>
                {
                    // Raises TextCleared so listeners drop the previous run's output before the
                    // new run writes any.
                    OnCleared();

                    m_project = project;
                    // The run's own handle reaches its completion callback as the state object;
                    // the lock holds the callback back until the handle is stored.
                    var run = new IKeyedAsyncResult[1];
                    lock (run)
                    {
                        // The same handle goes into m_kar so the control methods can pass its Id
                        // to the service.
                        m_kar = run[0] = func(m_runtimeService, run);
                    }

                    WriteLineToOutput(TR.Runtime_ProjectStarting);

                    result = true;
                });
            }
            catch (Exception e)
            {
                WriteLineToOutput(e.Message);

                m_project = null;
                m_kar = null;
                result = false;
            }

            // Success sends running true and paused false; failure sends running false and paused
            // true.
            SetProjectIsRunning(result);
            SetProjectIsPaused(!result);

            return result;
        }

        /// <summary>
        /// The completion callback for a run. It may arrive on a service thread, and it always
        /// resets the state through the finally block, whether EndExecute succeeds or throws.
        /// </summary>
        private void ProjectConcluded(IAsyncResult result)
        {
            try
            {
                // Uses the handle of the run that concluded rather than the stored one, which may
                // not be assigned yet or may belong to a newer run.
                var run = (IKeyedAsyncResult[])result.AsyncState;
                IKeyedAsyncResult kar;
                // If the run concludes before Start has stored the handle, this lock waits until
                // Start's lock block has finished.
                lock (run)
                {
                    kar = run[0];
                }
                m_runtimeService.EndExecute(kar);
            }
            catch
            {
                // Any exception from EndExecute is treated as an unexpected end and reported in a
                // message box on the UI thread.
                Synchronise(() => AnnounceUnexpectedProjectEnd());
            }
            finally
            {
                Synchronise(() => Reset());
            }
        }

        private void AnnounceUnexpectedProjectEnd()
        {
            string caption = TR.UIApplicationName;
            string text = TR.MessageBox_Text_ProjectStoppedRunning;

            // The helper receives a box key together with the application name as caption.
            m_helper.Show("MessageBox_Error_Ok", caption, text);
        }

        /// <summary>
        /// Paused is reported only after the service's Pause returns; if it throws, the flag is not
        /// sent.
        /// </summary>
        public void Pause()
        {
            PerformServiceAction((a, i) =>
            {
                a.Pause(i);
                SetProjectIsPaused(true);
            });
        }

        /// <summary>
        /// Stepping covers the whole run, a component, or a component on one thread, and it leaves
        /// the paused flag unchanged.
        /// </summary>
        public void Step()
        {
            PerformServiceAction((a, i) => a.Step(i));
        }

        public void Step(IHierarchicalComponent component)
        {
            PerformServiceAction((a, i) => a.Step(i, component));
        }

        public void Step(IHierarchicalComponent component, int threadId)
        {
            PerformServiceAction((a, i) => a.Step(i, component, threadId));
        }

        /// <summary>
        /// Each Resume overload reports paused false once the service call returns.
        /// </summary>
        public void Resume()
        {
            PerformServiceAction((a, i) =>
            {
                a.Resume(i);
                SetProjectIsPaused(false);
            });
        }

        public void Resume(IHierarchicalComponent component)
        {
            PerformServiceAction((a, i) =>
            {
                a.Resume(i, component);
                SetProjectIsPaused(false);
            });
        }

        public void Resume(IHierarchicalComponent component, int threadId)
        {
            PerformServiceAction((a, i) =>
            {
                a.Resume(i, component, threadId);
                SetProjectIsPaused(false);
            });
        }

        /// <summary>
        /// Only asks the service to stop; the stored handle, project and flags are not cleared
        /// here.
        /// </summary>
        public void Stop()
        {
            PerformServiceAction((a, i) => a.Stop(i));
        }

        public void SetInterrupt(IHierarchicalComponent component, IInterruptBehaviour behaviour)
        {
            PerformServiceAction((a, i) => a.SetInterrupt(i, component, behaviour));
        }

        public void ClearInterrupt(IHierarchicalComponent component)
        {
            PerformServiceAction((a, i) => a.ClearInterrupt(i, component));
        }

        /// <summary>
        /// When no run is stored, PerformServiceAction skips the lambda, so null is returned.
        /// </summary>
        public ThreadData GetData(IHierarchicalComponent component, int threadId)
        {
            ThreadData td = null;
            PerformServiceAction((a, i) => td = a.GetData(i, component, threadId));

            return td;
        }

        public ThreadData[] GetPropertyValues(IHierarchicalComponent component,
                                              int threadId,
                                              string[] hierarchicalParentPropertyName)
        {
            // Stays null when no run is stored.
            ThreadData[] tds = null;
            PerformServiceAction((a, i) => tds = a.GetPropertyValues(i,
                                                                     component,
                                                                     threadId,
                                                                     hierarchicalParentPropertyName));

            return tds;
        }

        public SetDataResult SetData(IHierarchicalComponent component,
                                     int threadId,
                                     string[] hierarchicalPropertyName,
                                     string data)
        {
            // A default SetDataResult is returned when no run is stored.
            SetDataResult result = new SetDataResult();
            PerformServiceAction((a, i) => result = a.SetData(i,
                                                              component,
                                                              threadId,
                                                              hierarchicalPropertyName,
                                                              data));
            return result;
        }

        public event EventHandler<EventArgs<string>> TextAppended;

        private void OnTextAppended(EventArgs<string> e)
        {
            // Copying the delegate first means a handler removed between the null check and the
            // call cannot cause a null invocation.
            EventHandler<EventArgs<string>> handler = TextAppended;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        public event EventHandler TextCleared;

        private void OnCleared()
        {
            EventHandler handler = TextCleared;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        #endregion

        #region IProjectInteractionCallback Members

        /// <summary>
        /// A service callback; the text is marshalled to the UI thread before TextAppended is
        /// raised.
        /// </summary>
        public void OnWrite(string value)
        {
            WriteToSynchronisedOutput(value);
        }

        public void OnInterruptBlocked(string[] hierarchicalInterruptibleName, int threadId)
        {
            // Blocked and released notifications differ only in the mediator key they send.
            const string MESSAGE_KEY = "ThreadBlocked";
            AnnounceInterruptibleAction(hierarchicalInterruptibleName, threadId, MESSAGE_KEY);
        }

        public void OnInterruptReleased(string[] hierarchicalInterruptibleName, int threadId)
        {
            const string MESSAGE_KEY = "ThreadReleased";
            AnnounceInterruptibleAction(hierarchicalInterruptibleName, threadId, MESSAGE_KEY);
        }

        private void AnnounceInterruptibleAction(string[] hierarchicalInterruptibleName,
                                                 int threadId,
                                                 string messageKey)
        {
            // A local copy, so a concurrent Reset that nulls the field cannot affect the check or
            // the queued lambda.
            IProject project = m_project;
            if (project != null)
            {
                Synchronise(() =>
                {
                    IInterruptible interruptible;
                    // The lookup runs inside a PasswordPromptNegater scope built from the
                    // project's password provider, and that scope is disposed as soon as the
                    // lookup returns.
                    using (new PasswordPromptNegater(project.GetPasswordProvider()))
                    {
                        interruptible = project.Find<IInterruptible>(hierarchicalInterruptibleName);
                    }
                    // A name that no longer resolves to an interruptible is dropped without any
                    // message.
                    if (interruptible != null)
                    {
                        ThreadInterruptInfo info = new ThreadInterruptInfo
                        {
                            Interruptible = interruptible,
                            ThreadId = threadId
                        };
                        m_mediator.NotifyColleagues(messageKey, info);
                    }
                });
            }
        }

        public void OnEnabledChanged(string[] hierarchicalFeatureName, bool enabled)
        {
            // The three feature callbacks share one path and differ only in their mediator key.
            const string MESSAGE_KEY = "FeatureEnabledChanged";
            AnnounceFeatureStatusChangeAction(hierarchicalFeatureName, enabled, MESSAGE_KEY);
        }

        public void OnBusyChanged(string[] hierarchicalFeatureName, bool busy)
        {
            const string MESSAGE_KEY = "FeatureBusyChanged";
            AnnounceFeatureStatusChangeAction(hierarchicalFeatureName, busy, MESSAGE_KEY);
        }

        public void OnLoadedChanged(string[] hierarchicalFeatureGroupName, bool loaded)
        {
            const string MESSAGE_KEY = "FeatureGroupLoadedChanged";
            AnnounceFeatureStatusChangeAction(hierarchicalFeatureGroupName, loaded, MESSAGE_KEY);
        }

        private void AnnounceFeatureStatusChangeAction(string[] hierarchicalFeatureName,
                                                       bool value,
                                                       string messageKey)
        {
            IProject project = m_project;
            if (project != null)
            {
                Synchronise(() =>
                {
                    IFeature feature = null;
                    // Unlike the interruptible path, this lookup goes through the injected
                    // manager's prompt-free operation rather than a negater scope.
                    m_promptNegationManager.PerformPromptFreeOperation(
                                                                      () =>
                                                                      feature = project.Find<IFeature>(
                                                                                                      hierarchicalFeatureName));
                    // If no feature matches the name, nothing is sent.
                    if (feature != null)
                    {
                        FeatureSettingChangedInfo info = new FeatureSettingChangedInfo
                        {
                            Feature = feature,
                            Value = value
                        };
                        m_mediator.NotifyColleagues(messageKey, info);
                    }
                });
            }
        }

        #endregion

        #region helper methods

        /// <summary>
        /// Raises TextAppended on the calling thread; callers that come from service callbacks go
        /// through WriteToSynchronisedOutput instead.
        /// </summary>
        private void WriteToOutput(string text)
        {
            EventArgs<string> e = new EventArgs<string>(text);
            OnTextAppended(e);
        }

        private void WriteLineToOutput(string text)
        {
            // Appends the platform newline, so "Starting" becomes "Starting\r\n" on Windows.
            WriteToOutput(string.Format("{0}{1}", text, Environment.NewLine));
        }

        private void WriteToSynchronisedOutput(string text)
        {
            Synchronise(() => WriteToOutput(text));
        }

        /// <summary>
        /// All marshalling to the UI thread passes through the static UiSynchroniser.
        /// </summary>
        private void Synchronise(Action action)
        {
            UiSynchroniser.Synchronise(action);
        }

        #endregion

        #region private utility methods

        /// <summary>
        /// Stop does nothing when no run is stored, but Reset still clears the state and flags.
        /// </summary>
        private void StopIfNecessaryAndReset(object param)
        {
            Stop();
            Reset();
        }

        /// <summary>
        /// Clears the run and sends running false and paused false.
        /// </summary>
        private void Reset()
        {
            m_project = null;
            m_kar = null;

            SetProjectIsRunning(false);
            SetProjectIsPaused(false);

            // The state changed outside an input event, so WPF is told to re-evaluate command
            // CanExecute.
            CommandManager.InvalidateRequerySuggested();
        }

        private void SetProjectIsRunning(bool isRunning)
        {
            m_mediator.NotifyColleagues("ProjectRunning", isRunning);
        }

        private void SetProjectIsPaused(bool isPaused)
        {
            m_mediator.NotifyColleagues("ProjectPaused", isPaused);
        }

        private void PerformServiceAction(Action<IInteractiveRuntimeService, int> action)
        {
            // The lambda captures this local rather than the field, so a later Reset or a newer
            // run cannot change the Id it passes.
            IKeyedAsyncResult kar = m_kar;
            if (kar == null)
            {
                return;
            }

            PerformLongOperation(() => action(m_runtimeService, kar.Id));
        }

        #endregion

        #region IDiscardable members

        /// <summary>
        /// Removes both handlers registered in the constructor; it does not stop a run in progress.
        /// </summary>
        public void Discard()
        {
            m_runtimeService.ServiceAvailabilityChanged -= Adapter_ServiceAvailabilityChanged;

            m_mediator.UnregisterHandler<object>("ApplicationClosing", StopIfNecessaryAndReset);

            Discarded = true;
        }

        /// <summary>
        /// Becomes true once Discard has run.
        /// </summary>
        public bool Discarded
        {
            get;
            private set;
        }

        #endregion
    }
}
