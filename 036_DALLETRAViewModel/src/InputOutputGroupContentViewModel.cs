/*
 * Builds the canvas content for an input/output feature group. Besides the base class's feature
 * visuals, it adds two inner connector visuals for the group's own input socket and output plug,
 * and puts their connections, plug and socket into the base class's collections. If a connector
 * has no saved properties, the input is placed at a fixed margin, while placing the output is
 * stored as an action that PerformPostInitialisationTasks runs once.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using DALLETRA.TransformFramework.Server;
using DALLETRA.ViewModel.Visuals;
using IConnector = DALLETRA.TransformFramework.Server.IConnector;
using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.TransformFramework.Connections;
using DALLETRA.TransformFramework.Connections.Utilities;

namespace DALLETRA.ViewModel
{

    public class InputOutputGroupContentViewModel : FeatureGroupContentViewModel
    {

        public InputOutputGroupContentViewModel(IInputOutputGroup group, IServiceContainer container, IFilterEditor filterEditor, IViewModelCache viewModelCache)
            : base(group, container, filterEditor, viewModelCache)
        { }

        /// <summary>
        /// Holds the deferred output placement. It is null when the output restored its properties,
        /// and again after the action has run.
        /// </summary>
        private Action m_positionExitPointProxyAction;

        internal IInputOutputGroup InputOutputGroup
        {
            get { return FeatureGroup as IInputOutputGroup; }
        }

        internal ISocket InputConnector
        {
            get { return InputOutputGroup.Input; }
        }

        internal IPlug OutputConnector
        {
            get { return InputOutputGroup.Output; }
        }

        protected override void AddConnectableViewModels(IFeature[] features)
        {
            base.AddConnectableViewModels(features);
            var inputConnector = CreateInputInnerConnectorVisualViewModel();
            var outputConnector = CreateOutputInnerConnectorVisualViewModel();
            double margin = 20;
            // When SetProperties returns false, the connector gets a default position and z-order
            // instead.
            bool inputConnectorSavedProperties = inputConnector.SetProperties(Resolver, InputOutputGroup);
            if (!inputConnectorSavedProperties)
            {
                inputConnector.TopLeft = new Point(margin, margin);
                inputConnector.ZOrder = GetAddedVisualZOrder(inputConnector);
            }
            if (!outputConnector.SetProperties(Resolver, InputOutputGroup))
            {
                // The lambda captures inputConnector and reads ViewportBounds, so it uses the
                // positions and bounds current when it runs rather than when it is created.
                m_positionExitPointProxyAction = () =>
                {
                    double minX = inputConnector.TopLeft.X + inputConnector.Bounds.Width + margin;
                    double minY = inputConnector.TopLeft.Y + inputConnector.Bounds.Height + margin;
                    Rect viewport = ViewportBounds;
                    // Start at the bottom right
                    double newX = viewport.Width - outputConnector.Bounds.Width - margin;
                    double newY = viewport.Height - outputConnector.Bounds.Height - margin;
                    // Example: a viewport of 800x600, an output of 100x50 and an input at (20,20)
                    // sized 100x50 give minX 140, minY 90 and the position (680,530). The output
                    // moves to (minX, minY) only when both coordinates fall below their minimum.
                    if (newX < minX && newY < minY)
                    {
                        newX = minX;
                        newY = minY;
                    }
                    outputConnector.TopLeft = new Point(newX, newY);
                    outputConnector.ZOrder = GetAddedVisualZOrder(outputConnector);
                };
            }
            VisualViewModels.Add(inputConnector);
            VisualViewModels.Add(outputConnector);
        }

        /// <summary>
        /// Overridable factory; the new visual takes the current ZoomFactor.
        /// </summary>
        protected virtual InnerEntryPointVisualViewModel CreateInputInnerConnectorVisualViewModel()
        {
            return new GroupEntryPointVisualViewModel(InputConnector, UndoableActionAdder, Mediator, BatchManager)
            {
                ZoomFactor = ZoomFactor
            };
        }

        protected virtual InnerExitPointVisualViewModel CreateOutputInnerConnectorVisualViewModel()
        {
            return new GroupExitPointVisualViewModel(OutputConnector, UndoableActionAdder, Mediator)
            {
                ZoomFactor = ZoomFactor
            };
        }

        /// <summary>
        /// Connections already in the set, by Connection's equality, are not added twice.
        /// </summary>
        protected override void AddConnections(HashSet<Connection> hs, IFeature[] features)
        {
            base.AddConnections(hs, features);
            foreach (var connection in ((IConnector)InputConnector).GetConnections())
                hs.Add(connection);
            foreach (var connection in ((IConnector)OutputConnector).GetConnections())
                hs.Add(connection);
        }

        protected override void PerformPostInitialisationTasks()
        {
            // Clearing the field makes the placement run at most once, and it runs before the base
            // tasks.
            if (m_positionExitPointProxyAction != null)
            {
                m_positionExitPointProxyAction();
                m_positionExitPointProxyAction = null;
            }
            base.PerformPostInitialisationTasks();
        }

        protected override void GetAllPlugs(List<IPlug> list)
        {
            // The group's output plug goes after the base plugs; GetAllSockets appends the input
            // socket the same way.
            base.GetAllPlugs(list);
            list.Add(OutputConnector);
        }

        protected override void GetAllSockets(List<ISocket> list)
        {
            base.GetAllSockets(list);
            list.Add(InputConnector);
        }
    }

}
