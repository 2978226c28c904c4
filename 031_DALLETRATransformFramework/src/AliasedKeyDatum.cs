using System;

using DALLETRA.Common;
using DALLETRA.Units;
using DALLETRA.TypeConversion;

namespace DALLETRA.TransformFramework
{
    /// <summary>
    /// This class is like a BasicDatum, except its key is aliased.
    /// </summary>
    /// <typeparam name="K">The type of the keys in this datum</typeparam>
    /// <typeparam name="V">The type of the values they contain</typeparam>
    [Serializable]
    public class AliasedKeyDatum<K, V> : DatumBase<K, V>
    {
        #region Class Members

        /// <summary>
        /// Every value operation forwards to this datum, so writes through the alias are visible
        /// through the wrapped datum and the reverse.
        /// </summary>
        private Datum<K, V> m_datum;

        /// <summary>
        /// Only the key is aliased; the wrapped datum's own key is not consulted or changed.
        /// </summary>
        private K m_keyAlias;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of this type of datum
        /// </summary>
        /// <param name="keyAlias">The desired aliased key for this datum</param>
        /// <param name="datum">The datum whose members are aliased</param>
        public AliasedKeyDatum( K keyAlias, Datum<K, V> datum )
        {
            // The alias is stored as given, so a null or default key is accepted; only the wrapped
            // datum is checked for null.
            SetKeyAlias( keyAlias );
            Datum = datum;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// The datum encapsulated in this type of datum
        /// </summary>
        public Datum<K, V> Datum
        {
            get
            {
                return m_datum;
            }
            private set
            {
                // Because the setter is private and always checked, Datum is never null once
                // construction finishes, and the forwarding members rely on that.
                ArgumentValidator.CheckForNullReference( value, "value" );
                m_datum = value;
            }
        }

        #endregion

        #region Protected Properties

        /// <summary>
        /// The aliased key
        /// </summary>
        public override K Key
        {
            get
            {
                // Returns the alias instead of the wrapped datum's key, so lookups by key see this
                // datum under the alias.
                return m_keyAlias;
            }
        }

        /// <summary>
        /// Sets this datum's key to be the provided aliased key
        /// </summary>
        /// <param name="keyAlias">The new key</param>
        private void SetKeyAlias( K keyAlias )
        {
            m_keyAlias = keyAlias;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// The value tied to the key in this datum
        /// </summary>
        public override V Value
        {
            get
            {
                return Datum.Value;
            }
            set
            {
                // Writes go straight to the shared datum; any other holder of that datum sees the
                // new value.
                Datum.Value = value;
            }
        }

        /// <summary>
        /// Returns whether this datum has a value
        /// </summary>
        public override bool HasValue
        {
            get
            {
                return Datum.HasValue;
            }
        }

        /// <summary>
        /// Clears this datum
        /// </summary>
        public override void ClearValue()
        {
            // Clearing affects the wrapped datum and therefore every alias or holder that shares
            // it.
            Datum.ClearValue();
        }

        #endregion

    }
}
