/*
 * Asks the user for a file with a given extension, starting in the shared current directory, and
 * asks again until the extension matches or the user cancels. Every file chosen, even one with the
 * wrong extension, moves the shared current directory to that file's folder. A wrong extension
 * first posts an error message box through the mediator, and then the dialog reopens.
 */
using System;
using System.ComponentModel.Composition;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.Common;
using DALLETRA.ViewModel.Services.Contracts;
using System.IO;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.Resources;

namespace DALLETRA.ViewModel.Services
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    [ExportService(ServiceType.Both, typeof(IPersistentFileSelector))]
    internal sealed class PersistentFileSelector : IPersistentFileSelector
    {
        private IMediator m_mediator;
        private IFileSelector m_selector;
        private IDirectoryCoordinator m_coordinator;

        [ImportingConstructor]
        public PersistentFileSelector(IMediator mediator, IFileSelector selector, IDirectoryCoordinator coordinator)
        {
            ArgumentValidator.CheckForNullReference(mediator, "mediator");
            ArgumentValidator.CheckForNullReference(selector, "selector");
            ArgumentValidator.CheckForNullReference(coordinator, "coordinator");

            m_mediator = mediator;
            m_selector = selector;
            m_coordinator = coordinator;
        }

        /// <summary>
        /// Returns the full path, or null on cancel. For extension "xml", a file named "data.XML"
        /// is accepted because the comparison with ".xml" ignores case. A file named "data.txt"
        /// shows the error and reopens the dialog in that file's folder.
        /// </summary>
        public string SelectFile(string description, string extension)
        {
            string file = null;
            while (true)
            {
                var initDir = m_coordinator.CurrentDirectory;
                var filePathAndName = m_selector.SelectFile(initDir, description, null, extension, true);
                if (!filePathAndName.FileSelected)
                {
                    file = null;
                    break;
                }

                file = filePathAndName.FilePathAndName;
                var initialDirectory = Path.GetDirectoryName(file);
                m_coordinator.CurrentDirectory = initialDirectory;
                if (String.Equals(Path.GetExtension(file), string.Format(".{0}", extension), StringComparison.OrdinalIgnoreCase))
                {
                    break;
                }

                DisplayWrongFileTypeMessageBox();
            }

            return file;
        }

        /// <summary>
        /// Sent as a MessageBox_Error_Ok mediator notification, carrying the application name as
        /// the caption.
        /// </summary>
        private void DisplayWrongFileTypeMessageBox()
        {
            var caption = TextResources.UIApplicationName;
            var message = TextResources.MessageBox_Text_InvalidFileType;
            var mediatorMessage = new MessageBoxMediatorMessage(caption, message);
            m_mediator.NotifyColleagues<object>("MessageBox_Error_Ok", mediatorMessage);
        }
    }
}
