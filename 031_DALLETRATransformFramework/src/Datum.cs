using System;

namespace DALLETRA.TransformFramework
{
	/// <summary>
	/// HasValue separates "assigned null or default" from "never assigned", which Value alone
	/// cannot show.
	/// </summary>
	[Serializable]
    public class Datum<K, V> : DatumBase<K, V>
    {
        #region Fields

        private K m_key;
        private V m_value;
        private bool m_hasValue;

        #endregion


        #region Constructors

        public Datum(K key)
        {
            SetKey(key);
            // A key-only Datum starts with HasValue false.
            ClearValue();
        }

        public Datum(K key, V value)
        {
            SetKey(key);
            // This goes through the public setter so that HasValue becomes true even when value is
            // null.
            Value = value;
        }

        #endregion


        #region Public members

        /// <summary>
        /// Gets the Datum key, which must be a non-null value.
        /// </summary>
        public override K Key
        {
            get { return m_key; }
        }
        /// <summary>
        /// The key is set only during construction and has no setter, so it cannot change
        /// afterwards. Nothing here checks it for null.
        /// </summary>
        private void SetKey(K key)
        {
            m_key = key;
        }


        /// <summary>
        /// Gets or sets the Datum value, which may be null.  
        /// Setting the Datum value sets the HasValue property to true.
        /// </summary>
        public override V Value
        {
            get { return m_value; }
            set
            {
                // Value and flag always change together. Only ClearValue sets the flag back to
                // false.
                SetValue(value);
                SetHasValue(true);
            }
        }
        // Setting the datum value sets the HasValue property to true, 
        // so use a private "setter" to modify the value.
        private void SetValue(V value)
        {
            m_value = value;
        }


        /// <summary>
        /// Gets a boolean value indicating whether a value has been set for the Datum.
        /// </summary>
        public override bool HasValue
        {
            get { return m_hasValue; }
        }
        private void SetHasValue(bool hasValue)
        {
            m_hasValue = hasValue;
        }


        /// <summary>
        /// Sets the Datum value to its default, which may be null, 
        /// and sets the HasValue property to false.
        /// </summary>
        public override void ClearValue()
        {
            SetValue(default(V));
            SetHasValue(false);
        }

        #endregion
    }
}
