using System.Windows;

namespace DALLETRA.ViewModel
{
    /// <summary>
    /// The content of a message box that is shown by whatever handles one of the "MessageBox_*"
    /// mediator keys; the key chooses the buttons and the image.
    /// </summary>
    public interface IMessageBoxMediatorMessage
    {
        /// <summary>
        /// Gets the caption of the message box.
        /// </summary>
        string Caption { get; }

        /// <summary>
        /// Gets the text of the message box.
        /// </summary>
        string MessageBoxText { get; }

        /// <summary>
        /// Hands the button the user chose back to the sender.
        /// </summary>
        /// <param name="result">The result of the message box.</param>
        void ProcessResult(MessageBoxResult result);
    }
}
