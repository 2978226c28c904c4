/*
 * Provides four distinct objects that carry no state and can only be told apart by reference, so
 * no two fields are equal.
 */
namespace DALLETRA.ViewModel
{
    public static class WorkspaceOwners
    {
        public static readonly object Application = new object();
        public static readonly object FilterManager = new object();
        public static readonly object BreakpointEditor = new object();
        public static readonly object ResourceProviderSelector = new object();
    }
}
