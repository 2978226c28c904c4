/*
 * Prompts for the exposed parameters of the containing project when Show is triggered. The
 * parameters are sorted by name and handed to a prompt manager, and the calling thread then blocks
 * on an auto-reset event until the manager reports its window closed, after which Committed or
 * Cancelled fires depending on the result passed to the callback. A volatile flag checked under
 * SyncLock keeps to one prompt at a time; a Show arriving while one is open returns without
 * effect. The IsOpenChanged handler mirrors the open state into Busy and releases the waiting Show
 * when the window closes.
 */
using System;
using System.Linq;
using System.Threading;

using DALLETRA.Events;
using DALLETRA.FrameworkToolkit.Wpf.Services;
using DALLETRA.FrameworkToolkit.Wpf.Services.Contracts;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Features.Utilities;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.TransformFramework.Features.DataManipulation {
    /// <summary>
    /// Prompts the user for any exposed containing project parameters.
    /// </summary>
    [Serializable]
    [FeatureConnectorDescription("Show", typeof(TextResources), "FCD_ParametersPrompt_Show")]
    [FeatureCategory(typeof(TextResources), "Category_DataManipulation")]
    [FeatureConnectorDescription("Committed", typeof(TextResources), "FCD_ParametersPrompt_Committed")]
    [FeatureConnectorDescription("Cancelled", typeof(TextResources), "FCD_ParametersPrompt_Cancelled")]
    [Feature(ResourceType = typeof(TextResources), UserFacing = true, TemplateNameKey = "Template_ParametersPrompt", DescriptionKey = "Description_ParametersPrompt")]
    public class ParametersPrompt : WindowBase, IDisposable {
        [NonSerialized]
        private ISocket m_committedSocket;
        [NonSerialized]
        private ISocket m_cancelledSocket;

        /// <summary>
        /// Volatile so the unlocked pre-check in Show sees writes made by other threads.
        /// </summary>
        [NonSerialized]
        private volatile bool m_openRequested;
        /// <summary>
        /// Auto-reset: each Set releases a single WaitOne and then resets itself, so one close
        /// releases only the Show that is waiting.
        /// </summary>
        [NonSerialized]
        private EventWaitHandle m_waitHandle;

        [NonSerialized]
        private volatile IParametersPromptManager m_manager;

        /// <summary>
        /// Initialises new instance.
        /// </summary>
        public ParametersPrompt() {
        }

        /// <summary>
        /// Initialises new instance with given name.
        /// </summary>
        /// <param name="name">the name for the new instance, or <c>null</c> to assign the default name</param>
        public ParametersPrompt(string name)
            : base(name) {
        }

        protected override void InitialiseNonSerialisedState() {
            base.InitialiseNonSerialisedState();
            // The handle is NonSerialized, so it is created here, where it exists again after
            // deserialisation.
            m_waitHandle = new AutoResetEvent(false);
        }

        protected override void AddDefaultPlugs() {
            base.AddDefaultPlugs();
            AddPlug("Show", Show);
        }

        protected override void AddDefaultSockets() {
            base.AddDefaultSockets();
            AddSocket("Committed");
            AddSocket("Cancelled");
        }

        protected ISocket CommittedSocket {
            get {
                return m_committedSocket ?? (m_committedSocket = GetSocketByName("Committed"));
            }
        }

        protected ISocket CancelledSocket {
            get {
                return m_cancelledSocket ?? (m_cancelledSocket = GetSocketByName("Cancelled"));
            }
        }

        /// <summary>
        /// Prompts the user.
        /// </summary>
        protected virtual void Show() {
            IParametersPromptManager manager = GetPromptManager();
            if (manager == null) {
                // Without a manager the feature is disabled and an error raised; neither socket is
                // triggered.
                SetEnabled(false, true);
                Throw(TextResources.ErrMsg_NoParametersWindow, true);
                return;
            }

            // Double-checked: the unlocked read avoids the lock while a prompt is open, and the
            // locked re-check lets only one caller claim the flag; any other caller returns
            // silently.
            if (!m_openRequested) {
                bool request = false;

                lock (SyncLock) {
                    if (!m_openRequested) {
                        request = (m_openRequested = true);
                    }
                }

                if (request) {
                    try {
                        IProject containingProject = ((IFeature)this).GetContainingProject();
                        // Only exposed parameters, ordered by ParameterName: exposed B and A plus
                        // hidden C give [A, B]. The array is null when there is no containing
                        // project.
                        IProjectParameter[] parameters = containingProject == null ? null : containingProject.GetProjectParameters().Where(pp => pp.Exposed).OrderBy(pp => pp.ParameterName).ToArray();

                        if (parameters == null) {
                            Throw(TextResources.ErrMsg_NoContainingProjectFound, true);
                        } else if (!parameters.Any()) {
                            Throw(TextResources.ErrMsg_ContainingProjectHasNoParameters, true);
                        } else {
                            manager.Parameters = parameters;
                            manager.Title = String.Format(TextResources.Title_ParametersPromptDialogue, containingProject.GetHierarchicalName().ToString());

                            bool result = false;
                            // The callback stores the dialogue result in the local; if
                            // manager.Show returns false, there is no wait and neither socket
                            // fires.
                            if (manager.Show(r => result = r)) {
                                // Blocks until Viewer_IsOpenChanged sees the manager closed and
                                // sets the handle.
                                m_waitHandle.WaitOne();
                                // Cleared before triggering, so a Show reached from the triggered
                                // socket is not rejected as overlapping.
                                m_openRequested = false;

                                ISocket toTrigger = result ? CommittedSocket : CancelledSocket;
                                TriggerSocket(toTrigger);
                            }
                        }
                    } finally {
                        // Also cleared on the error paths and on exceptions, so a failed attempt
                        // does not block later prompts.
                        m_openRequested = false;
                    }
                }
            }
        }

        private IParametersPromptManager GetPromptManager() {
            // The handler is attached only when the manager is first created, so it is never
            // subscribed twice.
            if (m_manager == null) {
                lock (SyncLock) {
                    if (m_manager == null) {
                        m_manager = CreatePromptManager();
                        if (m_manager != null) {
                            m_manager.IsOpenChanged += Viewer_IsOpenChanged;
                        }
                    }
                }
            }

            return m_manager;
        }

        /// <summary>
        /// Creates the prompt manager.
        /// </summary>
        protected virtual IParametersPromptManager CreatePromptManager() {
            return new ParametersPromptManager();
        }

        private void Viewer_IsOpenChanged(object sender, EventArgs e) {
            // Only a change to closed sets the handle; opening only marks the feature Busy.
            bool open = m_manager.IsOpen;
            Busy = open;

            if (!open) {
                m_waitHandle.Set();
            }
        }

        protected override void Close() {
            // Reads the cached field, so Close does nothing if no manager has been created yet.
            IParametersPromptManager manager = m_manager;
            if (manager != null) {
                manager.Close();
            }
        }

        public void Dispose() {
            // The handle is created in InitialiseNonSerialisedState; Dispose releases it, so a
            // later Show must not wait on it.
            m_waitHandle.Dispose();
        }
    }
}
