/*
 * Copies an ICloneable; CanPaste and Paste are generic over the requested type.
 */
using System;

namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface IClipboard
    {
        void Copy(ICloneable obj);
        bool CanPaste<T>();
        T Paste<T>();
    }
}
