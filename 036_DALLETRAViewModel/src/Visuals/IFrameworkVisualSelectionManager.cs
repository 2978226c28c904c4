namespace DALLETRA.ViewModel.Visuals
{
    /// <summary>
    /// Internal to its assembly: replaces, toggles or clears the selected visuals, removes one, and
    /// exposes the selection as an array.
    /// </summary>
    interface IFrameworkVisualSelectionManager
    {
        void SetSelection(FrameworkVisualViewModel[] items);
        void ToggleSelection(FrameworkVisualViewModel[] items);
        void Remove(FrameworkVisualViewModel viewModel);
        void ClearSelection();
        FrameworkVisualViewModel[] SelectedItems { get; }
    }
}
