// Stand-in for the Enterprise Library Data Access Application Block, written from DALLETRA's callers:
// how UpdateDataSet reacts to a row that fails.
namespace Microsoft.Practices.EnterpriseLibrary.Data
{
    public enum UpdateBehavior
    {
        /// <summary>Failing rows get their RowError set and the update goes on with the next row.</summary>
        Continue,

        /// <summary>Rows are written within the caller's transaction; the first failing row stops the update.</summary>
        Transactional
    }
}
