/*
 * Common base for dialogs that collect a database connection string. It holds the string, lets
 * subclasses react when it changes, and on Proceed can ask the subclass to create a database.
 * Creation runs through the long-operation service. Its outcome either replaces the connection
 * string or is reported through the message box helper, captioned with the application name.
 */
using System;
using Cinch;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.DataAccessConfiguration;
using DALLETRA.Common;
using DALLETRA.Resources;

namespace DALLETRA.ViewModel
{
    internal abstract class ConnectionStringWindowViewModelBase : DialogViewModelBase, IConnectionString
    {
        private IMessageBoxHelper m_helper;
        private ILongOperationService m_service;
        private string m_connectionString;

        /// <summary>
        /// Each subclass decides whether Proceed should create a database; when this is false,
        /// Proceed only does the base dialog work.
        /// </summary>
        protected abstract Boolean CreateDatabaseOnProceed { get; }

        protected abstract DbCreationResult CreateDatabase();

        protected ConnectionStringWindowViewModelBase
        (
            IViewAwareStatus  status,
            IMediator         mediator,
            IMessageBoxHelper helper,
            ILongOperationService service
        ) : base(status, mediator)
        {
            ArgumentValidator.CheckForNullReference(helper, "helper");
            ArgumentValidator.CheckForNullReference(service, "service");

            m_helper = helper;
            m_service = service;
        }

        public String ConnectionString
        {
            get
            {
                return (m_connectionString);
            }

            set
            {
                // SetProperty reports whether the value actually changed. Only then is the
                // subclass hook run and WPF asked to re-query CanExecute, so commands that depend
                // on the string update their enabled state.
                Boolean condition =
                    SetProperty<String>(ref m_connectionString, value, () => ConnectionString);

                if (condition)
                {
                    ConnectionStringSet();
                    System.Windows.Input.CommandManager.InvalidateRequerySuggested();
                }
            }
        }

        /// <summary>
        /// Hook for subclasses, called after each real change of ConnectionString; it does nothing
        /// by default.
        /// </summary>
        protected virtual void ConnectionStringSet()
        {
        }

        protected override void Proceed(Object param = null)
        {
            // The base dialog processing runs first, then the optional database creation.
            base.Proceed(param);

            if (CreateDatabaseOnProceed)
            {
                DbCreationResult result = null;

                Action work = () =>
                    {
                        // Invoke takes an Action with no return value, so the result is captured
                        // into the outer variable and read after Invoke returns.
                        result = this.CreateDatabase();
                    };

                m_service.Invoke(work);

                
                // Only Ok replaces ConnectionString; DatabaseAlreadyExists and Unknown leave the user's
                // string untouched and only show a message.
                switch (result.Status)
                {
                    case DbCreationStatus.Ok:

                        ConnectionString = result.ConnectionString;
                        break;

                    case DbCreationStatus.DatabaseAlreadyExists:

                        DisplayMessage("MessageBox_Warning_Ok", TextResources.MessageBox_Text_DatabaseAlreadyExists);
                        break;

                    case DbCreationStatus.Unknown:

                        DisplayMessage("MessageBox_Error_Ok", TextResources.MessageBox_Text_UnknownDatabaseCreationError);
                        break;
                }
            }
        }

        private void DisplayMessage(String messageKey, String text)
        {
            // messageKey selects the kind of box, for example a warning or an error with an OK
            // button, and the caption is always the application name.
            String applicationName = TextResources.UIApplicationName;

            m_helper.Show(messageKey, applicationName, text);
        }
    }
}
