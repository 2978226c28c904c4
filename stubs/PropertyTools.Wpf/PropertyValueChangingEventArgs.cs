// Stand-in for PropertyTools.Wpf (old API), written from DALLETRA's callers: raised by a
// PropertyEditor before it writes a value to the selected objects; setting Cancel stops the write.
using System;

namespace PropertyTools.Wpf
{
    public class PropertyValueChangingEventArgs : EventArgs
    {
        public PropertyValueChangingEventArgs(string propertyName, string displayName, object[] oldValues, object newValue)
        {
            PropertyName = propertyName;
            DisplayName = displayName;
            OldValues = oldValues;
            NewValue = newValue;
        }

        public string PropertyName { get; private set; }

        public string DisplayName { get; private set; }

        /// <summary>
        /// Gets the value of the property on each selected object, in selection order.
        /// </summary>
        public object[] OldValues { get; private set; }

        public object NewValue { get; private set; }

        public bool Cancel { get; set; }
    }
}
