namespace DALLETRA.ViewModel.ToolHandlers
{
    using System;
    using Services.Contracts;
    using MvvmCore;
    using Visuals;
    using MvvmCore.Contracts;
    using TransformFramework.Server;
    using Reference;

    /// <summary>
    /// Dropper tool: moving over a connector shows whether its data type can be sampled, and a left
    /// click broadcasts that type.
    /// </summary>
    internal class ConnectorDataTypeSamplerToolActionHandler : ToolActionHandler
    {
        public ConnectorDataTypeSamplerToolActionHandler(IToolServiceProvider provider, IFrameworkVisualSelectionManager selectionManager, IUndoableActionAdder adder, IMediator mediator)
            : base(provider, selectionManager, adder, mediator)
        {
        }

        protected override void AcquireMediatorMessageHandlerInfo(MediatorRegistrar registrar)
        {
            base.AcquireMediatorMessageHandlerInfo(registrar);
            // Both handlers are keyed by message name, so these strings must match what the view
            // sends for this tool.
            registrar.Add<EventInfoBase>("Tool_ConnectorDataTypeSampler_PreviewMouseMove", ExecuteMoveOperation);
            registrar.Add<EventInfoBase>("Tool_ConnectorDataTypeSampler_PreviewMouseLeftButtonDown", SampleDataType);
        }

        protected override void ResetInternal()
        {
        }

        private void ExecuteMoveOperation(EventInfoBase info)
        {
            // Cannot use operation if either a) the event source does not relate to this tool's provider, or b) not over a visual element, or c) non-sampleable visual element
            if (!EventInfoRelatesToProvider(info))
            {
                return;
            }

            // Anything other than a connector visual clears the override cursor, so the normal
            // cursor returns.
            ConnectorVisualViewModel operableTopLevelViewModel = GetTopLevelViewModel(info) as ConnectorVisualViewModel;
            if (operableTopLevelViewModel == null)
            {
                // Clear override cursor
                Provider.UpdateCursorName(null);
                return;
            }

            Type sampleableDataType = operableTopLevelViewModel.Connector.DataType;
            if (operableTopLevelViewModel.Connector.DataType == null)
            {
                SetDisallowedCursor();
                return;
            }

            // Delegate determining whether it's allowable to TypeEditor module
            ConnectorDataTypeTestInfo testInfo = new ConnectorDataTypeTestInfo(sampleableDataType);
            // The flag is read straight after this notification, so whichever colleague handles
            // the test must set it before returning.
            Mediator.NotifyColleagues("PerformConnectorDataTypeTest", testInfo);

            if (testInfo.IsEligibleDataType)
            {
                SetAllowedCursor();
                return;
            }

            SetDisallowedCursor();
        }

        private void SetAllowedCursor()
        {
            Provider.UpdateCursorName("GreenDropper");
        }

        private void SetDisallowedCursor()
        {
            Provider.UpdateCursorName("RedDropper");
        }

        private void SampleDataType(EventInfoBase info)
        {
            // Cannot use operation if either a) the event source does not relate to this tool's provider, or b) not over a valid (non-null data type) connector visual element
            if (!EventInfoRelatesToProvider(info))
            {
                return;
            }

            ConnectorVisualViewModel ourViewModel = GetTopLevelViewModel(info) as ConnectorVisualViewModel;
            if (ourViewModel != null)
            {
                Type dataType = ourViewModel.Connector.DataType;
                if (dataType != null)
                {
                    // Only a non-null type is broadcast; clicks anywhere else do nothing and leave
                    // the cursor as it is.
                    Mediator.NotifyColleagues("ConnectorDataTypeSampled", dataType);
                }
            }
        }
    }
}
