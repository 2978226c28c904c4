using System;
using System.Windows;

using MEFedMVVM.ViewModelLocator;

using DALLETRA.MvvmCore.Contracts;
using DALLETRA.ViewModel;

namespace DALLETRA.ProjectEditor.Services
{
    /// <summary>
    /// Shows the message boxes the view models ask for through the mediator keys
    /// "MessageBox_{Error|Info|Warning}_Ok" and "MessageBox_Question_YesNo[Cancel]": the key
    /// chooses the buttons and the image, the box is owned by the main window and shown on its
    /// thread, and the button chosen goes back to the message.
    /// </summary>
    internal sealed class MessageBoxMediatorMessageHandler
    {
        private readonly Window m_owner;

        private MessageBoxMediatorMessageHandler(IMediator mediator, Window owner)
        {
            m_owner = owner;
            mediator.RegisterHandler<IMessageBoxMediatorMessage>("MessageBox_Error_Ok", m => Show(m, MessageBoxButton.OK, MessageBoxImage.Error));
            mediator.RegisterHandler<IMessageBoxMediatorMessage>("MessageBox_Info_Ok", m => Show(m, MessageBoxButton.OK, MessageBoxImage.Information));
            mediator.RegisterHandler<IMessageBoxMediatorMessage>("MessageBox_Warning_Ok", m => Show(m, MessageBoxButton.OK, MessageBoxImage.Warning));
            mediator.RegisterHandler<IMessageBoxMediatorMessage>("MessageBox_Question_YesNo", m => Show(m, MessageBoxButton.YesNo, MessageBoxImage.Question));
            mediator.RegisterHandler<IMessageBoxMediatorMessage>("MessageBox_Question_YesNoCancel", m => Show(m, MessageBoxButton.YesNoCancel, MessageBoxImage.Question));
        }

        /// <summary>
        /// Registers the handlers on the program's mediator for the life of the process.
        /// </summary>
        public static void Register(Window owner)
        {
            var mediator = ViewModelRepository.Instance.Resolver.Container.GetExportedValue<IMediator>();
            new MessageBoxMediatorMessageHandler(mediator, owner);
        }

        private void Show(IMessageBoxMediatorMessage message, MessageBoxButton button, MessageBoxImage image)
        {
            Func<MessageBoxResult> show = () => MessageBox.Show(m_owner, message.MessageBoxText, message.Caption, button, image);
            MessageBoxResult result = m_owner.Dispatcher.CheckAccess()
                ? show()
                : m_owner.Dispatcher.Invoke(show);
            message.ProcessResult(result);
        }
    }
}
