/*
 * Sets a password through the given coordinator, with a caption string.
 */
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface IPasswordValidator
    {
        void SetPassword(IPasswordCoordinator pc, string caption);
    }
}
