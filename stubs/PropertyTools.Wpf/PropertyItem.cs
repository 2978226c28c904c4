// Stand-in for PropertyTools.Wpf (old API), written from DALLETRA's callers: one row of a
// PropertyEditor, a property shared by all the selected objects. Editor templates bind to Value;
// the text box of rows without a template binds to StringValue.
using System;
using System.ComponentModel;
using System.Linq;

namespace PropertyTools.Wpf
{
    public class PropertyItem : INotifyPropertyChanged
    {
        private readonly PropertyEditor m_owner;
        private readonly object[] m_targets;

        internal PropertyItem(PropertyEditor owner, object[] targets, PropertyDescriptor descriptor)
        {
            m_owner = owner;
            m_targets = targets;
            Descriptor = descriptor;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public PropertyDescriptor Descriptor { get; private set; }

        public string DisplayName
        {
            get { return Descriptor.DisplayName; }
        }

        public Type PropertyType
        {
            get { return Descriptor.PropertyType; }
        }

        public bool IsReadOnly
        {
            get { return Descriptor.IsReadOnly; }
        }

        internal object[] Targets
        {
            get { return m_targets; }
        }

        internal object[] Values
        {
            get { return m_targets.Select(t => Descriptor.GetValue(t)).ToArray(); }
        }

        /// <summary>
        /// Gets the value the selected objects share (null when they differ), or sets it on all
        /// of them through the editor.
        /// </summary>
        public object Value
        {
            get
            {
                object[] values = Values;
                return values.Skip(1).All(v => Equals(v, values[0])) ? values[0] : null;
            }
            set { m_owner.ChangePropertyValue(this, value); }
        }

        public string StringValue
        {
            get { return Descriptor.Converter.ConvertToString(Value); }
            set { Value = Descriptor.Converter.ConvertFromString(value); }
        }

        internal void Refresh()
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler == null)
                return;
            handler(this, new PropertyChangedEventArgs("Value"));
            handler(this, new PropertyChangedEventArgs("StringValue"));
        }
    }
}
