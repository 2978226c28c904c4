using System.Collections.Generic;

namespace DALLETRA.Units
{
    /// <summary>
    /// A custom less than/greater than comparer for units, based on their rounded base unit values.
    /// </summary>
	public sealed class ApproximateUnitComparer : IComparer<UnitBase>
    {
        /// ----------------------------------------------------------------------------
        /// <summary>
        /// Compares two units by their base unit values rounded to their
        /// specified precision, e.g. 5 instead of 5.123456789.
        /// </summary>
        /// ----------------------------------------------------------------------------
        public int Compare(UnitBase x, UnitBase y)
        {
            // Both operands go to base units before rounding, so different units of one quantity
            // compare correctly: 1 km equals 1000 m.
            double xBaseRounded = x.ConvertToBaseUnit().RoundedValue;
            double yBaseRounded = y.ConvertToBaseUnit().RoundedValue;

            // Values equal after rounding compare as 0. At precision 0, 4.9999 and 5.0001 both
            // round to 5 and count as equal.
            return xBaseRounded.CompareTo(yBaseRounded);
        }
    }
}
