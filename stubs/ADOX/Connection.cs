// Plain stand-in for the ADODB COM interop, written from DALLETRA's callers: a connection to a
// Jet/ACE database. No Jet/ACE engine exists here, so Execute fails as ADO does when the OLE DB
// provider is not registered.
using System.Runtime.InteropServices;

namespace ADODB
{
    public class Connection
    {
        public void Close()
        {
        }

        public Recordset Execute(string commandText, out object recordsAffected, int options = -1)
        {
            recordsAffected = 0;
            throw new COMException("Provider cannot be found. It may not be properly installed.", unchecked((int)0x800A0E7A));
        }
    }

    public class Recordset
    {
    }
}
