// Stand-in for PropertyTools.Wpf (old API), written from DALLETRA's callers: a plain property grid
// listing the browsable properties shared by the SelectedObjects. A property whose type
// has a TypeEditor in Editors is shown with that editor's template, any other with a text box.
// Each edit raises PropertyChanging (cancellable), then writes the value to every selected object
// and raises PropertyChanged, or raises PropertyChangeAborted when cancelled.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace PropertyTools.Wpf
{
    public class PropertyEditor : ItemsControl
    {
        public static readonly DependencyProperty SelectedObjectsProperty =
            DependencyProperty.Register("SelectedObjects", typeof(IEnumerable), typeof(PropertyEditor),
                new PropertyMetadata(null, (d, e) => ((PropertyEditor)d).UpdateItems()));

        private readonly Collection<TypeEditor> m_editors = new Collection<TypeEditor>();

        public event EventHandler<PropertyValueChangingEventArgs> PropertyChanging;

        public event EventHandler PropertyChanged;

        public event EventHandler PropertyChangeAborted;

        public IEnumerable SelectedObjects
        {
            get { return (IEnumerable)GetValue(SelectedObjectsProperty); }
            set { SetValue(SelectedObjectsProperty, value); }
        }

        /// <summary>
        /// Gets the type editors; after changing them, the rows are rebuilt at the next selection.
        /// </summary>
        public Collection<TypeEditor> Editors
        {
            get { return m_editors; }
        }

        internal void ChangePropertyValue(PropertyItem item, object newValue)
        {
            var args = new PropertyValueChangingEventArgs(item.Descriptor.Name, item.DisplayName, item.Values, newValue);
            EventHandler<PropertyValueChangingEventArgs> changing = PropertyChanging;
            if (changing != null)
                changing(this, args);
            if (args.Cancel)
            {
                item.Refresh();
                Raise(PropertyChangeAborted);
                return;
            }
            foreach (object target in item.Targets)
                item.Descriptor.SetValue(target, newValue);
            item.Refresh();
            Raise(PropertyChanged);
        }

        private void Raise(EventHandler handler)
        {
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        private void UpdateItems()
        {
            object[] targets = SelectedObjects != null
                ? SelectedObjects.Cast<object>().Where(o => o != null).ToArray()
                : new object[0];
            if (targets.Length == 0)
            {
                ItemsSource = null;
                return;
            }
            IEnumerable<PropertyDescriptor> shared = Browsable(targets[0]);
            foreach (object target in targets.Skip(1))
            {
                PropertyDescriptor[] others = Browsable(target).ToArray();
                shared = shared.Where(p => others.Any(o => o.Name == p.Name && o.PropertyType == p.PropertyType)).ToArray();
            }
            // The shared properties come out as one flat list here, with no grouping by category
            // as in PropertyTools.
            ItemsSource = shared.Select(p => new PropertyItem(this, targets, p)).ToArray();
        }

        private static IEnumerable<PropertyDescriptor> Browsable(object target)
        {
            return TypeDescriptor.GetProperties(target).Cast<PropertyDescriptor>().Where(p => p.IsBrowsable);
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new ContentControl { Focusable = false };
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return false;
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            var row = (ContentControl)element;
            var property = (PropertyItem)item;
            var grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            grid.Children.Add(new TextBlock { Text = property.DisplayName, Margin = new Thickness(2) });

            FrameworkElement editor;
            TypeEditor typeEditor = m_editors.FirstOrDefault(t => t.EditedType != null && t.EditedType.IsAssignableFrom(property.PropertyType));
            if (typeEditor != null && typeEditor.EditorTemplate != null)
            {
                editor = new ContentPresenter { Content = property, ContentTemplate = typeEditor.EditorTemplate };
            }
            else
            {
                var textBox = new TextBox { IsReadOnly = property.IsReadOnly, Margin = new Thickness(2) };
                textBox.SetBinding(TextBox.TextProperty, new Binding("StringValue") { Source = property, Mode = property.IsReadOnly ? BindingMode.OneWay : BindingMode.TwoWay });
                editor = textBox;
            }
            Grid.SetColumn(editor, 1);
            grid.Children.Add(editor);
            row.Content = grid;
        }
    }
}
