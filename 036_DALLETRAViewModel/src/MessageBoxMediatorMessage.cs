using System;
using System.Windows;

namespace DALLETRA.ViewModel
{
    /// <summary>
    /// A message box sent through the mediator, with an optional action that receives the result.
    /// </summary>
    public sealed class MessageBoxMediatorMessage : IMessageBoxMediatorMessage
    {
        private readonly Action<MessageBoxResult> m_resultAction;

        /// <summary>
        /// Initialises a new instance of the <see cref="MessageBoxMediatorMessage"/> class whose
        /// result is not wanted.
        /// </summary>
        /// <param name="caption">The caption.</param>
        /// <param name="messageBoxText">The text.</param>
        public MessageBoxMediatorMessage(string caption, string messageBoxText)
            : this(caption, messageBoxText, null)
        {
        }

        /// <summary>
        /// Initialises a new instance of the <see cref="MessageBoxMediatorMessage"/> class.
        /// </summary>
        /// <param name="caption">The caption.</param>
        /// <param name="messageBoxText">The text.</param>
        /// <param name="resultAction">The action to perform with the result, or null.</param>
        public MessageBoxMediatorMessage(string caption, string messageBoxText, Action<MessageBoxResult> resultAction)
        {
            Caption = caption;
            MessageBoxText = messageBoxText;
            m_resultAction = resultAction;
        }

        public string Caption { get; private set; }

        public string MessageBoxText { get; private set; }

        public void ProcessResult(MessageBoxResult result)
        {
            if (m_resultAction != null)
            {
                m_resultAction(result);
            }
        }
    }
}
