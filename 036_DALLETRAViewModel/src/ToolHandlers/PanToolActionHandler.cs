/*
 * Scrolls a view by dragging with the left mouse button. Mediator messages for button down, move
 * and up go to StartPanning, MoveOrPan and StopPanning. Each of these ignores events that don't
 * relate to this handler's provider. Button down records the pointer position and sets the panning
 * flag. Each move shifts the scroll viewer's offsets by the distance moved since the previous
 * event, then stores the new position. Button up calls the base Reset, and ResetInternal clears
 * the flag.
 */
namespace DALLETRA.ViewModel.ToolHandlers
{
    using DALLETRA.Common;
    using DALLETRA.MvvmCore;
    using DALLETRA.ViewModel.Reference;
    using DALLETRA.ViewModel.Services.Contracts;
    using DALLETRA.ViewModel.Visuals;
    using System.Windows;

    internal class PanToolActionHandler : ToolActionHandler
    {
        private bool m_isPanning;
        private Point m_lastPanPosition;

        public PanToolActionHandler(IToolServiceProvider provider, IFrameworkVisualSelectionManager selectionManager, IUndoableActionAdder adder, IScrollViewer scrollViewer, DALLETRA.MvvmCore.Contracts.IMediator mediator)
            : base(provider, selectionManager, adder, mediator)
        {
            ArgumentValidator.CheckForNullReference(scrollViewer, "scrollViewer");
            ScrollViewer = scrollViewer;
        }

        protected override void AcquireMediatorMessageHandlerInfo(MediatorRegistrar registrar)
        {
            base.AcquireMediatorMessageHandlerInfo(registrar);
            registrar.Add<EventInfoBase>("Tool_Pan_PreviewMouseLeftButtonDown", StartPanning);
            registrar.Add<EventInfoBase>("Tool_Pan_PreviewMouseMove", MoveOrPan);
            registrar.Add<EventInfoBase>("Tool_Pan_PreviewMouseLeftButtonUp", StopPanning);
        }

        public IScrollViewer ScrollViewer { get; private set; }

        #region Cleanup actions

        protected override void ResetInternal()
        {
            // With the flag cleared, later move messages do nothing until the next button down.
            m_isPanning = false;
        }

        #endregion

        #region Mouse left-button down, move and up handlers

        protected virtual void StartPanning(EventInfoBase info)
        {
            if (!EventInfoRelatesToProvider(info))
            {
                return;
            }

            var mouseEventInfo = info as MouseEventInfo;
            // The pointer position at press time is the origin for the first move delta.
            m_lastPanPosition = mouseEventInfo.Position;
            m_isPanning = true;
            Provider.UpdateCursorName("ClenchedHand");
        }

        protected virtual void MoveOrPan(EventInfoBase info)
        {
            // Moves without a prior button down on this provider are ignored, so hovering never
            // scrolls.
            if (!EventInfoRelatesToProvider(info) || !m_isPanning)
            {
                return;
            }

            var mouseEventInfo = info as MouseEventInfo;
            // Offsets move opposite to the pointer. For example, dragging from X=100 to X=80 adds
            // 20 to HorizontalOffset, so the content follows the hand.
            ScrollViewer.HorizontalOffset += m_lastPanPosition.X - mouseEventInfo.Position.X;
            ScrollViewer.VerticalOffset += m_lastPanPosition.Y - mouseEventInfo.Position.Y;
            // Storing the new position makes each move apply only the delta since the previous
            // event, not the total since the press.
            m_lastPanPosition = mouseEventInfo.Position;
            Provider.UpdateCursorName("ClenchedHand");
        }

        protected virtual void StopPanning(EventInfoBase info)
        {
            if (EventInfoRelatesToProvider(info))
            {
                Reset();
            }
        }

        #endregion
    }
}
