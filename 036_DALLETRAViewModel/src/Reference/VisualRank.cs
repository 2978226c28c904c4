/*
 * Two layer orders; the default value is OthersAboveConnections, the first member.
 */
namespace DALLETRA.ViewModel.Reference
{
    public enum VisualRank
    {
        OthersAboveConnections,
        ConnectionsAboveOthers
    }
}
