/*
 * One Invoke call takes a title, descriptions, an operation and a cancel action.
 */
using System;

namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface ICancellableOperation
    {
        void Invoke(string title, string description, string cancelDescription, Action operation, Action cancelAction);
    }
}
