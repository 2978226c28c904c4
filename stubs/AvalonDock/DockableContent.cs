// Stand-in for AvalonDock 1.3, written from DALLETRA's callers: a tool content that can be shown,
// hidden or closed in its docking manager, reporting each change of state.
using System.Windows;

namespace AvalonDock
{
    public class DockableContent : ManagedContent
    {
        private DockableContentState m_state = DockableContentState.Docked;

        public DockableContentState State
        {
            get { return m_state; }
        }

        /// <summary>
        /// Shows the content in its manager's dockable pane (or keeps it where it is) and makes it
        /// visible.
        /// </summary>
        public void Show()
        {
            ShowIn(Manager, typeof(DockablePane));
            Visibility = Visibility.Visible;
            SetState(m_state == DockableContentState.Hidden ? DockableContentState.Docked : m_state);
        }

        /// <summary>
        /// Hides the content, keeping it in its pane; false when it was hidden already.
        /// </summary>
        public virtual bool Hide()
        {
            if (m_state == DockableContentState.Hidden)
                return false;
            Visibility = Visibility.Collapsed;
            SetState(DockableContentState.Hidden);
            DockingManager manager = Manager;
            if (manager != null)
                manager.OnContentHidden(this);
            return true;
        }

        /// <summary>
        /// Hides the content, which stays in its pane to be shown again, and raises Closed.
        /// </summary>
        public override void Close()
        {
            if (m_state == DockableContentState.Hidden)
                return;
            Hide();
            OnClosed();
        }

        internal void SetState(DockableContentState newState)
        {
            DockableContentState oldState = m_state;
            if (oldState == newState)
                return;
            m_state = newState;
            OnStateChanged(oldState, newState);
        }

        protected virtual void OnStateChanged(DockableContentState oldState, DockableContentState newState)
        {
        }
    }
}
