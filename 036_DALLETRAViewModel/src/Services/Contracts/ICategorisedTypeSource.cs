/*
 * A named type source of browser types with a sequence number, an active flag, a selected item and
 * a change event.
 */
using System;

namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface ICategorisedTypeSource : ITypeSource<TypeBrowserTypeViewModel>
    {
        string CategoryName { get; }
        int SequenceNumber { get; }
        bool IsActiveCategory { get; set; }
        TypeBrowserTypeViewModel SelectedItem { get; }
        event EventHandler SelectedItemChanged;
    }
}
