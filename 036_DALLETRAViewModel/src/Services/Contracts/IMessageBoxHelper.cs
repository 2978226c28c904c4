/*
 * Two Show overloads take a key, caption and text, one passing the MessageBoxResult to a callback;
 * three further methods show specific messages.
 */
using System;
using System.Windows;

namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface IMessageBoxHelper
    {
        void Show(string key, string caption, string text);
        void Show(string key, string caption, string text, Action<MessageBoxResult> action);
        void ShowClientFilterUpdatedMessage(string caption);
        void ShowFailedFilterCloneMessage(string caption);
        void ShowFeatureNamesChangedDuringTransferMessage();
    }
}
