using System;
using DALLETRA.MvvmCore;

namespace DALLETRA.ViewModel
{
    /// <summary>
    /// A wrapper class that notifies IString-based views when the content of its Value 
    /// IPropertyChanged object is updated.
    /// </summary>
    public sealed class ListItemViewModel : ViewModelBase
    {
        int m_sequence;
        bool m_isSelected;

        /// <summary>
        /// Constructs a new ListItemViewModel with the given value.
        /// </summary>
        /// <param name="value">The value</param>
        internal ListItemViewModel(object value)
        {
            // Value is set only here, so TextRepresentation, IsString and IsNull never need change
            // notifications.
            Value = value;
        }

        /// <summary>
        /// Gets the value wrapped by the ListItemViewModel
        /// </summary>
        public object Value { get; private set; }

        /// <summary>
        /// Gets or sets the sequence of the object in the collection.
        /// </summary>
        public int Sequence
        {
            get
            {
                return m_sequence;
            }
            set
            {
                SetProperty(ref m_sequence, value, () => Sequence);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this ListItemViewModel is selected in a 
        /// ListBox control.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return m_isSelected;
            }
            set
            {
                SetProperty(ref m_isSelected, value, () => IsSelected);
            }
        }

        /// <summary>
        /// Gets a string representation of the this ListItemViewModel's Value object.  If Value is null, an empty string is returned.
        /// </summary>
        public string TextRepresentation
        {
            get
            {
                // For example, 42 yields "42" and null yields "".
                return Value == null ? string.Empty : Value.ToString();
            }
        }

        /// <summary>
        /// Gets a value indicating whether the wrapped Value object is a string.
        /// </summary>
        public bool IsString
        {
            get
            {
                Type type = (Value == null) ? null : Value.GetType();
                // Tests the runtime type, so a string held as object counts and null does not.
                // Because string is sealed, this equals an exact type match.
                return (type != null) && (typeof(string).IsAssignableFrom(type));
            }
        }
        
        /// <summary>
        /// Gets a value indicating whether the wrapped Value object is null.
        /// </summary>
        public bool IsNull
        {
            get
            {
                return Value == null;
            }
        }
    }
}
