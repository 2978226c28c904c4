namespace DALLETRA.MvvmCore.Contracts
{
    /// <summary>
    /// An object that lets go of its subscriptions and resources when it is no longer used.
    /// </summary>
    public interface IDiscardable
    {
        void Discard();
        bool Discarded { get; }
    }
}
