/*
 * Comparison kinds recorded per threshold in entry metadata; None is rejected on rebuild.
 */
using System.Linq;

namespace DALLETRA.Lookup.Metadata
{
    public enum OperatorType
    {
        None,
        LessThan,
        LessThanOrEqual,
        Equal,
        NotEqual,
        GreaterThan,
        GreaterThanOrEqual
    }
}
