using System;
using System.Windows.Input;

using DALLETRA.Extensions;
using DALLETRA.MvvmCore;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.ViewModel
{
    /// <summary>
    /// Provides a view model to wrap match on items.
    /// </summary>
    internal sealed class MatchInfoViewModel : ViewModelBase
    {
        private Action<IMatchInfo> m_doubleClickAction;
        private IHierarchicalName m_hierarchicalName;
        private string m_description;

        /// <summary>
        /// Initializes a new instance of the <see cref="MatchInfoViewModel"/> class.
        /// </summary>
        /// <param name="info">The match info to wrap.</param>
        /// <param name="action">The action to execute when a mouse double-click on the item is detected.</param>
        public MatchInfoViewModel(IMatchInfo info, Action<IMatchInfo> action)
        {
            // The constructor sets MatchInfo here as well as in Update, so TypeName can read it
            // before the first property notification.
            MatchInfo = info;
            m_doubleClickAction = action;
            PerformItemActionOnDoubleClickCommand = new Cinch.SimpleCommand<object, Cinch.EventToCommandArgs>(PerformItemActionOnDoubleClickCommandExecuted);
            Update(info);
        }

        /// <summary>
        /// Updates the information of the match info.
        /// </summary>
        /// <param name="info">The new info.</param>
        public void Update(IMatchInfo info)
        {
            MatchInfo = info;
            // Setting HierarchicalName raises change notifications for both HierarchicalName and
            // Name.
            HierarchicalName = info.Item.GetHierarchicalName();
            // The description is the match info's own ToString text, taken once per Update rather
            // than on every read.
            Description = info.ToString();
        }

        public IMatchInfo MatchInfo { get; private set; }

        /// <summary>
        /// Gets the hierarchical name.
        /// </summary>
        public IHierarchicalName HierarchicalName
        {
            get { return m_hierarchicalName; }
            private set
            {
                // Name is derived from HierarchicalName and has no backing field of its own, so it
                // is notified only when the name actually changes.
                if (SetProperty(ref m_hierarchicalName, value, () => HierarchicalName))
                {
                    OnPropertyChanged(() => Name);
                }
            }
        }

        /// <summary>
        /// Gets the name of the item.
        /// </summary>
        public string Name
        {
            // This throws while HierarchicalName is null, so Update must have run before a binding
            // reads it.
            get { return HierarchicalName.ToString(); }
        }

        /// <summary>
        /// Gets the type name of the item.
        /// </summary>
        public string TypeName
        {
            // TypeName raises no change notification, so it is read from the current MatchInfo
            // each time it is accessed.
            get { return MatchInfo.Item.GetType().GetUserFriendlyName(true); }
        }

        /// <summary>
        /// Gets the description of the item.
        /// </summary>
        public string Description
        {
            get { return m_description; }
            private set
            {
                SetProperty(ref m_description, value, () => Description);
            }
        }
       

        /// <summary>
        /// Gets the ICommand to execute when the item is double-clicked.
        /// </summary>
        public ICommand PerformItemActionOnDoubleClickCommand { get; private set; }

        private void PerformItemActionOnDoubleClickCommandExecuted(Cinch.EventToCommandArgs args)
        {
            var mouseArgs = args.EventArgs as MouseButtonEventArgs;
            // Single clicks arrive through the same command, so only a click count of two runs the
            // action. The cast assumes the event is a mouse button event.
            if (mouseArgs.ClickCount == 2)
            {
                m_doubleClickAction.Invoke(MatchInfo);
            }
        }
    }
}
