using System;

namespace DALLETRA.TransformFramework
{
    /// <summary>
    /// Event args for the PropertyValueChanged event.
    /// </summary>
    [Serializable]
    public class ValueChangedEventArgs<T> : EventArgs
    {
        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public ValueChangedEventArgs(T oldValue, T newValue)
        {
            // Values are fixed at construction; only derived classes can change them afterwards,
            // through the protected setters.
            OldValue = oldValue;

            NewValue = newValue;
        }


        #endregion Constructors


        #region Public Properties

        /// <summary>
        /// Gets and sets the old value.
        /// </summary>
        public T OldValue
        {
            get { return m_oldValue; }
            // Protected so that outside code can read the values but only subclasses can replace
            // them.
            protected set { m_oldValue = value; }
        }
        private T m_oldValue;


        /// <summary>
        /// Gets and sets the new value.
        /// </summary>
        public T NewValue
        {
            get { return m_newValue; }
            protected set { m_newValue = value; }
        }
        private T m_newValue;

        #endregion Public Properties
    }
}
