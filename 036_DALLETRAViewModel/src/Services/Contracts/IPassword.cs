/*
 * Exposes a single read-only password held as a SecureString value.
 */
using System.Security;

namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface IPassword
    {
        SecureString Password { get; }
    }
}
