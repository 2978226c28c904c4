/*
 * Returns a SecureString password, given a caption string to show.
 */
using System.Security;

namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface IPasswordGetter
    {
        SecureString GetPassword(string caption);
    }
}
