using System;
using System.ComponentModel.Composition;
using System.Windows;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.Common;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.Resources;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel.Services
{
    /// <summary>
    /// Represents a helper for showing message boxes.
    /// </summary>
    [ExportService(ServiceType.Both, typeof(IMessageBoxHelper))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class MessageBoxHelper : IMessageBoxHelper
    {
        //===============================================================================================
        // Constructors
        //===============================================================================================
        /// <summary>
        /// Initializes a new instance of the <see cref="MessageBoxHelper"/> class.
        /// </summary>
        /// <param name="mediator">The mediator through which to show the message boxes.</param>
        [ImportingConstructor]
        public MessageBoxHelper(IMediator mediator)
        {
            ArgumentValidator.CheckForNullReference(mediator, "mediator");

            Mediator = mediator;
        }
        //===============================================================================================
        // Properties
        //===============================================================================================
        /// <summary>
        /// Gets the mediator.
        /// </summary>
        public IMediator Mediator { get; private set; }
        //===============================================================================================
        // Methods
        //===============================================================================================
        
        /// <summary>
        /// Shows the specified message box.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="caption">The caption.</param>
        /// <param name="text">The text.</param>
        public void Show(string key, string caption, string text)
        {
            var message = new MessageBoxMediatorMessage(caption, text);
            ShowMessageBox(key, message);
        }

        /// <summary>
        /// Shows the specified message box.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="caption">The caption.</param>
        /// <param name="text">The text.</param>
        /// <param name="action">The action to perform with the result of the message box.</param>
        public void Show(string key, string caption, string text, Action<MessageBoxResult> action)
        {
            var message = new MessageBoxMediatorMessage(caption, text, action);
            ShowMessageBox(key, message);
        }

        /// <summary>
        /// Shows a message box to notify the user that the filter has been updated for use on the client.
        /// </summary>
        public void ShowClientFilterUpdatedMessage(string caption)
        {
            string text = TextResources.MessageBox_Text_ClientFilterUpdated;
            // The key chooses the style of message box; caption and text are only the content.
            ShowMessageBox("MessageBox_Info_Ok", caption, text);
        }
        
        /// <summary>
        /// Shows a failed filter clone message box to notify the user that parts
        /// of the filter cannot be executed on the client.
        /// </summary>
        public void ShowFailedFilterCloneMessage(string caption)
        {
            string text = TextResources.MessageBox_Text_FailedToCloneFilter;
            ShowMessageBox("MessageBox_Warning_Ok", caption, text);
        }

        /// <summary>
        /// Shows the feature names changed during transfer message.
        /// </summary>
        public void ShowFeatureNamesChangedDuringTransferMessage()
        {
            string caption = TextResources.MessageBox_Caption_FeatureTransfer;
            string text = TextResources.MessageBox_Text_TransferredFeatureNamesChanged;
            ShowMessageBox("MessageBox_Info_Ok", caption, text);
        }

        private void ShowMessageBox(string key, string caption, string text)
        {
            var message = new MessageBoxMediatorMessage(caption, text);
            ShowMessageBox(key, message);
        }

        private void ShowMessageBox(string key, IMessageBoxMediatorMessage message)
        {
            // Showing is left to whatever handles the key on the mediator; nothing here waits for
            // the result, which goes only to the action, if one is given.
            Mediator.NotifyColleagues<object>(key, message);
        }
    }
}
