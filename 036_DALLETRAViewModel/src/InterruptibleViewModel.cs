/*
 * Wraps one IInterruptible for a list view. It turns the interruptible's InterruptBehaviour into a
 * status, an image name, a description and an enabled toggle, and keeps the threads paused at it.
 * The derived values are cached in fields and change only when Update runs. The enabled setter
 * runs Update itself and then broadcasts "BreakpointBehaviourChanged" through the mediator. Paused
 * threads are added and removed by thread id and shown through the WPF default collection view,
 * and a double click passes the interruptible to the action given to the constructor.
 */
namespace DALLETRA.ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Data;
    using System.Windows.Input;
    using Cinch;
    using DALLETRA.MvvmCore;
    using DALLETRA.MvvmCore.Contracts;
    using DALLETRA.TransformFramework.Server;
    using DALLETRA.ViewModel.Reference;

    internal sealed class InterruptibleViewModel : ViewModelBase
    {
        /// <summary>
        /// Called with Interruptible when the item is double-clicked; supplied by whoever creates
        /// this view model.
        /// </summary>
        private Action<IInterruptible> m_doubleClickAction;
        private IMediator m_mediator;

        private InterruptBehaviourStatus m_interruptStatus;
        private string m_interruptBehaviourImageName;
        private string m_location;
        private bool m_isSelected;
        private string m_behaviourDescription;

        /// <summary>
        /// Backing store for PausedThreads; each item is discarded before it leaves this
        /// collection.
        /// </summary>
        private ObservableCollection<PausedThreadViewModel> m_pausedThreads;

        internal InterruptibleViewModel(IInterruptible interruptible, Action<IInterruptible> action, IMediator mediator)
        {
            Interruptible = interruptible;
            m_doubleClickAction = action;
            m_mediator = mediator;

            // The collection must exist before CreateView, because the view wraps this exact
            // instance.
            m_pausedThreads = new ObservableCollection<PausedThreadViewModel>();
            PausedThreads = CreateView(m_pausedThreads);

            UpdateLocation();

            PerformItemActionOnDoubleClickCommand = new SimpleCommand<object, EventToCommandArgs>(PerformItemActionOnDoubleClickCommandExecuted);

            // Runs last so that status, description and image name are filled in before any
            // binding reads them.
            Update();
        }

        internal IInterruptible Interruptible { get; private set; }

        internal void Update()
        {
            var interruptible = Interruptible;

            InterruptStatus = InterruptBehaviourHelper.GetStatus(interruptible);

            // The description is read only when the status reports a behaviour; with status None
            // it becomes null.
            this.BehaviourDescription = InterruptStatus == InterruptBehaviourStatus.None ? null : interruptible.InterruptBehaviour.Description;

            SetInterruptBehaviourImageName();

            // The enabled flag is read live from the behaviour rather than cached, so its change
            // is raised here to make bindings re-read it.
            this.OnPropertyChanged(() => this.InterruptBehaviourIsEnabled);
        }

        public InterruptBehaviourStatus InterruptStatus
        {
            get { return m_interruptStatus; }
            private set
            {
                // HasInterruptBehaviour is computed from this field, so it is signalled only when
                // the status really changes.
                if (this.SetProperty(ref m_interruptStatus, value, () => InterruptStatus))
                {
                    this.OnPropertyChanged(() => this.HasInterruptBehaviour);
                }
            }
        }

        public bool HasInterruptBehaviour
        {
            get { return m_interruptStatus != InterruptBehaviourStatus.None; }
        }

        public bool InterruptBehaviourIsEnabled
        {
            get
            {
                // No behaviour reads as disabled.
                var interruptBehaviour = Interruptible.InterruptBehaviour;
                return interruptBehaviour != null && interruptBehaviour.Enabled;
            }
            set
            {
                var interruptBehaviour = Interruptible.InterruptBehaviour;
                // With no behaviour, or with a value equal to the current one, nothing happens: no
                // notification, no Update and no mediator message.
                if (interruptBehaviour != null && interruptBehaviour.Enabled != value)
                {
                    interruptBehaviour.Enabled = value;
                    this.OnPropertyChanged(() => this.InterruptBehaviourIsEnabled);
                    // Recompute the status and image name so they match the new Enabled value
                    // before other colleagues are told.
                    Update();
                    m_mediator.NotifyColleagues("BreakpointBehaviourChanged", Interruptible);
                }
            }
        }

        public string InterruptBehaviourImageName
        {
            get { return m_interruptBehaviourImageName; }
            private set { this.SetProperty(ref m_interruptBehaviourImageName, value, () => this.InterruptBehaviourImageName); }
        }

        private void SetInterruptBehaviourImageName()
        {
            var status = InterruptStatus;
            // With no behaviour the image name is left as it was; HasInterruptBehaviour is false
            // in that case.
            if (status == InterruptBehaviourStatus.None)
            {
                return;
            }

            // Status is a flag set. For example, Enabled|HasConditions gives
            // "BreakpointWithConditions", and HasConditions alone gives
            // "DisabledBreakpointWithConditions".
            var isEnabled = (status & InterruptBehaviourStatus.Enabled) > 0;
            var hasConditions = (status & InterruptBehaviourStatus.HasConditions) > 0;

            if (isEnabled && hasConditions)
            {
                InterruptBehaviourImageName = "BreakpointWithConditions";
            }
            else if (isEnabled)
            {
                InterruptBehaviourImageName = "Breakpoint";
            }
            else if (hasConditions)
            {
                InterruptBehaviourImageName = "DisabledBreakpointWithConditions";
            }
            else
            {
                InterruptBehaviourImageName = "DisabledBreakpoint";
            }
        }

        public string Location
        {
            get { return m_location; }
            private set { this.SetProperty(ref m_location, value, () => this.Location); }
        }

        internal void UpdateLocation()
        {
            // Taken from the interruptible's ToString at construction and again on each
            // UpdateLocation call.
            this.Location = Interruptible.ToString();
        }

        public bool IsSelected
        {
            get { return m_isSelected; }
            set { this.SetProperty(ref m_isSelected, value, () => this.IsSelected); }
        }

        public string BehaviourDescription
        {
            get { return m_behaviourDescription; }
            private set { this.SetProperty(ref m_behaviourDescription, value, () => this.BehaviourDescription); }
        }

        #region PausedThreads

        /// <summary>
        /// Read straight from the backing collection.
        /// </summary>
        public int PausedThreadCount
        {
            get { return m_pausedThreads.Count; }
        }

        public ICollectionView PausedThreads { get; private set; }

        private ICollectionView CreateView(IEnumerable<PausedThreadViewModel> viewModels)
        {
            // Returns the default view that WPF shares among all bindings to this same collection,
            // so adds and removes show up there.
            return CollectionViewSource.GetDefaultView(viewModels);
        }

        /// <summary>
        /// No duplicate check: the same thread id can be added more than once.
        /// </summary>
        internal void AddPausedThread(int managedThreadId)
        {
            var viewModel = new PausedThreadViewModel(managedThreadId);
            m_pausedThreads.Add(viewModel);
        }

        internal void RemovePausedThread(int managedThreadId)
        {
            // Takes the first entry with this id; an unknown id is ignored.
            var viewModel = m_pausedThreads.FirstOrDefault(vm => vm.ThreadId == managedThreadId);
            if (viewModel != null)
            {
                // Discard before removing, while the item is still owned here.
                viewModel.Discard();
                m_pausedThreads.Remove(viewModel);
            }
        }

        internal void ClearPausedThreads()
        {
            // Discard every item first and clear once after the loop, since changing an
            // ObservableCollection while enumerating it throws.
            foreach (var viewModel in m_pausedThreads)
            {
                viewModel.Discard();
            }
            m_pausedThreads.Clear();
        }

        #endregion PausedThreads

        #region PerformItemActionOnDoubleClickCommand

        public ICommand PerformItemActionOnDoubleClickCommand { get; private set; }

        private void PerformItemActionOnDoubleClickCommandExecuted(EventToCommandArgs args)
        {
            MouseButtonEventArgs mea = args.EventArgs as MouseButtonEventArgs;

            // Only the second click of a double click runs the action; single clicks are ignored.
            if (mea.ClickCount == 2)
            {
                m_doubleClickAction(Interruptible);
            }
        }

        #endregion PerformItemActionOnDoubleClickCommand
        #region Discarding

        protected override void OnDiscarding()
        {
            // Runs the base discard first, then releases the paused-thread view models.
            base.OnDiscarding();
            this.ClearPausedThreads();
        }

        #endregion Discarding
    }
}
