/*
 * Three SecureString values: old, new and confirmation passwords.
 */
using System.Security;

namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface IPasswordInfo
    {
        SecureString OldPassword { get; }
        SecureString NewPassword { get; }
        SecureString ConfirmPassword { get; }
    }
}
