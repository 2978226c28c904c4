// Stand-in for AvalonDock 1.3, written from DALLETRA's callers: the host of the panes. Its content
// is the layout (containing a DocumentPane and DockablePanes); it tracks the active content and
// active document, and saves/restores which named dockable contents are shown or hidden.
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml.Linq;

namespace AvalonDock
{
    public class DockingManager : ContentControl
    {
        public static readonly DependencyProperty ActiveContentProperty =
            DependencyProperty.Register("ActiveContent", typeof(ManagedContent), typeof(DockingManager),
                new PropertyMetadata(null, OnActiveContentChanged));

        public static readonly DependencyProperty ActiveDocumentProperty =
            DependencyProperty.Register("ActiveDocument", typeof(ManagedContent), typeof(DockingManager),
                new PropertyMetadata(null, OnActiveDocumentChanged));

        public event EventHandler ActiveContentChanged;

        public ManagedContent ActiveContent
        {
            get { return (ManagedContent)GetValue(ActiveContentProperty); }
            set { SetValue(ActiveContentProperty, value); }
        }

        public ManagedContent ActiveDocument
        {
            get { return (ManagedContent)GetValue(ActiveDocumentProperty); }
            set { SetValue(ActiveDocumentProperty, value); }
        }

        /// <summary>
        /// Writes the state (shown or hidden) of every named dockable content to the file.
        /// </summary>
        public void SaveLayout(string file)
        {
            // Unlike AvalonDock, whose layout file also records the panes, docking positions and
            // sizes, this stub saves only each named content's state. A restore therefore never
            // moves a content to another pane.
            var layout = new XElement("DockingManager",
                Contents().OfType<DockableContent>().Where(c => !string.IsNullOrEmpty(c.Name))
                    .Select(c => new XElement("DockableContent",
                        new XAttribute("Name", c.Name),
                        new XAttribute("State", c.State))));
            layout.Save(file);
        }

        /// <summary>
        /// Shows or hides each named dockable content as the file records; throws when the file is
        /// not a layout.
        /// </summary>
        public void RestoreLayout(string file)
        {
            XElement layout = XElement.Load(file);
            if (layout.Name != "DockingManager")
                throw new InvalidOperationException("The file is not a docking layout: " + file);
            Dictionary<string, DockableContent> contents = Contents().OfType<DockableContent>()
                .Where(c => !string.IsNullOrEmpty(c.Name)).ToDictionary(c => c.Name);
            foreach (XElement element in layout.Elements("DockableContent"))
            {
                DockableContent content;
                if (!contents.TryGetValue((string)element.Attribute("Name"), out content))
                    continue;
                var state = (DockableContentState)Enum.Parse(typeof(DockableContentState), (string)element.Attribute("State"));
                if (state == DockableContentState.Hidden)
                {
                    content.Hide();
                }
                else
                {
                    content.Show();
                    content.SetState(state);
                }
            }
        }

        internal Pane FindPane(Type paneType)
        {
            return Descendants(this).OfType<Pane>().FirstOrDefault(paneType.IsInstanceOfType);
        }

        internal void OnContentClosed(ManagedContent content)
        {
            OnContentHidden(content);
        }

        internal void OnContentHidden(ManagedContent content)
        {
            if (ActiveContent == content)
                ActiveContent = null;
            if (ActiveDocument == content)
                ActiveDocument = null;
        }

        private IEnumerable<ManagedContent> Contents()
        {
            return Descendants(this).OfType<ManagedContent>();
        }

        // The logical tree holds the panes and their contents even before they are displayed.
        private static IEnumerable<DependencyObject> Descendants(DependencyObject parent)
        {
            foreach (object child in LogicalTreeHelper.GetChildren(parent))
            {
                var element = child as DependencyObject;
                if (element == null)
                    continue;
                yield return element;
                foreach (DependencyObject descendant in Descendants(element))
                    yield return descendant;
            }
        }

        internal static T FindAncestor<T>(DependencyObject element) where T : DependencyObject
        {
            DependencyObject current = element;
            while (current != null)
            {
                current = LogicalTreeHelper.GetParent(current)
                    ?? (current is Visual ? VisualTreeHelper.GetParent(current) : null);
                var match = current as T;
                if (match != null)
                    return match;
            }
            return null;
        }

        private static void OnActiveContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var manager = (DockingManager)d;
            var oldContent = e.OldValue as ManagedContent;
            var newContent = e.NewValue as ManagedContent;
            if (oldContent != null)
                oldContent.IsActiveContent = false;
            if (newContent != null)
            {
                newContent.IsActiveContent = true;
                if (newContent is DocumentContent || (newContent is DockableContent &&
                    ((DockableContent)newContent).State == DockableContentState.Document))
                    manager.ActiveDocument = newContent;
            }
            EventHandler handler = manager.ActiveContentChanged;
            if (handler != null)
                handler(manager, EventArgs.Empty);
        }

        private static void OnActiveDocumentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var oldDocument = e.OldValue as ManagedContent;
            var newDocument = e.NewValue as ManagedContent;
            if (oldDocument != null)
                oldDocument.IsActiveDocument = false;
            if (newDocument != null)
                newDocument.IsActiveDocument = true;
        }
    }
}
