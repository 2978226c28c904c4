/*
 * Returns password info, given a caption and whether to acquire the existing password.
 */
namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface IPasswordSetter
    {
        IPasswordInfo SetPassword(string caption, bool acquireExisting);
    }
}
