// Stand-in for AvalonDock 1.3, written from DALLETRA's callers: a content hosted by a DockingManager,
// which tracks whether it is the active content and the active document.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AvalonDock
{
    public abstract class ManagedContent : ContentControl
    {
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(ManagedContent));

        public static readonly DependencyProperty IsLockedProperty =
            DependencyProperty.Register("IsLocked", typeof(bool), typeof(ManagedContent), new PropertyMetadata(false));

        private static readonly DependencyPropertyKey IsActiveContentPropertyKey =
            DependencyProperty.RegisterReadOnly("IsActiveContent", typeof(bool), typeof(ManagedContent),
                new PropertyMetadata(false, (d, e) => ((ManagedContent)d).OnIsActiveContentChanged(e)));

        public static readonly DependencyProperty IsActiveContentProperty = IsActiveContentPropertyKey.DependencyProperty;

        private static readonly DependencyPropertyKey IsActiveDocumentPropertyKey =
            DependencyProperty.RegisterReadOnly("IsActiveDocument", typeof(bool), typeof(ManagedContent),
                new PropertyMetadata(false, (d, e) => ((ManagedContent)d).OnIsActiveDocumentChanged(e)));

        public static readonly DependencyProperty IsActiveDocumentProperty = IsActiveDocumentPropertyKey.DependencyProperty;

        private DockingManager m_manager;

        public event EventHandler IsActiveContentChanged;

        public event EventHandler IsActiveDocumentChanged;

        public event EventHandler Closed;

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether the user may not close the content.
        /// </summary>
        public bool IsLocked
        {
            get { return (bool)GetValue(IsLockedProperty); }
            set { SetValue(IsLockedProperty, value); }
        }

        public bool IsActiveContent
        {
            get { return (bool)GetValue(IsActiveContentProperty); }
            internal set { SetValue(IsActiveContentPropertyKey, value); }
        }

        public bool IsActiveDocument
        {
            get { return (bool)GetValue(IsActiveDocumentProperty); }
            internal set { SetValue(IsActiveDocumentPropertyKey, value); }
        }

        /// <summary>
        /// Gets or sets the element that receives the keyboard focus when the content is activated.
        /// </summary>
        public IInputElement DefaultElement { get; set; }

        /// <summary>
        /// Gets the pane the content is shown in, or null while it is not shown.
        /// </summary>
        public Pane ContainerPane
        {
            get { return LogicalTreeHelper.GetParent(this) as Pane; }
        }

        /// <summary>
        /// Gets the docking manager the content was last shown in, or the one it lies in.
        /// </summary>
        public DockingManager Manager
        {
            get { return m_manager ?? DockingManager.FindAncestor<DockingManager>(this); }
            internal set { m_manager = value; }
        }

        /// <summary>
        /// Makes the content the manager's active content (and, for a document, its active
        /// document), selects its tab and focuses its default element.
        /// </summary>
        public virtual void Activate()
        {
            Pane pane = ContainerPane;
            if (pane != null)
                pane.SelectedItem = this;
            DockingManager manager = Manager;
            if (manager != null)
                manager.ActiveContent = this;
            if (DefaultElement != null)
                Keyboard.Focus(DefaultElement);
        }

        /// <summary>
        /// Removes the content from its pane and manager and raises <see cref="Closed"/>.
        /// </summary>
        public virtual void Close()
        {
            DockingManager manager = Manager;
            Pane pane = ContainerPane;
            if (pane != null)
                pane.Items.Remove(this);
            if (manager != null)
                manager.OnContentClosed(this);
            OnClosed();
        }

        protected virtual void OnClosed()
        {
            EventHandler handler = Closed;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        protected virtual void OnIsActiveContentChanged(DependencyPropertyChangedEventArgs e)
        {
            EventHandler handler = IsActiveContentChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        protected virtual void OnIsActiveDocumentChanged(DependencyPropertyChangedEventArgs e)
        {
            EventHandler handler = IsActiveDocumentChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        internal bool ShowIn(DockingManager manager, Type paneType)
        {
            Manager = manager;
            if (ContainerPane != null)
                return true;
            Pane pane = manager == null ? null : manager.FindPane(paneType);
            if (pane == null)
                return false;
            pane.Items.Add(this);
            return true;
        }
    }
}
