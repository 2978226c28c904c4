/*
 * Enums for workspace operations; NotSet and NotRecognised are each 0, so they are the default
 * values.
 */
namespace DALLETRA.ViewModel.Workspace
{
    public enum WorkspaceOperationContext
    {
        NotSet,
        Persist,
        Copy
    }

    public enum WorkspacePropertiesHydrationResult
    {
        NotRecognised,
        Pending,
        Hydrated
    }
}
