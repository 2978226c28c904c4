/*
 * Pairs a toolbar key string with whether that toolbar is visible.
 */
namespace DALLETRA.ViewModel.Reference
{
    internal struct ToolbarVisibility
    {
        public string ToolbarKey;
        public bool IsVisible;
    }
}
