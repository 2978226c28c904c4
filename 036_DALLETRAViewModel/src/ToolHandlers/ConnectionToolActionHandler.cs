/*
 * Turns mouse messages for the connection tool into either drawing a new link between connectors
 * or dragging a segment of an existing connection. Left-button down picks the operation: a
 * connector (while the project is not running) starts a connection indicator, and a selected
 * connection whose SegmentOrientation is not None starts a draggable copy. Mouse moves then steer
 * whichever operation is active, and left-button up either links the plug and socket or writes the
 * dragged points back. State is shared through m_connectionInProgress and the Provider's
 * ConnectionIndicator and DraggableConnection, so the calls must come in down, move, up order.
 * Right-button down only adjusts the selection and shows one shared context menu.
 */
using DALLETRA.TransformFramework.Server;
using DALLETRA.Resources;
using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.ViewModel.Visuals;

using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.MvvmCore.MenuItemProxies;

namespace DALLETRA.ViewModel.ToolHandlers
{
    internal class ConnectionToolActionHandler : ToolActionHandler
    {
        /// <summary>
        /// Built once for every handler instance and handed to the Provider on right-click. Its
        /// entries are identified only by name strings.
        /// </summary>
        private static readonly ContextMenuProxy s_contextMenuSource;

        #region Static ctor
        static ConnectionToolActionHandler()
        {
            // The entries are appended to the base proxy's collection in display order, and the
            // Debug and Order groups become nested submenus.
            s_contextMenuSource = CreateBaseProxy();
            var section1 = s_contextMenuSource.Collection;
            section1.Add(new MenuItemEntry("RerouteConnectionsMenuItem"));
            section1.Add(new MenuItemEntry("DisconnectConnectorMenuItem"));
            section1.Add(new MenuItemSeparator());
            section1.Add(new MenuItemEntry("RerouteAllConnectionsMenuItem"));
            section1.Add(new MenuItemSeparator());
            var section2 = new MenuItemGroup(TextResources.MenuItem_Debug_Name);
            var subCollection2 = section2.Collection;
            subCollection2.Add(new MenuItemEntry("SetBreakpointMenuItem"));
            subCollection2.Add(new MenuItemEntry("EditBreakpointMenuItem"));
            subCollection2.Add(new MenuItemEntry("RemoveBreakpointMenuItem"));
            subCollection2.Add(new MenuItemSeparator());
            subCollection2.Add(new MenuItemEntry("ToggleEnableBreakpointMenuItem"));
            section1.Add(section2);
            section1.Add(new MenuItemSeparator());
            var section3 = new MenuItemGroup(TextResources.MenuItem_Order_Name);
            var subCollection3 = section3.Collection;
            subCollection3.Add(new MenuItemEntry("BringToFrontMenuItem"));
            subCollection3.Add(new MenuItemEntry("BringForwardMenuItem"));
            subCollection3.Add(new MenuItemEntry("SendBackwardMenuItem"));
            subCollection3.Add(new MenuItemEntry("SendToBackMenuItem"));
            section1.Add(section3);
            section1.Add(new MenuItemSeparator());
            section1.Add(new MenuItemEntry("RevertConnectorNameMenuItem"));
            section1.Add(new MenuItemEntry("ShowUnderlyingConnectorMenuItem"));
            section1.Add(new MenuItemEntry("ShowProxyConnectorMenuItem"));
            section1.Add(new MenuItemSeparator());
            section1.Add(new MenuItemEntry("CutMenuItem"));
            section1.Add(new MenuItemEntry("CopyMenuItem"));
            section1.Add(new MenuItemEntry("PasteMenuItem"));
            section1.Add(new MenuItemSeparator());
            section1.Add(new MenuItemEntry("DeleteMenuItem"));
        }
        #endregion // Static ctor

        #region Fields
        /// <summary>
        /// Set on left-button down over a connector while the project is not running, and cleared
        /// on left-button up or by ResetInternal. It decides which branch the move and up handlers
        /// take.
        /// </summary>
        private bool m_connectionInProgress;
        #endregion

        #region Ctor
        public ConnectionToolActionHandler(IToolServiceProvider provider, IFrameworkVisualSelectionManager selectionManager, IUndoableActionAdder adder, IMediator mediator)
            : base(provider, selectionManager, adder, mediator)
        {
            // N/A
        }   
        #endregion // Ctor

        #region Methods

        protected override void AcquireMediatorMessageHandlerInfo(MediatorRegistrar registrar)
        {
            base.AcquireMediatorMessageHandlerInfo(registrar);

            // The handlers are bound to message name strings, which must match the names used when
            // these mouse messages are sent.
            registrar.Add<EventInfoBase>("Tool_Connection_PreviewMouseLeftButtonDown", StartConnectionOperation);
            registrar.Add<EventInfoBase>("Tool_Connection_PreviewMouseRightButtonDown", StartRightButtonConnectionOperation);
            registrar.Add<EventInfoBase>("Tool_Connection_PreviewMouseMove", ExecuteConnectionMoveOperation);
            registrar.Add<EventInfoBase>("Tool_Connection_PreviewMouseLeftButtonUp", EndConnectionOperation);
        }

        protected override void ResetInternal()
        {
            // Only the drawing flag is cleared here; the Provider's indicator and draggable
            // objects are left untouched.
            m_connectionInProgress = false;
        }

        protected virtual void StartConnectionOperation(EventInfoBase info)
        {
            // Messages that belong to another provider are ignored; each handler below starts with
            // the same check.
            if (!EventInfoRelatesToProvider(info))
                return;

            FrameworkVisualViewModel topLevelVM = GetTopLevelViewModel(info);

            if (topLevelVM is ConnectorVisualViewModel)
            {
                var connectorVM = (topLevelVM as ConnectorVisualViewModel);
                SelectionManager.SetSelection(new[] { connectorVM });

                // While the project runs, clicking a connector only selects it and no connection
                // can be drawn.
                if (!ProjectIsRunning)
                {
                    // The indicator starts at the connector's binding point. A ZOrder of
                    // int.MaxValue keeps it above every other visual.
                    Provider.ConnectionIndicator = new ConnectionIndicatorViewModel(connectorVM.ConnectionBindingPoint)
                                                       {
                                                           StartConnector = connectorVM, 
                                                           ZoomFactor = Provider.ZoomFactor, 
                                                           ZOrder=int.MaxValue,
                                                       };
                    m_connectionInProgress = true;
                }
            }
            else if (topLevelVM is ConnectionVisualViewModel)
            {
                var connectionVM = topLevelVM as ConnectionVisualViewModel;

                // The first click on a connection only selects it. A later click on the already
                // selected connection starts a segment drag, but only when it has a segment
                // orientation.
                if (connectionVM.IsSelected)
                {
                    if (connectionVM.SegmentOrientation != ConnectionLineSegmentOrientation.None)
                    {
                        Provider.DraggableConnection = new DraggableConnectionViewModel(connectionVM)
                        {
                            ZoomFactor = Provider.ZoomFactor,
                            ZOrder = int.MaxValue,
                        };
                    }
                }
                else
                {
                    SelectionManager.SetSelection(new[] { connectionVM });
                }
            }
        }

        public void StartRightButtonConnectionOperation(EventInfoBase info)
        {
            if (!EventInfoRelatesToProvider(info))
                return;

            FrameworkVisualViewModel topLevelVM = GetTopLevelViewModel(info);

            if (topLevelVM is ConnectorVisualViewModel)
            {
                var connectorVM = (topLevelVM as ConnectorVisualViewModel);

                // An already selected connector keeps the current selection, so the context menu
                // acts on everything selected and not just this item.
                if (!SelectionManagerContains(connectorVM))
                {
                    SelectionManager.SetSelection(new[] { connectorVM });
                }
            }
            else if (topLevelVM is ConnectionVisualViewModel)
            {
                var connectionVM = (topLevelVM as ConnectionVisualViewModel);

                if (!connectionVM.IsSelected)
                {
                    SelectionManager.SetSelection(new[] { connectionVM });
                }
            }

            // The menu is assigned even when the click hit neither a connector nor a connection.
            Provider.ContextMenuSource = s_contextMenuSource;
        }

        public void ExecuteConnectionMoveOperation(EventInfoBase info)
        {
            if (!EventInfoRelatesToProvider(info))
                return;

            FrameworkVisualViewModel topLevelVM = GetTopLevelViewModel(info);
            var draggableConnectionVM = Provider.DraggableConnection;
            // This is null when the pointer is not over a connector, and the cursor logic below
            // treats that as no target.
            var connectorVM = (topLevelVM as ConnectorVisualViewModel);
            var dragPoint = GetPanelPoint(info);

            // The branches are checked in priority order: drawing a connection, then dragging a
            // segment, then plain hover feedback.
            if (m_connectionInProgress)
            {
                var connectionIndicatorVM = Provider.ConnectionIndicator;
                var cursorName = GetCursorNameForDragTarget(connectionIndicatorVM.StartConnector, connectorVM, Provider.AllowNonGuaranteedTransmissionConnections);
                var isValidDragTarget = CursorNameIndicatesValidConnection(cursorName);
                connectionIndicatorVM.EndConnector = isValidDragTarget ? connectorVM : null;
                // On a valid target the indicator snaps to that connector's binding point and
                // records it as EndConnector. Otherwise it follows the raw pointer and
                // EndConnector is cleared. For example, a GreenTarget or AmberTarget cursor snaps,
                // while a RedTarget cursor leaves EndConnector null.
                connectionIndicatorVM.DragPoint = isValidDragTarget ? connectorVM.ConnectionBindingPoint : dragPoint;
                Provider.UpdateCursorName(cursorName);
            }
            else if (draggableConnectionVM != null)
            {
                // The segment moves only to grid-aligned points, so the shape stays on the grid.
                dragPoint = Provider.GetGridAlignedPoint(dragPoint.X, dragPoint.Y);
                draggableConnectionVM.MovePathSegment(dragPoint);
            }
            else if (topLevelVM is ConnectionVisualViewModel)
            {
                UpdateCursorNameForConnection(topLevelVM as ConnectionVisualViewModel, dragPoint, "Arrow");
            }
            else
            {
                // AltCross tells the user a connection can start here, which is only true over a
                // connector while the project is not running.
                var cursorName = (connectorVM != null && !ProjectIsRunning) ? "AltCross" : "Arrow";
                Provider.UpdateCursorName(cursorName);
            }
        }

        public void EndConnectionOperation(EventInfoBase info)
        {
            if (!EventInfoRelatesToProvider(info))
                return;

            var connectorVM = GetTopLevelViewModel(info) as ConnectorVisualViewModel;
            var draggableConnectionVM = Provider.DraggableConnection;

            if (m_connectionInProgress)
            {
                // EndConnector is non-null only if the last move ended over a valid target. If it
                // is null, at most one of plug and socket is found and Connect does nothing. For
                // example, when the start connector is a socket and EndConnector is null, plug
                // stays null and no link is made.
                var sourceConnectorVM = Provider.ConnectionIndicator.StartConnector;
                var targetConnectorVM = Provider.ConnectionIndicator.EndConnector;
                var sourceConnector = sourceConnectorVM == null ? null : sourceConnectorVM.Connector;
                var targetConnector = targetConnectorVM == null ? null : targetConnectorVM.Connector;
                ISocket socket;
                IPlug plug;
                GetSocketAndPlug(sourceConnector, targetConnector, out socket, out plug);
                Connect(plug, socket);
                m_connectionInProgress = false;
            }
            else if (draggableConnectionVM != null)
            {
                // The cleaned point list replaces the original connection's shape only when the
                // button is released, not on every move.
                var shapePoints = ExtractDistinctPoints(draggableConnectionVM);
                draggableConnectionVM.ConnectionVisualViewModel.ShapePoints = shapePoints;
            }

            // Reset runs after either operation, and also when neither was active.
            Reset();

            // The cursor reflects what is under the pointer after release, matching the hover rule
            // in the move handler.
            Provider.UpdateCursorName(connectorVM == null ? "Arrow" : "AltCross");
        }

        #endregion // Methods

        #region Helpers

        /// <summary>
        /// Returns a cursor name that also encodes whether the connection is valid.
        /// CursorNameIndicatesValidConnection depends on these exact strings.
        /// </summary>
        private static string GetCursorNameForDragTarget(ConnectorVisualViewModel startConnectorVM, ConnectorVisualViewModel targetVM, bool allowNonGuaranteedTransmissionConnections)
        {
            string retValue;

            // Hovering over empty space or over the start connector itself is neutral rather than
            // an error.
            if (targetVM == null || targetVM == startConnectorVM)
            {
                retValue = "AltCross";
            }
            else
            {
                var targetConnector = targetVM.Connector;
                ISocket socket;
                IPlug plug;
                GetSocketAndPlug(startConnectorVM.Connector, targetConnector, out socket, out plug);

                if (socket == null || plug == null)
                {
                    // A missing socket or plug with a real target means both ends are the same
                    // kind, for example two sockets, so No is shown. A target view model without a
                    // connector stays neutral.
                    retValue = (targetConnector == null) ? "AltCross" : "No";
                }
                else
                {
                    var canConnectResult = socket.GetCanConnectResult(plug);

                    switch (canConnectResult)
                    {
                        case CanConnectResult.GuaranteeSuccessfulTransmission:
                            retValue = "GreenTarget"; break;

                        case CanConnectResult.NoGuaranteeExistsThatTransmissionSuccessful:
                            // A connection without a transmission guarantee is shown as acceptable
                            // (Amber) only when the Provider allows such connections. Otherwise it
                            // is shown as rejected (Red).
                            retValue = allowNonGuaranteedTransmissionConnections ? "AmberTarget" : "RedTarget"; break;

                        default: // case CanConnectResult.NoCompatibilityExists
                            retValue = "RedTarget"; break;
                    }
                }
            }

            return retValue;
        }

        private static void GetSocketAndPlug(IConnector startConnector, IConnector endConnector, out ISocket socket, out IPlug plug)
        {
            // Each lookup checks the start connector first. With two sockets, socket is the start
            // connector and plug stays null.
            socket = GetConnectorOfType<ISocket>(startConnector, endConnector);
            plug = GetConnectorOfType<IPlug>(startConnector, endConnector);
        }

        private static T GetConnectorOfType<T>(IConnector connector1, IConnector connector2)
        {
            if (connector1 is T)
                return (T)connector1;
            if (connector2 is T)
                return (T)connector2;
            // For these interface types the default is null, which callers treat as not found.
            return default(T);
        }

        private static bool CursorNameIndicatesValidConnection(string cursorName)
        {
            // RedTarget, No and AltCross all count as invalid, so only these two names allow a
            // connection.
            return cursorName == "GreenTarget" || cursorName == "AmberTarget";
        }

        private void Connect(IPlug plug, ISocket socket)
        {
            // Both ends must have been found; otherwise releasing the button makes no connection.
            if (socket != null && plug != null)
            {
                Provider.MakeConnection(plug, socket);
            }
        }

        #endregion // Helpers
    }
}
