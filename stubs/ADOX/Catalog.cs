// Plain stand-in for the ADOX COM interop, written from DALLETRA's callers: the catalog whose Create
// makes a Jet/ACE database. No Jet/ACE engine exists here, so Create fails as ADO does when the
// named OLE DB provider is not registered.
using System.Runtime.InteropServices;

namespace ADOX
{
    public class Catalog
    {
        /// <summary>ADO's adErrProviderNotFound.</summary>
        internal const int ProviderNotFound = unchecked((int)0x800A0E7A);

        private readonly Tables m_tables = new Tables();

        public Catalog()
        {
        }

        public object ActiveConnection { get; private set; }

        public Tables Tables
        {
            get { return m_tables; }
        }

        public object Create(string connectString)
        {
            throw new COMException("Provider cannot be found. It may not be properly installed.", ProviderNotFound);
        }
    }
}
