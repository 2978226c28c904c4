// Stand-in for the Enterprise Library Data Access Application Block, written from DALLETRA's callers:
// how UpdateDataSet reacts to a row that fails.
namespace Microsoft.Practices.EnterpriseLibrary.Data
{
    public enum UpdateBehavior
    {
        /// <summary>The first failing row stops the update with its exception.</summary>
        Standard,

        /// <summary>Failing rows get their RowError set and the update goes on with the next row.</summary>
        Continue,

        /// <summary>All rows are written in one transaction, rolled back when any row fails.</summary>
        Transactional
    }
}
