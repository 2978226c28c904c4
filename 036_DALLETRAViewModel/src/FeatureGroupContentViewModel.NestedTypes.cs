/*
 * Private helper types for the feature group workspace viewmodel. A keyed event subscriber moves
 * configurable-group API events onto the UI thread and sends the changing and changed cases to the
 * host's handlers. A connection struct pairs a connection with two binding points and makes a
 * shape's points relative to their top-left corner. A result struct carries a resolved connection,
 * its visual viewmodel and a workspace flag.
 */
using Cinch;
using DALLETRA.Events;
using DALLETRA.Extensions;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.OrthogonalRouter;
using DALLETRA.Resources;
using DALLETRA.TransformFramework;
using DALLETRA.TransformFramework.Connections;
using DALLETRA.TransformFramework.Connections.Utilities;
using DALLETRA.TransformFramework.Server;
using DALLETRA.ViewModel;
using DALLETRA.ViewModel.Reference;
using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.ViewModel.ToolHandlers;
using DALLETRA.ViewModel.Visuals;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace DALLETRA.ViewModel
{   
    public partial class FeatureGroupContentViewModel :
        WorkspaceViewModelBase,
        IWeakEventListener,
        IZoomable,
        IToolServiceProvider,
        IScrollViewer,
        IConnectorConnectionService,
        IFeatureService,
        ILimitableService,
        IInterruptibleService,
        IVisualOrderService,
        IPrintable,
        IAutoLayout,
        IItemSelector
    {
        private class ConfigurableGroupEventSubscriber :
            IKeyedEventSubscriber<ConfigurableGroupEvent>
        {
            private readonly FeatureGroupContentViewModel m_host;

            /// <summary>
            /// Initializes a new instance of the ConfigurableGroupEventSubscriber.
            /// </summary>
            /// <param name="host">The visual viewmodel that is subscribing to the events.</param>
            public ConfigurableGroupEventSubscriber(FeatureGroupContentViewModel host)
            {
                m_host = host;
            }

            /// <summary>
            /// Defines the sequence of events upon a change to the configurable API of a feature
            /// in this visual viewmodel's feature basket.
            /// </summary>
            /// <param name="sender">The event publisher.</param>
            /// <param name="args">The event details.</param>
            public void OnEvent(object sender, KeyedEventArgs<ConfigurableGroupEvent> args)
            {
                // Deal with the changes.
                // Ensure that actions are performed on the UI thread.
                m_host.Synchronise(() =>
                {
                    // The whole switch runs inside Synchronise, so the host's handlers run on the
                    // UI thread. Each case casts InnerEventArgs with as to the type its handler
                    // takes, and any other key is ignored.
                    switch (args.Key)
                    {
                        case ConfigurableGroupEvent.ApiChanging:
                            m_host.PerformInwardFacingApiChanging(args.InnerEventArgs as ApiChangingEventArgs);
                            break;
                        case ConfigurableGroupEvent.ApiChanged:
                            m_host.PerformInwardFacingApiChange(args.InnerEventArgs as ApiChangedEventArgs);
                            break;
                        default:
                            break;
                    }
                });
            }
        }

        private struct ConnectionInfo
        {
            /// <summary>
            /// Chaining to this() zero-initialises the struct, which C# requires before
            /// auto-property setters can run in a struct constructor. TopLeft and
            /// RelativeShapePoints keep their defaults, a zero point and a null array, until
            /// SetAbsoluteShapePoints is called.
            /// </summary>
            public ConnectionInfo(DALLETRA.TransformFramework.Connections.Connection connection, Point bindingPoint1, Point bindingPoint2)
                : this()
            {
                Connection = connection;
                BindingPoint1 = bindingPoint1;
                BindingPoint2 = bindingPoint2;
            }

            public DALLETRA.TransformFramework.Connections.Connection Connection { get; set; }
            
            public Point BindingPoint1 { get; set; }
            public Point BindingPoint2 { get; set; }

            /// <summary>
            /// Order matters: computing TopLeft shifts the passed array in place, and that same
            /// array, not a copy, is then stored, so the caller's points change as well.
            /// </summary>
            public void SetAbsoluteShapePoints(Point[] shapePoints)
            {                
                TopLeft = GetTopLeftAndShift(shapePoints);
                RelativeShapePoints = shapePoints;
            }            

            /// <summary>
            /// Finds the minimum X and Y over all points, subtracts them from every point and
            /// returns them. For (5,7) and (10,3) it returns (5,3) and leaves (0,4) and (5,0). An
            /// empty array makes Min throw.
            /// </summary>
            private static Point GetTopLeftAndShift(Point[] points)
            {
                double minX = points.Min(p => p.X);
                double minY = points.Min(p => p.Y);
                for (int i = 0; i < points.Length; i++)
                {
                    // Indexing the array changes the stored Point itself; calling Offset on a
                    // copy, such as a foreach variable, would leave the array unchanged.
                    points[i].Offset(-minX, -minY);
                }
                return new Point(minX, minY);
            }

            /// <summary>
            /// Adding this point to any relative shape point gives that point's original
            /// coordinates.
            /// </summary>
            public Point TopLeft { get; private set; }
            public Point[] RelativeShapePoints { get; private set; }            
        }

        #region Reference Management

        /// <summary>
        /// Holds its values in plain fields; the default value has a null Connection and ViewModel,
        /// and WorkspaceResolved set to false.
        /// </summary>
        private struct ConnectionResolverResult
        {
            public Connection Connection;
            public ConnectionVisualViewModel ViewModel;

            public bool WorkspaceResolved;
        }

        #endregion
    }
}
