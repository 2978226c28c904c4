/*
 * Manages a project's contents on the design surface and defers building its component view models
 * until a password is supplied. When the base build reports false, the view model subscribes to
 * the project's password-supplied and password-cancelled events. A supplied password drops both
 * subscriptions, broadcasts several mediator messages and reruns the build inside an undoable
 * transaction. A cancelled request shows a warning. Opening is allowed only when the project's
 * password test passes, and discarding removes both subscriptions.
 */
using System;
using System.Collections.Generic;
using DALLETRA.Events;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Connections;
using DALLETRA.TransformFramework.Connections.Utilities;
using DALLETRA.TransformFramework.Server;
using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.ViewModel.Visuals;
using DALLETRA.MvvmCore.Contracts;

namespace DALLETRA.ViewModel
{
    public class ProjectContentViewModel : InputOutputGroupContentViewModel, IKeyedEventSubscriber<PasswordRequesterEvent>
    {
        public ProjectContentViewModel(IProject project, IServiceContainer container, IFilterEditor filterEditor, IViewModelCache viewModelCache)
            : base(project, container, filterEditor, viewModelCache)
		{
        }

        internal IProject Project
        {
            get { return FeatureGroup as IProject; }
        }

        protected override bool AddViewModelsForExistingComponents()
        {
            // The base result decides whether to wait for a password: only a false result leads to
            // subscribing, so the build can be retried from OnEvent.
            bool projectByProject = base.AddViewModelsForExistingComponents();

            if (!projectByProject)
            {
                Project.Subscribe(PasswordRequesterEvent.ProjectPasswordSupplied, this);
                Project.Subscribe(PasswordRequesterEvent.ProjectPasswordRequestCancelled, this);
            }

            return projectByProject;
        }

        protected override InnerEntryPointVisualViewModel CreateInputInnerConnectorVisualViewModel()
        {
            return new ProjectEntryPointVisualViewModel(InputConnector, UndoableActionAdder, Mediator, BatchManager) { ZoomFactor = ZoomFactor };
        }

        protected override InnerExitPointVisualViewModel CreateOutputInnerConnectorVisualViewModel()
        {
            return new ProjectExitPointVisualViewModel(OutputConnector, UndoableActionAdder, Mediator) { ZoomFactor = ZoomFactor };
        }

        /// <summary>
        /// The project's own input and output connections are added after the base ones; the
        /// HashSet drops any connection the base already added.
        /// </summary>
        protected override void AddConnections(HashSet<Connection> hs, IFeature[] features)
        {
            base.AddConnections(hs, features);

            foreach (Connection connection in Project.Input.GetConnections())
            {
                hs.Add(connection);
            }

            foreach (Connection connection in Project.Output.GetConnections())
            {
                hs.Add(connection);
            }
        }

        public void OnEvent(object sender, KeyedEventArgs<PasswordRequesterEvent> args)
        {
            // Only events raised by this view model's own project are accepted; any other sender
            // throws.
            if (sender != Project) throw new InvalidOperationException();

            Synchronise
            (
                () =>
                {
                    switch (args.Key)
                    {
                        case PasswordRequesterEvent.ProjectPasswordSupplied:
                        {
                            // Both subscriptions are dropped before the rebuild, because
                            // AddViewModelsForExistingComponents subscribes again if it still
                            // returns false.
                            Project.Unsubscribe(PasswordRequesterEvent.ProjectPasswordSupplied, this);
                            Project.Unsubscribe(PasswordRequesterEvent.ProjectPasswordRequestCancelled, this);

                            Mediator.NotifyColleagues("ProjectPasswordSupplied", Project);
                            Mediator.NotifyColleagues<object>("EvaluateReentrantPaths", null);
                            Mediator.NotifyColleagues<object>("IdentifyProjectParameters", null);
                            Mediator.NotifyColleagues<object>("FindConfigurableComponents", null);
                            // The rebuild runs inside an undoable transaction with an empty
                            // description.
                            UndoableActionAdder.PerformOperationWithinUndoableTransaction(string.Empty, undoable: true, operation: () => { AddViewModelsForExistingComponents(); return false; });
                            break;
                        }

                        case PasswordRequesterEvent.ProjectPasswordRequestCancelled:
                        {
                            // The subscriptions are kept here, so a password supplied later still
                            // triggers the rebuild.
                            IssueIncorrectPasswordSuppliedMessage();
                            break;
                        }

                        default: break;
                    }
                }
            );
        }

        private void IssueIncorrectPasswordSuppliedMessage()
        {
            IMessageBoxMediatorMessage message = new MessageBoxMediatorMessage(caption: TextResources.MessageBox_Caption_Password, messageBoxText: TextResources.MessageBox_Text_IncorrectPasswordSupplied);
            Mediator.NotifyColleagues("MessageBox_Warning_Ok", message);
        }

        public override bool IsOpen
        {
            get
            {
                return base.IsOpen;
            }

            set
            {
                // This amounts to "closing, or the password test passes". For example, setting
                // true while TestPassword returns false leaves IsOpen unchanged, while setting
                // false always goes through.
                if ((value && Project.TestPassword()) || !value)
                {
                    base.IsOpen = value;
                }
            }
        }

        protected override void OnDiscarding()
        {
            // Both password handlers are removed so a discarded view model no longer reacts to the
            // project's password events.
            Project.Unsubscribe(PasswordRequesterEvent.ProjectPasswordSupplied, this);
            Project.Unsubscribe(PasswordRequesterEvent.ProjectPasswordRequestCancelled, this);

            base.OnDiscarding();
        }
    }
}
