/*
 * Describes something saveable by name and file name, with Save and SaveAs returning bool and a
 * StateChanged event.
 */
using System;

namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface ISaveable
    {
        string Name { get; }
        string FileName { get; }
 
        event EventHandler StateChanged;
 
        bool Save();
        bool SaveAs();
    }
}
