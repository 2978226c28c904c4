/*
 * Registers a key per message type; the lookup returns bool with the message out.
 */
namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface IMostRecentMessageCache
    {
        void Register<T>(string key);
        bool GetMostRecentMessage<T>(string key, out T message);
    }
}
