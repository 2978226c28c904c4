using System;
using System.ComponentModel;

namespace DALLETRA.TransformFramework
{
    /// <summary>
    /// Event arguments for events in which a value changes.
    /// Usually this kind of event will have a cancel option, since that is 
    /// a more frequent used pattern.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    [Serializable]
    public class ValueChangingEventArgs<T>: CancelEventArgs
    {
        /// <summary>
        /// This class inherits Cancel from CancelEventArgs. A handler sets Cancel to veto the
        /// change, and the raiser is expected to check it.
        /// </summary>
        private T m_originalValue;
        private T m_newValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="ValueChangingEventArgs&lt;T&gt;"/> class.
        /// </summary>
        /// <param name="originalValue">The original value.</param>
        /// <param name="newValue">The new value.</param>
        public ValueChangingEventArgs(T originalValue, T newValue)
        {
            // No comparison is made, so equal original and new values are accepted. Null is
            // allowed for reference types.
            OriginalValue = originalValue;
            NewValue = newValue;
        }

        /// <summary>
        /// Gets the original value.
        /// </summary>
        /// <value>The original value.</value>
        public T OriginalValue
        {
            get { return m_originalValue; }
            // The setter is protected, so only subclasses can change the value after construction.
            // Handlers see it as read-only.
            protected set { m_originalValue = value; }
        }

        /// <summary>
        /// Gets the new value.
        /// </summary>
        public T NewValue
        {
            get { return m_newValue; }
            // This setter is also protected, so handlers cannot substitute a different new value
            // and can only cancel.
            protected set { m_newValue = value; }
        }
    }
}
