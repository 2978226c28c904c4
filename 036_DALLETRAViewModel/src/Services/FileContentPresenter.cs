using System.ComponentModel.Composition;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.Common;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.Resources;
using DALLETRA.ViewModel.Contracts;
using DALLETRA.ViewModel.Reference;
using DALLETRA.ViewModel.Services.Contracts;
using System.IO;



namespace DALLETRA.ViewModel.Services
{
    /// <summary>
    /// Provides a mechanism for displaying file contents.
    /// </summary>
    [ExportService(ServiceType.Both, typeof(IFileContentPresenter))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    sealed class FileContentPresenter : LongOperationPerformer, IFileContentPresenter
    {
        /// <summary>
        /// Permits a collegial mediator to send a message 
        /// to all colleagues. 
        /// </summary>
        IMediator m_mediator;

        /// <summary>
        /// An object that permits
        /// the display of known warning messages. 
        /// </summary>
        IMessageBoxHelper m_helper;

        /// <summary>
        /// Creates an instance of this class.
        /// </summary>
        /// <param name="mediator">
        /// A collegial mediator that permits sending a message
        /// to all colleagues.
        /// </param>
        [ImportingConstructor]
        public FileContentPresenter(IMediator mediator, IMessageBoxHelper helper)
        {
            ArgumentValidator.CheckForNullReference(mediator, "mediator");
            ArgumentValidator.CheckForNullReference(helper, "helper");

            m_mediator = mediator;
            m_helper = helper;
        }

        
        #region IFileContentPresenter implementation

        /// <inheritdoc />
        public void Show(string filePath)
        {
            try
            {
                // The FileInfo constructor throws on a malformed path. The catch below turns that
                // into the cannot-open message.
                FileInfo fi = new FileInfo(filePath);

                if (fi.Exists)
                {
                    string content = null;

                    // The lambda captures content, and content is read after PerformLongOperation
                    // returns.
                    PerformLongOperation(
                        () =>
                        {
                            using (StreamReader reader = fi.OpenText())
                            {
                                content = reader.ReadToEnd();
                            }
                        }
                    );

                    FilePathAndContent package = new FilePathAndContent(filePath, content);
                    // Views that show file contents listen for the "ShowFileContent" key, so this
                    // string must match their registration.
                    m_mediator.NotifyColleagues<FilePathAndContent>("ShowFileContent", package);
                }
                else
                {
                    DisplayFileNotFoundMessage();
                }
            }
            catch
            {
                // Every failure ends here, including read errors and exceptions thrown by message
                // recipients.
                DisplayCannotOpenFileMessage();
            }
        }
        #endregion

        /// <summary>
        /// Informs the user that the file wasn't found.
        /// </summary>
        void DisplayFileNotFoundMessage()
        {
            DisplayWarningMessage(TextResources.MessageBox_Text_FileNotFound);
        }

        /// <summary>
        /// Informs the user that the file couldn't be opened.
        /// </summary>
        void DisplayCannotOpenFileMessage()
        {
            DisplayWarningMessage(TextResources.MessageBox_Text_CannotOpenFile);
        }

        /// <summary>
        /// Displays the indicated warning message.
        /// </summary>
        /// <param name="text">
        /// The text of the message.
        /// </param>
        void DisplayWarningMessage(string text)
        {
            string caption = TextResources.UIApplicationName;
            // "MessageBox_Warning_Ok" is the key the helper uses to choose the box style and
            // buttons.
            this.m_helper.Show("MessageBox_Warning_Ok", caption, text);
        }
    }
}
