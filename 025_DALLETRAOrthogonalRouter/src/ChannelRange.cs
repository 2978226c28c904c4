namespace DALLETRA.OrthogonalRouter
{
    /// <summary>
    /// Inclusive range of channels.
    /// </summary>
    internal struct ChannelRange
    {
        /// <summary>
        /// Both ends count; FromChannel equal to ToChannel spans one channel.
        /// </summary>
        public int FromChannel, ToChannel;
    }
}
