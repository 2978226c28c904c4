/*
 * Declares ImportProject, which takes the feature group to import into and returns a bool.
 */
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface IProjectImporter
    {
        bool ImportProject(IFeatureGroup target);
    }
}
