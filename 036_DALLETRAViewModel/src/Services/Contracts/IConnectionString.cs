/*
 * Exposes one settable connection string property as a plain string.
 */
namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface IConnectionString
    {
        string ConnectionString { get; set; }
    }
}
