using System;
using DALLETRA.Common;

namespace DALLETRA.Units
{
    /// <summary>
    /// Represents an unknown unit.
    /// </summary>
    [System.Serializable]
    public sealed class UnknownUnit : Unit<UnknownUnit>
    {
        #region - Fields -
        /// --------------------------------------------------------------------------------
        /// <summary>
        /// The <see cref="UnknownUnit" />'s <see cref="DimensionSet" />.
        /// </summary>
        /// --------------------------------------------------------------------------------
        private DimensionSet m_dimensionSet;
        
        /// --------------------------------------------------------------------------------
        /// <summary>
        /// The unit's abbreviation.
        /// </summary>
        /// --------------------------------------------------------------------------------
        private string m_abbreviation;
        #endregion

        #region - Private Methods -

        /// --------------------------------------------------------------------------------
        /// <summary>
        /// Sets the <see cref="UnknownUnit" />'s <see cref="DimensionSet" />.
        /// </summary>
        /// <param name="dimensionSet">
        /// The <see cref="DimensionSet" />.
        /// </param>
        /// --------------------------------------------------------------------------------
        private void SetDimensionSet(DimensionSet dimensionSet) {
            // Rejects null here, so every later GetDimensionSet call on this unit returns a
            // non-null set.
            ArgumentValidator.CheckForNullReference(dimensionSet, "dimensionSet");
            m_dimensionSet = dimensionSet;
            }
        
        /// --------------------------------------------------------------------------------
        /// <summary>
        /// Sets the unit's abbreviation.
        /// </summary>
        /// <param name="abbreviation">
        /// The unit's abbreviation.
        /// </param>
        /// --------------------------------------------------------------------------------
        private void SetAbbreviation(string abbreviation) {
			// Rejects a null symbol, so Abbreviation always returns a string once construction has
			// finished.
			ArgumentValidator.CheckForNullReference(abbreviation, "abbreviation");
			m_abbreviation = abbreviation;
			}
		#endregion

        #region - Public Methods -

        /// --------------------------------------------------------------------------------
        /// <summary>
        /// Creates a new unit that represents this unit converted to its base unit.
        /// An unknown unit is its own base unit, so this returns a copy of it.
        /// </summary>
        /// <returns>
        /// A copy of this unit.
        /// </returns>
        /// --------------------------------------------------------------------------------
        public override UnitBase ConvertToBaseUnit() {
			// An unknown unit has no conversion factor, so its base form is the same value and
			// dimension set in a new instance.
			return Copy();
			}
        
        #endregion

        #region - Protected Methods -

        /// --------------------------------------------------------------------------------
        /// <summary>
        /// Returns a copy of this unit as the requested unit type.
        /// </summary>
        /// <typeparam name="T">
        /// The type of unit instance to return.
        /// </typeparam>
        /// <returns>
        /// A copy of this unit as <typeparamref name="T" />, or <c>null</c> if it is
        /// not of that type.
        /// </returns>
        /// --------------------------------------------------------------------------------
        public override T Convert<T>() {
            
            // Return the copy.
            return Copy() as T;
            }

        /// --------------------------------------------------------------------------------
        /// <summary>
        /// Returns a unit representation of this instance converted to the specified
        /// <paramref name="unitType" />, or throws an <see cref="ArgumentException" /> if
        /// <paramref name="unitType" /> is not <see cref="UnknownUnit" />.
        /// </summary>
        /// <returns>
        /// The current <see cref="UnitBase" /> object converted to a new
        /// <paramref name="unitType" />.
        /// </returns>
        /// <param name="unitType">
        /// The unit to be retured.
        /// </param>
        /// --------------------------------------------------------------------------------
        protected override UnitBase ConvertTo(Type unitType) {
            // Only an exact type match is accepted; requests for any other unit type end in the
            // exception below.
            if (typeof(UnknownUnit) == unitType) {
                return Copy();
                }
        
            throw new ArgumentException("Cannot convert an UnknownUnit to any other type.");
            }

        /// --------------------------------------------------------------------------------
        /// <summary>
        /// Returns another instance of this <see cref="UnknownUnit" />.
        /// </summary>
        /// <returns>
        /// A new instance of this <see cref="UnknownUnit" />.
        /// </returns>
        /// --------------------------------------------------------------------------------
        private UnknownUnit Copy() {
            DimensionSet dimensionSet = GetDimensionSet();
            // Precision is copied across so that rounded comparisons of the copy give the same
            // result as the source.
            return new UnknownUnit(dimensionSet, Value) { Precision = Precision };
        }

        #endregion

        #region - Abstract Methods -

        /// --------------------------------------------------------------------------------
        /// <summary>
        /// Gets the abbreviation that represents the unit.
        /// </summary>
        /// <value>
        /// The abbreviation that represents the unit.
        /// </value>
        /// --------------------------------------------------------------------------------
        protected override string Abbreviation
        {
            get { return m_abbreviation; }
        }
        #endregion

    #region - Public Methods -

        /// --------------------------------------------------------------------------------
        /// <summary>
        /// Gets the unit's dimension type.
        /// </summary>
        /// <returns>
        /// The unit's dimension type.
        /// </returns>
        /// --------------------------------------------------------------------------------
        protected override DimensionSet GetDimensionSet() {
			// Set only through the constructor and SetDimensionSet, so it is never null after
			// construction.
			return m_dimensionSet;
			}
		#endregion

        #region - Constructors -
        #region - Public Constructors -

        /// --------------------------------------------------------------------------------
        /// <summary>
        /// Creates a new instance of <see cref="UnknownUnit" />.
        /// </summary>
        /// <param name="dimensionSet">
        /// The <see cref="DimensionSet" />.
        /// </param>
        /// --------------------------------------------------------------------------------
        public UnknownUnit(DimensionSet dimensionSet) : this(dimensionSet, 0) {}

        /// ----------------------------------------------------------------------------
        /// <summary>
        /// Creates a new instance of <see cref="UnknownUnit" />.
        /// </summary>
        /// <param name="dimensionSet">
        /// The <see cref="DimensionSet" />.
        /// </param>
        /// <param name="scalar">
        /// The unit's initial value.
        /// </param>
        /// ----------------------------------------------------------------------------
        public UnknownUnit(DimensionSet dimensionSet, double scalar) : base (scalar) {
			// Runs before the symbol is read so that a null dimension set fails with an argument
			// error, not a null dereference inside GetSymbol.
			SetDimensionSet(dimensionSet); 
			// The abbreviation is derived from the dimension set once, when the unit is created,
			// and stored for later reads.
			SetAbbreviation(dimensionSet.GetSymbol());
			}
        
        #endregion
        #endregion

        #region - IClonable Members -

        /// ----------------------------------------------------------------------------
        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>
        /// A new object that is a copy of the current instance.
        /// </returns>
        /// ----------------------------------------------------------------------------
        public override object Clone()
        {
            // Builds the clone in the same way as Copy, keeping the value, the dimension set and
            // the precision.
            return new UnknownUnit(m_dimensionSet, Value) { Precision = Precision } ;
        }

		#endregion
	}
}
