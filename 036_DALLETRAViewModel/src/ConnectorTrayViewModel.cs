/*
 * Offers a tray of four connector templates (signal and data inputs and outputs), each paired with
 * a delegate that adds the matching gateway connector to a feature group. Each delegate receives
 * the group and a callback, and hands the callback a function that makes the addition and reports
 * whether anything was added. Signal connectors hand that function over at once. Data connectors
 * first ask the type selector for a type and hand it over only when the selection returns. The
 * tray shows itself when a "ShowConnectorTray" mediator message arrives.
 */
using System;
using System.ComponentModel.Composition;

using MEFedMVVM.ViewModelLocator;
using DALLETRA.Common;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Server;
using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.TransformFramework.Features.Utilities;
using DALLETRA.TypeEditor;

namespace DALLETRA.ViewModel
{
    /// <summary>
    /// NonShared creation gives each import its own tray instance rather than one shared across
    /// importers.
    /// </summary>
    [ExportViewModel("DALLETRA.ViewModel.ConnectorTrayViewModel")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal sealed class ConnectorTrayViewModel : WorkspaceViewModelBase
    {
        private ITypeSelector m_typeSelector;

        #region Constructor

        [ImportingConstructor]
        public ConnectorTrayViewModel(IMediator mediator, ITypeSelector typeSelector)
            : base(mediator)
        {
            // The selector is required because both data templates call it, so a null argument is
            // rejected here rather than on the first use of a template.
            ArgumentValidator.CheckForNullReference(typeSelector, "typeSelector");
            m_typeSelector = typeSelector;

            Title = TextResources.Title_ConnectorTray;
            CreateTemplatesView();
        }

        #endregion

        private void CreateTemplatesView()
        {
            ConnectorTemplates = new[]
            {
                new ConnectorTemplateViewModel(TextResources.Name_SignalInputConnector, TextResources.Description_SignalInputConnector, "SignalInput", (g, a) => AddSignalPlug(g, a)),
                new ConnectorTemplateViewModel(TextResources.Name_DataInputConnector, TextResources.Description_DataInputConnector, "DataInput", (g, a) => AddDataPlug(g, a)),
                new ConnectorTemplateViewModel(TextResources.Name_SignalOutputConnector, TextResources.Description_SignalOutputConnector, "SignalOutput", (g, a) => AddSignalSocket(g, a)),
                new ConnectorTemplateViewModel(TextResources.Name_DataOutputConnector, TextResources.Description_DataOutputConnector, "DataOutput", (g, a) => AddDataSocket(g, a))
            };
        }

        private void AddSignalPlug(IConfigurableFeatureGroup group, Action<Func<bool>> callback)
        {
            // The function passed to the callback always returns true, since a signal plug needs
            // no type and nothing can stop the addition.
            callback(() =>
            {
                group.AddGatewaySignalPlug();
                return true;
            });
        }

        private void AddDataPlug(IConfigurableFeatureGroup group, Action<Func<bool>> callback)
        {
            // The selection arrives through this delegate, and its object argument is ignored. A
            // null type makes the function add nothing and return false.
            Action<Type, object> argumentsSelected = (t, o) => callback(() =>
            {
                bool addedGateway = false;
                if (t != null)
                {
                    group.AddGatewayDataPlug(t);
                    addedGateway = true;
                }
                return addedGateway;
            });

            // This call returns at once. The callback is reached only when the selector invokes
            // argumentsSelected.
            m_typeSelector.SelectTypeAsync(argumentsSelected, null);
        }

        private void AddSignalSocket(IConfigurableFeatureGroup group, Action<Func<bool>> callback)
        {
            callback(() =>
            {
                group.AddGatewaySignalSocket();
                return true;
            });
        }

        private void AddDataSocket(IConfigurableFeatureGroup group, Action<Func<bool>> callback)
        {
            // Same flow as AddDataPlug, but it adds a data socket of the chosen type.
            Action<Type, object> argumentsSelected = (t, o) => callback(() =>
            {
                bool addedGateway = false;
                if (t != null)
                {
                    group.AddGatewayDataSocket(t);
                    addedGateway = true;
                }
                return addedGateway;
            });

            m_typeSelector.SelectTypeAsync(argumentsSelected, null);
        }

        /// <summary>
        /// Gets the connector templates.
        /// </summary>
        public ConnectorTemplateViewModel[] ConnectorTemplates { get; private set; }

        #region WorkspaceViewModelBase override

        protected override void AcquireMediatorMessageHandlerInfo(MediatorRegistrar registrar)
        {
            base.AcquireMediatorMessageHandlerInfo(registrar);
            // Show is registered after the base registrations, and the message payload is taken as
            // a plain object.
            registrar.Add<object>("ShowConnectorTray", Show);
        }

        #endregion
    }
}
