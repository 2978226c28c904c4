/*
 * Loaded with features and connections together; CanPaste reports availability, and Paste returns
 * a WorkspaceMergeInfo.
 */
using DALLETRA.TransformFramework.Connections;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface IFeatureClipboard
    {
        void LoadClipboard(IFeature[] features, Connection[] connections);
        bool CanPaste { get; }
        WorkspaceMergeInfo Paste();
    }
}
