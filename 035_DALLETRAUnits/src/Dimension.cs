using DALLETRA.Common;

namespace DALLETRA.Units
{
    /// <summary>
    /// Represents the unit dimensionality of a <see cref="Unit" />.
    /// </summary>
    [System.Serializable]
    public struct Dimension
    {
        #region - Fields -
        /// --------------------------------------------------------------------------------
        /// <summary>
        /// The base dimension.
        /// </summary>
        /// --------------------------------------------------------------------------------
        private System.Type m_baseQuantity;

        /// --------------------------------------------------------------------------------
        /// <summary>
        /// The dimension's dimensionality order.
        /// </summary>
        /// --------------------------------------------------------------------------------
        private int m_power;
        #endregion

        #region - Constructors -

        /// --------------------------------------------------------------------------------
        /// <summary>
        /// Creates a new <see cref="Dimension" /> instance.
        /// </summary>
        /// <param name="baseQuantity">
        /// The base dimension.
        /// </param>
        /// <param name="power">
        /// The dimension's dimensionality order.
        /// </param>
        /// --------------------------------------------------------------------------------
		public Dimension(System.Type baseQuantity, int power)
        {
            // Set the fields.
            m_baseQuantity = baseQuantity;
            // Neither argument is checked. A default-constructed struct has a null BaseQuantity
            // and a Power of 0.
            m_power = power;
        }

        #endregion

        #region - Properties -

        /// --------------------------------------------------------------------------------
        /// <summary>
        /// Gets the base dimension.
        /// </summary>
        /// <value>
        /// The base dimension.
        /// </value>
        /// --------------------------------------------------------------------------------
        public System.Type BaseQuantity
        {
            // The type of the base quantity, for example Length, which is raised to Power to form
            // this dimension.
            get { return m_baseQuantity; }
        }

        /// --------------------------------------------------------------------------------
        /// <summary>
        /// Gets the dimension's dimensionality order.
        /// </summary>
        /// <value>
        /// The dimension's dimensionality order.
        /// </value>
        /// --------------------------------------------------------------------------------
        public int Power
        {
            // Power is the exponent on BaseQuantity. Volume declares Length with power 3 through
            // its Dimensionality attribute.
            get { return m_power; }
			private set { m_power = value; }
        }

        #endregion
    }
}
