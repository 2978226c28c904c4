/*
 * Renames a feature or a connector, each overload returning a bool result.
 */
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface INameChanger
    {
        bool ChangeName(IFeature feature, string newName);
        bool ChangeName(IConnector connector, string newName);
    }
}
