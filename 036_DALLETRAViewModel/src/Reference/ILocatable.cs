/*
 * Describes an item with a settable top-left point and read-only size.
 */
using System.Windows;

namespace DALLETRA.ViewModel.Reference
{
    public interface ILocatable
    {
        Point TopLeft {get;set;}
        Size Size { get; }
    }
}
