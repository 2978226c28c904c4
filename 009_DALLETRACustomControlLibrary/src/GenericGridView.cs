/*
 * Displays items supplied by a GridViewSource<T> in a templated ListView whose GridView columns
 * and ToolBar items come from that source. SetSource records the source and its item type T, then
 * fills columns, toolbar and items; SetItemsSource can later swap items only for that same T.
 * Double-clicks on a row and the GoToCurrent, GoToPrevious and GoToNext commands all end in the
 * source's Action for the selected item. A left click on any element carrying a Tag ends in the
 * source's SelectInnerItem. Because the control itself is not generic, those calls go through
 * cached generic MethodInfos closed over the stored type at run time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DALLETRA.WpfCommon;

namespace DALLETRA.CustomControlLibrary
{
    /// <summary>
    /// Gives the basic display of a GridView
    /// </summary>
    [TemplatePart(Name = "PART_ListView", Type = typeof(ListView))]
    [TemplatePart(Name = "PART_ToolBar", Type = typeof(ToolBar))]
    [TemplatePart(Name = "PART_GridView", Type = typeof(GridView))]
    public class GenericGridView : Control
    {
        /// <summary>
        /// Looks up the two private generic methods once, by name, so each later call only needs
        /// MakeGenericMethod; renaming ActionItem or SelectInnerItem leaves these fields null.
        /// </summary>
        static GenericGridView()
        {
            s_actionItemMethod = typeof(GenericGridView).GetMethod("ActionItem", 
                BindingFlags.Instance | BindingFlags.NonPublic);
            s_selectInnerItemMethod = typeof(GenericGridView).GetMethod("SelectInnerItem", 
                BindingFlags.Instance | BindingFlags.NonPublic);
            DefaultStyleKeyProperty.OverrideMetadata(typeof(GenericGridView), new FrameworkPropertyMetadata(typeof(GenericGridView)));
        }

        public GenericGridView()
            : base()
        {
            AddCommandBindings();
            AddEventHandlers();
        }
        
        private void AddCommandBindings()
        {
            CommandBindings.Add(new CommandBinding(GenericGridViewCommands.GoToCurrent, GoToCurrent_Executed, GoToCurrent_CanExecute));
            CommandBindings.Add(new CommandBinding(GenericGridViewCommands.GoToPrevious, GoToPrevious_Executed, GoToPrevious_CanExecute));
            CommandBindings.Add(new CommandBinding(GenericGridViewCommands.GoToNext, GoToNext_Executed, GoToNext_CanExecute));
        }

        private void AddEventHandlers()
        {
            // The final true also delivers events already marked handled, so clicks consumed by
            // the ListView and its rows still reach this handler.
            this.AddHandler(MouseLeftButtonDownEvent, new RoutedEventHandler(UIElement_MouseLeftButtonDown), true);
        }

        /// <summary>
        /// The double-click handler is attached here rather than in the constructor because
        /// PART_ListView exists only once the template is applied.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            ListView lv = this.ListView;
            if (lv != null)
            {
                lv.MouseDoubleClick += ListView_MouseDoubleClick;
            }
        }
        
        /// <summary>
        /// Each template-part property queries the template on every access and yields null before
        /// the template is applied or when the part is absent or of another type, so every caller
        /// checks for null.
        /// </summary>
        protected ToolBar ToolBar
        {
            get
            {
                ToolBar tb = GetTemplateChild("PART_ToolBar") as ToolBar;
                return tb;
            }
        }

        protected ListView ListView
        {
            get
            {
                ListView lv = GetTemplateChild("PART_ListView") as ListView;
                return lv;
            }
        }

        protected GridView GridView
        {
            get
            {
                GridView gridView = GetTemplateChild("PART_GridView") as GridView;
                return gridView;
            }
        }

        public Type ItemsSourceType
        {
            get;
            private set;
        }

        public object Source
        {
            get;
            private set;
        }

        /// <summary>
        /// Source and ItemsSourceType are set before SetItemsSource because its type check compares
        /// against ItemsSourceType. Passing null clears both but leaves the current columns,
        /// toolbar items and rows in place.
        /// </summary>
        public void SetSource<T>(GridViewSource<T> source)
        {
            this.Source = source;
            if (source == null)
            {
                this.ItemsSourceType = null;
                return;
            }
            this.ItemsSourceType = typeof(T);
            SetColumns(source.GridViewColumns);
            AddToolBarItems(source.ToolBarItems);
            this.SetItemsSource<T>(source.ItemsSource);
        }
        
        private void SetColumns(GridViewColumn[] columns)
        {
            GridView gv = this.GridView;
            if ((gv != null) && (columns != null)) 
            {
                gv.Columns.Clear();
                for (int i = 0, n = columns.Length; i < n; i++)
                {
                    gv.Columns.Add(columns[i]);
                }
            }
        }

        private void AddToolBarItems(object[] items)
        {
            ToolBar tb = this.ToolBar;
            if ((tb != null) && (items != null))
            {
                for (int i = 0, n = items.Length; i < n; i++)
                {
                    tb.Items.Add(items[i]);
                }
            }
        }

        /// <summary>
        /// Accepts items only when T is exactly the type recorded by SetSource; after
        /// SetSource&lt;string&gt;, for example, SetItemsSource&lt;object&gt; throws
        /// ArgumentException even if every element is a string.
        /// </summary>
        public void SetItemsSource<T>(IEnumerable<T> items)
        {
            Type t = this.ItemsSourceType;
            if (typeof(T) != t)
            {
                throw new ArgumentException(String.Format("Expected items of type '{0}', got items of type '{1}'", t.Name, typeof(T).Name));
            }
            ListView lv = this.ListView;
            if (lv != null)
            {
                lv.ItemsSource = items;
            }
        }

        private void ListView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // ListViewItem derives from ListBoxItem, so this finds the row under the pointer;
            // double-clicks on headers or empty space find no row and are ignored.
            ListBoxItem lbi = (e.OriginalSource as DependencyObject).FirstAncestor<ListBoxItem>();
            if (lbi != null && e.LeftButton == MouseButtonState.Pressed)
            {
                // Executing with this control as target sends the double-click through the same
                // GoToCurrent binding that keyboard use reaches.
                GenericGridViewCommands.GoToCurrent.Execute(null, this);
                e.Handled = true;
            }
        }

        private void UIElement_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            ListView lv = this.ListView;
            if (lv != null)
            {
                // Only elements carrying a Tag take part; the Tag is passed along with the
                // ListView's current SelectedItem, which is null when no row is selected.
                object innerTag = (e.OriginalSource as FrameworkElement)?.Tag;
                if (innerTag != null)
                {
                    InvokeSelectInnerItemMethod(lv.SelectedItem, innerTag);
                }
            }
        }

        private void GoToCurrent_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            ListView lv = this.ListView;
            e.CanExecute = (lv != null) && (lv.SelectedItem != null);
            // Handled stays false when the template has no ListView, so the query keeps routing to
            // ancestors that may also bind the command.
            e.Handled = lv != null;
        }

        private void GoToCurrent_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ListView lv = this.ListView;
            if (lv != null)
            {
                InvokeActionItemMethod(lv.SelectedItem);
                e.Handled = true;
            }
        }

        private void GoToPrevious_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            ListView lv = this.ListView;
            e.CanExecute = (lv != null) && (lv.SelectedItem != null);
            e.Handled = lv != null;
        }

        private void GoToPrevious_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ListView lv = this.ListView;
            if (lv != null)
            {
                // Wraps around: from the first item the view moves to the last. The comparison
                // uses Equals, so an item equal to the first one also counts as first.
                if (lv.SelectedItem.Equals(lv.Items[0]))
                {
                    lv.Items.MoveCurrentToLast();
                }
                else
                {
                    lv.Items.MoveCurrentToPrevious();
                }
                InvokeActionItemMethod(lv.SelectedItem);
                e.Handled = true;
            }
        }

        private void GoToNext_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            ListView lv = this.ListView;
            e.CanExecute = (lv != null) && (lv.SelectedItem != null);
            e.Handled = lv != null;
        }

        private void GoToNext_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ListView lv = this.ListView;
            if (lv != null)
            {
                // Mirror of GoToPrevious: from the last item the view wraps to the first, so with
                // three rows repeated use runs 0, 1, 2, 0.
                if (lv.SelectedItem.Equals(lv.Items[lv.Items.Count - 1]))
                {
                    lv.Items.MoveCurrentToFirst();
                }
                else
                {
                    lv.Items.MoveCurrentToNext();
                }
                InvokeActionItemMethod(lv.SelectedItem);
                e.Handled = true;
            }
        }

        private void InvokeActionItemMethod(object item)
        {
            Type type = this.ItemsSourceType;
            if (type == null) { return; }
            // Closes ActionItem<T> over the recorded item type, and nothing runs while no source
            // is set. Invoke passes the item untyped, so it must be assignable to that type.
            MethodInfo mInfo = s_actionItemMethod.MakeGenericMethod(type);
            mInfo.Invoke(this, new object[] { item });
        }
        
        private static MethodInfo s_actionItemMethod;
        /// <summary>
        /// The cast succeeds only for a source of exactly GridViewSource&lt;T&gt;, which SetSource
        /// stored together with T. Focus returns to the control afterwards so that keyboard
        /// commands again start inside it and reach its bindings.
        /// </summary>
        private void ActionItem<T>(T item)
        {
            GridViewSource<T> source = this.Source as GridViewSource<T>;
            if (source != null)
            {
                source.Action(item);
            }
            this.Focus();
        }
        private void InvokeSelectInnerItemMethod(object item, object innerItem)
        {
            Type type = this.ItemsSourceType;
            if (type == null) { return; }
            // Same pattern as InvokeActionItemMethod, with the clicked element's Tag passed as the
            // second argument.
            MethodInfo mInfo = s_selectInnerItemMethod.MakeGenericMethod(type);
            mInfo.Invoke(this, new object[] { item, innerItem });
        }

        private static MethodInfo s_selectInnerItemMethod;
        private void SelectInnerItem<T>(T item, object innerItem)
        {
            GridViewSource<T> source = this.Source as GridViewSource<T>;
            if (source != null)
            {
                source.SelectInnerItem(item, innerItem);
            }
            this.Focus();
        }

        public void SetSelectedItem(object item)
        {
            ListView lv = this.ListView;
            if (lv != null)
            {
                lv.SelectedItem = item;
            }
        }

    }
}
