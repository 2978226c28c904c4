// Stand-in for the Enterprise Library Data Access Application Block, written from DALLETRA's callers:
// a Database over any ADO.NET provider factory, with parameter names passed on as given.
using System.Data.Common;

namespace Microsoft.Practices.EnterpriseLibrary.Data
{
    public class GenericDatabase : Database
    {
        public GenericDatabase(string connectionString, DbProviderFactory dbProviderFactory)
            : base(connectionString, dbProviderFactory)
        {
        }
    }
}
