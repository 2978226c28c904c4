using System;

using DALLETRA.Common;

namespace DALLETRA.TransformFramework
{
    /// <summary>
    /// A datum labelled with a token, so that a reply can be matched to its request. Key and value
    /// are those of the wrapped datum, which may itself be tokenised.
    /// </summary>
    /// <typeparam name="T">The type of the token.</typeparam>
    /// <typeparam name="K">The type of the keys in this datum</typeparam>
    /// <typeparam name="V">The type of the values they contain</typeparam>
    [Serializable]
    public class TokenisedDatum<T, K, V> : DatumBase<K, V>
    {
        private T m_token;
        private DatumBase<K, V> m_datum;

        public TokenisedDatum(T token, DatumBase<K, V> datum)
        {
            ArgumentValidator.CheckForNullReference(datum, "datum");
            m_token = token;
            m_datum = datum;
        }

        /// <summary>
        /// The token that labels the datum.
        /// </summary>
        public T Token
        {
            get { return m_token; }
        }

        /// <summary>
        /// The labelled datum.
        /// </summary>
        public DatumBase<K, V> Datum
        {
            get { return m_datum; }
        }

        public override K Key
        {
            get { return m_datum.Key; }
        }

        public override V Value
        {
            get { return m_datum.Value; }
            set { m_datum.Value = value; }
        }

        public override bool HasValue
        {
            get { return m_datum.HasValue; }
        }

        public override void ClearValue()
        {
            m_datum.ClearValue();
        }
    }
}
