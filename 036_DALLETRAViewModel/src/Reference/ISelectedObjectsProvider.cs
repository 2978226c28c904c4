/*
 * Supplies the currently selected objects as an array of object.
 */
namespace DALLETRA.ViewModel.Reference
{
    internal interface ISelectedObjectsProvider
    {
        object[] GetSelectedObjects();
    }
}
