/*
 * Handles dragging and dropping onto the feature-group canvas, and the creation, selection and
 * rerouting work that follows a drop or a move. Drag-over only sets the allowed effect, and drop
 * then tries four handlers in a fixed order. Dropped feature templates become features and dropped
 * connector templates become inward-facing connectors, each added inside an undoable transaction
 * and a batch. Dropped filters are cloned onto a limitable feature through a generic method picked
 * at runtime. Overlay visuals, features and connections all live in the shared VisualViewModels
 * collection, which the lookup and selection helpers search by type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Cinch;
using DALLETRA.Filters;
using DALLETRA.Filters.Extensions;
using DALLETRA.ResourceProvision;
using DALLETRA.Resources;
using DALLETRA.Serialization;
using DALLETRA.TransformFramework;
using DALLETRA.TransformFramework.Features.Utilities;
using DALLETRA.TransformFramework.Server;
using DALLETRA.ViewModel.Extensions;
using DALLETRA.ViewModel.Reference;
using DALLETRA.ViewModel.Services;
using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.ViewModel.ToolHandlers;
using DALLETRA.ViewModel.UndoableActions;
using DALLETRA.ViewModel.Visuals;
using DALLETRA.MvvmCore.Contracts;

using DataObjectExtensions = DALLETRA.ViewModel.Extensions.DataObjectExtensions;
using System.ComponentModel;
using DALLETRA.Extensions;
using System.Reflection;

namespace DALLETRA.ViewModel
{
    public partial class FeatureGroupContentViewModel : WorkspaceViewModelBase, IWeakEventListener, IZoomable, IToolServiceProvider, IScrollViewer, INotifyPropertyChanged, IConnectorConnectionService, IConnectorService, IConnectionService, IFeatureService, ILimitableService, IInterruptibleService, IVisualOrderService, IPrintable, IAutoLayout, IItemSelector
    {
        #region Calculated Properties ################################################################

        /// <summary>
        /// Adds the viewport offset to the scroll-viewer point and then divides by the zoom, so the
        /// offset is in the same scaled space as the point. Example: point (100,50), viewport
        /// left/top (200,100), zoom 2 gives ((100+200)/2, (50+100)/2) = (150,75).
        /// </summary>
        public Point GetPanelPoint(Point scrollViewerPoint)
        {
            double zoomFactor = ZoomFactor;
            double x = (scrollViewerPoint.X + ViewportBounds.Left) / zoomFactor;
            double y = (scrollViewerPoint.Y + ViewportBounds.Top) / zoomFactor;
            return new Point(x, y);
        }

        /// <summary>
        /// Multiplies location and size by the zoom but does not subtract the viewport offset, so
        /// it is not the exact inverse of GetPanelPoint. Example: rect (10,20,30,40) at zoom 1.5
        /// becomes (15,30,45,60).
        /// </summary>
        public Rect GetScrollViewerRect(Rect r)
        {
            // WPF throws if any property of Rect.Empty is modified, so the empty rect is returned
            // as it is before any scaling.
            if (r == Rect.Empty)
                return r;
            double zoomFactor = ZoomFactor;
            r.Location = new Point(r.Location.X * zoomFactor, r.Location.Y * zoomFactor);
            r.Width *= zoomFactor;
            r.Height *= zoomFactor;
            return r;
        }

        /// <summary>
        /// Each overlay property treats VisualViewModels as the store for one instance of its type:
        /// the getter returns the first instance of that type or null, and the setter replaces it.
        /// </summary>
        public SelectionRectangleViewModel SelectionRectangle
        {
            get { return GetVisualViewModelOfType<SelectionRectangleViewModel>(); }
            set { SetVisualViewModelOfType<SelectionRectangleViewModel>(value); }
        }

        public SelectionDragOutlineViewModel SelectionDragOutline
        {
            get { return GetVisualViewModelOfType<SelectionDragOutlineViewModel>(); }
            set { SetVisualViewModelOfType<SelectionDragOutlineViewModel>(value); }
        }

        public ConnectionIndicatorViewModel ConnectionIndicator
        {
            get { return GetVisualViewModelOfType<ConnectionIndicatorViewModel>(); }
            set { SetVisualViewModelOfType<ConnectionIndicatorViewModel>(value); }
        }

        public DraggableConnectionViewModel DraggableConnection
        {
            get { return GetVisualViewModelOfType<DraggableConnectionViewModel>(); }
            set { SetVisualViewModelOfType<DraggableConnectionViewModel>(value); }
        }

        public bool LeftMouseButtonIsDown { get; set; }
        public Point LastMouseLeftButtonDownPanelPoint { get; private set; }
        public FrameworkVisualViewModel TopmostClickPointViewModel { get; set; }

        public bool AllowNonGuaranteedTransmissionConnections { get; set; }

        #endregion ##################################################################################


        #region Cursor #################################################################################

        public void UpdateCursorName(string name = null) 
        { 
            // With no active tool the cursor name is null whatever is passed in. Otherwise the
            // given name wins, and the tool's default is used when the name is null.
            CursorName = ActiveTool != null ? name ?? ActiveTool.DefaultCursorName : (string)null; 
        }

        #endregion ### Cursor ###########################################################################


        #region Selecting ###############################################################################

        public FrameworkVisualViewModel[] GetViewModels(Rect area)
        {
            // Runs the hit-test command with the area and reads ViewModelsInSelectionRectangle
            // straight after, so the result is whatever that command has stored by the time
            // Execute returns.
            GetSelectionRectangleHitTestResultCommand.Execute(area);
            return ViewModelsInSelectionRectangle;
        }

        public bool PointIsWithinViewport(Point scrollViewerPoint)
        {
            // Only the upper bounds are compared, and a point exactly on the width or height
            // counts as inside.
            return scrollViewerPoint.X <= ViewportBounds.Width && scrollViewerPoint.Y <= ViewportBounds.Height;
        }

        #endregion ### Selecting ########################################################################


        #region EventToCommands ####################################################################

        #region DragOverCommand ####################################################################

        public ICommand DragOverCommand { get; private set; }

        /// <summary>
        /// Sets the drag effect from what is being dragged. A running project rejects everything.
        /// Feature templates are always moved. Connector templates need a configurable group that
        /// allows configuring. Filters and filter nodes are copied only onto a feature whose
        /// limitable data type matches. Rejected cases also mark the event handled.
        /// </summary>
        private void DragOverCommandExecuted(EventToCommandArgs args)
        {
            var dragEventArgs = args.EventArgs as DragEventArgs;

            if (ProjectIsRunning)
            {
                dragEventArgs.Effects = DragDropEffects.None;
                dragEventArgs.Handled = true;
                return;
            }

            // The feature-template branch leaves Handled unset, unlike the rejecting branches.
            if (dragEventArgs.Data.GetDataPresent(typeof(FeatureTemplateViewModel)))
            {
                dragEventArgs.Effects = DragDropEffects.Move;
                return;
            }
            else if (dragEventArgs.Data.GetDataPresent(typeof(ConnectorTemplateViewModel)))
            {
                var featureGroup = ConfigurableFeatureGroup;
                // A null group and a group that cannot be configured are rejected in the same way.
                if (featureGroup == null || !featureGroup.CanConfigure)
                {
                    dragEventArgs.Effects = DragDropEffects.None;
                    dragEventArgs.Handled = true;
                    return;
                }
                dragEventArgs.Effects = DragDropEffects.Move;
                return;
            }
            else if (DataObjectExtensions.GetData(dragEventArgs.Data, out CompositeFilterViewModel cfvm))
            {
                // The item under the drag position is used; anything that is not a feature visual
                // becomes null, and CanDrop then refuses it.
                var fvvm = GetTopLevelViewModel(dragEventArgs) as FeatureVisualViewModel;
                dragEventArgs.Effects = CanDrop(cfvm, fvvm) ? DragDropEffects.Copy : DragDropEffects.None;
                return;
            }
            else if (DataObjectExtensions.GetData(dragEventArgs.Data, out FilterNodeViewModelWrapper fnvmw))
            {
                var fvvm = GetTopLevelViewModel(dragEventArgs) as FeatureVisualViewModel;
                dragEventArgs.Effects = CanDrop(fnvmw, fvvm) ? DragDropEffects.Copy : DragDropEffects.None;
                return;
            }

            dragEventArgs.Effects = DragDropEffects.None;
            dragEventArgs.Handled = true;
        }

        /// <summary>
        /// Both types must resolve to the same data type. Example: a filter over type X dropped on
        /// a feature limitable over X gives true; over Y it gives false; a filter type that is not
        /// a filter gives false.
        /// </summary>
        private bool CanDrop(CompositeFilterViewModel cfvm, FeatureVisualViewModel fvvm)
        {
            if (fvvm == null)
                return false;

            if (cfvm.Filter.GetType().IsFilter(out Type filterDataType) == false)
                return false;

            // Casting to object makes GetType report the feature's runtime type for the limitable
            // check.
            return ((object)fvvm.Feature).GetType().IsLimitable(out Type limitableDataType) && limitableDataType == filterDataType;
        }

        /// <summary>
        /// The node's type must derive from FilterNodeViewModel&lt;T&gt; with exactly one generic
        /// argument equal to the feature's limitable data type. A non-limitable feature is rejected
        /// before the node is inspected.
        /// </summary>
        private bool CanDrop(FilterNodeViewModelWrapper fnvmw, FeatureVisualViewModel fvvm)
        {
            if (fvvm == null)
                return false;

            if (((object)fvvm.Feature).GetType().IsLimitable(out Type limitableDataType) == false)
                return false;

            Type[] types = fnvmw.FilterNode.GetType().GetBaseGenericArguments(typeof(FilterNodeViewModel<>));
            return types.Length == 1 && types[0] == limitableDataType;
        }

        #endregion ### DragOverCommand ####################################################################


        #region DropCommand ####################################################################

        public ICommand DropCommand { get; private set; }

        /// <summary>
        /// Tries the handlers in order (feature template, connector template, composite filter,
        /// filter node), and the first effect other than None wins. So data carrying a feature
        /// template is never treated as a filter. The workspace is activated only when something
        /// was dropped.
        /// </summary>
        private void DropCommandExecuted(EventToCommandArgs args)
        {
            var dragEventArgs = args.EventArgs as DragEventArgs;

            DragDropEffects dragDropEffects = ProcessDropDataAsFeatureTemplateViewModel(args.Sender, dragEventArgs);

            if (dragDropEffects == DragDropEffects.None)
                dragDropEffects = ProcessDropDataAsConnectorTemplateViewModel(args.Sender, dragEventArgs);

            if (dragDropEffects == DragDropEffects.None)
                dragDropEffects = ProcessDropDataAsCompositeFilterViewModel(dragEventArgs.Data);

            if (dragDropEffects == DragDropEffects.None)
                dragDropEffects = ProcessDropDataAsFilterNodeViewModel(dragEventArgs.Data);

            dragEventArgs.Effects = dragDropEffects;
            if (dragDropEffects != DragDropEffects.None)
                IsActive = true;
        }

        /// <summary>
        /// The drop position is stored before creation starts, so it is recorded before any feature
        /// exists. Returning None lets the next handler try the data.
        /// </summary>
        private DragDropEffects ProcessDropDataAsFeatureTemplateViewModel(object sender, DragEventArgs args)
        {
            if (args.Data.GetData(out FeatureTemplateViewModel viewModel))
            {
                var inputElement = sender as IInputElement;
                StoreLastMouseUpPosition(args.GetPosition(inputElement));
                CreateAndAddFeature(viewModel.Type);
                return DragDropEffects.Move;
            }
            return DragDropEffects.None;
        }

        /// <summary>
        /// Same pattern as the feature-template handler, but the drop creates an inward-facing
        /// connector from the template.
        /// </summary>
        private DragDropEffects ProcessDropDataAsConnectorTemplateViewModel(object sender, DragEventArgs args)
        {
            if (args.Data.GetData(out ConnectorTemplateViewModel viewModel))
            {
                var inputElement = sender as IInputElement;
                StoreLastMouseUpPosition(args.GetPosition(inputElement));
                CreateAndAddInwardFacingConnector(viewModel);
                return DragDropEffects.Move;
            }
            return DragDropEffects.None;
        }

        /// <summary>
        /// Uses the TopLevelViewModel property rather than hit-testing the drag arguments. The
        /// feature must again be limitable, because its data type picks the generic SetFilter call.
        /// </summary>
        private DragDropEffects ProcessDropDataAsCompositeFilterViewModel(IDataObject d)
        {
            if (d.GetData(out CompositeFilterViewModel cfvm))
            {
                var fvvm = TopLevelViewModel as FeatureVisualViewModel;
                if (fvvm == null)
                    return DragDropEffects.None;

                if (((object)fvvm.Feature).GetType().IsLimitable(out Type limitableDataType) == false)
                    return DragDropEffects.None;

                InvokeSetFilterMethod(fvvm.Feature, cfvm.Filter, limitableDataType);
                return DragDropEffects.Copy;
            }
            return DragDropEffects.None;
        }

        /// <summary>
        /// Filter nodes carry their filter in a property named Filter. It is read by reflection
        /// because the node's generic type is only known at runtime.
        /// </summary>
        private DragDropEffects ProcessDropDataAsFilterNodeViewModel(IDataObject d)
        {
            if (d.GetData(out FilterNodeViewModelWrapper fnvmw))
            {
                var fvvm = TopLevelViewModel as FeatureVisualViewModel;
                if (fvvm == null)
                    return DragDropEffects.None;

                if (((object)fvvm.Feature).GetType().IsLimitable(out Type limitableDataType) == false)
                    return DragDropEffects.None;

                object filterNode = fnvmw.FilterNode;
                object filter = filterNode.GetType().GetProperty("Filter").GetValue(filterNode, null);
                InvokeSetFilterMethod(fvvm.Feature, filter, limitableDataType);
                return DragDropEffects.Copy;
            }
            return DragDropEffects.None;
        }

        /// <summary>
        /// The data type is known only at runtime, so s_setFilterMethod is closed over it and
        /// invoked on this instance with the limitable and the filter. Example: a data type X calls
        /// the X-typed method. Exceptions thrown inside arrive wrapped in
        /// TargetInvocationException.
        /// </summary>
        private void InvokeSetFilterMethod(object limitable, object filter, Type dataType)
        {
            MethodInfo method = s_setFilterMethod.MakeGenericMethod(dataType);
            method.Invoke(this, new[] { limitable, filter });
        }

        /// <summary>
        /// Clones the filter by serialization under the application name, with a message callback
        /// for a failed clone. A null clone leaves the feature unchanged.
        /// </summary>
        private void SetFilter<T>(ILimitable<T> limitable, IFilter<T> filter)
        {
            string clientName = TextResources.UIApplicationName;
            var clone = SerializationUtil.Clone(filter, clientName, MessageBoxHelper.ShowFailedFilterCloneMessage);
            if (clone != null)
            {
                // The undo action is recorded with the current filter before the assignment, so it
                // holds the previous value, and the feature gets the clone rather than the dropped
                // instance.
                UndoableActionAdder.TryAddUndoableAction<UpdateLimitableFilterUndoableAction<T>>(limitable, limitable.Filter, clone);
                limitable.Filter = clone;

                MessageBoxHelper.ShowClientFilterUpdatedMessage(clientName);
            }
        }

        #endregion ### DropCommand ####################################################################

        #endregion ### EventToCommands ###############################################################


        #region CreateAndAddInwardFacingConnector ###################################################

        /// <summary>
        /// Builds a callback and hands it, together with ConfigurableFeatureGroup, to the
        /// template's Create. When the template calls it with a function that adds the connector,
        /// that function runs inside one undoable transaction and one batch, and its bool result is
        /// returned to the transaction.
        /// </summary>
        private void CreateAndAddInwardFacingConnector(ConnectorTemplateViewModel viewModel)
        {
            Action<Func<bool>> createInstance = (addInnerConnectorToFGV) =>
            {
                string undoText = string.Format(TextResources.UndoableAction_AddInwardFacingConnector, viewModel.Name, FeatureGroup.Name);
                UndoableActionAdder.PerformOperationWithinUndoableTransaction(undoText, true, () =>
                {
                    bool result = false;
                    // The flag is true only while the add function runs. The finally block clears
                    // it even if the add throws.
                    m_addingInwardFacingConnector = true;
                    try
                    {
                        BatchManager.Execute(() => result = addInnerConnectorToFGV());
                    }
                    finally
                    {
                        m_addingInwardFacingConnector = false;
                    }
                    return result;
                });
            };

            viewModel.Create(ConfigurableFeatureGroup, createInstance);
        }

        #endregion ##################################################################################


        #region CreateAndAddFeature #################################################################

        /// <summary>
        /// Prepares the work to do once a feature instance exists: give it a unique name, add it to
        /// the group undoably inside a batch, select its visual and tell colleagues that the
        /// template was used. It then starts creation, which may finish later if a concrete type
        /// must be chosen first.
        /// </summary>
        public void CreateAndAddFeature(Type featureType)
        {
            Action<IFeature> callback = (feature) =>
            {
                // Runs before the undo text is built, so the text shows the final, de-duplicated
                // name.
                EnsureUniqueFeatureName(FeatureGroupExtensions.FeatureAction.Added, feature);

                string undoText = string.Format(TextResources.UndoableAction_AddFeature, feature.Name, FeatureGroup.Name);
                UndoableActionAdder.PerformOperationWithinUndoableTransaction(undoText, true, () =>
                {
                    var fg = FeatureGroup;
                    bool result = false;
                    // The group is captured in a local first, and the add runs inside the batch.
                    BatchManager.Execute(() => result = fg.Add(feature));
                    return result;
                });

                // Selects the visual whose model is the new feature. If no such visual is found,
                // the selection is left as it was.
                SelectViewModel<FeatureVisualViewModel>(feature);

                Mediator.NotifyColleagues<object>("SelectedFeatureTemplateUsed", null);
            };

            CreateFeature(featureType, callback);
        }

        #endregion ### CreateAndAddFeature #################################################################


        #region CreateFeature ############################################################################

        /// <summary>
        /// An open generic type cannot be instantiated, so the type selector is asked for a
        /// concrete type. It then calls CreateFeatureFromConcreteType with that type and the same
        /// callback, possibly later because it runs asynchronously.
        /// </summary>
        private void CreateFeature(Type featureType, Action<IFeature> callback)
        {
            // When creating a feature for a generic featuretype definition, then ask to select a desired concrete type
            if (featureType.IsGenericTypeDefinition)
            {
                TypeSelector.SelectTypeAsync(featureType, CreateFeatureFromConcreteType, callback);
            }
            // Otherwise, just proceed
            else
            {
                CreateFeatureFromConcreteType(featureType, callback);
            }
        }

        /// <param name="featureType">Should not be null and should also not be an open type definition</param>
        private void CreateFeatureFromConcreteType(Type featureType, Action<IFeature> callback)
        {
            // A null type does nothing and shows no message.
            if (featureType != null)
            {
                try
                {
                    // Needs a public parameterless constructor. The catch also covers exceptions
                    // thrown by the callback, so a failed add is reported as a failed creation
                    // warning.
                    IFeature feature = (IFeature)Activator.CreateInstance(featureType);
                    callback(feature);
                }
                catch
                {
                    var message = new MessageBoxMediatorMessage(
                        Resources.TextResources.MessageBox_Caption_CreateFeature,
                        string.Format(Resources.TextResources.MessageBox_Text_FailedToCreateInstanceFromType, featureType.GetUserFriendlyName(true, true)));

                    Mediator.NotifyColleagues<IMessageBoxMediatorMessage>("MessageBox_Warning_Ok", message);
                }
            }
        }

        #endregion ### CreateFeature ############################################################################


        #region EnsureUniqueFeatureName ############################################################################

        private void EnsureUniqueFeatureName(FeatureGroupExtensions.FeatureAction action, IFeature feature)
        {
            // SetUniqueFeatureNames works on an array in place, so the single name is wrapped in
            // an array and element 0 is read back as the possibly changed name.
            string[] featureNames = new[] { feature.Name };

            FeatureGroup.SetUniqueFeatureNames(action, featureNames);
            feature.Name = featureNames[0];
        }

        #endregion ### EnsureUniqueFeatureName ############################################################################


        #region MakeConnection #######################################################################

        /// <summary>
        /// Connects the socket to the plug inside an undoable transaction, then selects the first
        /// connection visual whose plug and socket are exactly this pair.
        /// </summary>
        public void MakeConnection(IPlug plug, ISocket socket)
        {
            string undoText = string.Format(TextResources.UndoableAction_CreateConnection, plug.UserName, socket.UserName);
            UndoableActionAdder.PerformOperationWithinUndoableTransaction(undoText, true, () => socket.Connect(plug));
            SelectViewModel<ConnectionVisualViewModel>(vm => vm.Connection.Plug == plug && vm.Connection.Socket == socket);
        }

        #endregion ### MakeConnection #######################################################################


        #region View Model Selection ####################################################################

        private void SelectViewModel<T>(object model) where T : FrameworkVisualViewModel
        {
            // The model is compared by reference, because the static type is object.
            SelectViewModel<T>(vm => vm.Model == model);
        }
        /// <summary>
        /// Selects only the first match and replaces the whole selection with it. No match leaves
        /// the selection unchanged.
        /// </summary>
        private void SelectViewModel<T>(Func<T, bool> predicate) where T : FrameworkVisualViewModel
        {
            var viewModel = Find<T>(predicate);
            if (viewModel != null)
                m_selectionManager.SetSelection(new FrameworkVisualViewModel[] { viewModel });
        }
        /// <summary>
        /// Replaces the selection with all matches. An empty result leaves it unchanged.
        /// </summary>
        private void SelectViewModels<T>(Func<T, bool> predicate) where T : FrameworkVisualViewModel
        {
            var viewModels = FindMany<T>(predicate);
            if (viewModels.Length > 0)
                m_selectionManager.SetSelection(viewModels);
        }
        private T Find<T>(Func<T, bool> predicate) where T : FrameworkVisualViewModel
        {
            // When several visuals match, their order in VisualViewModels decides which one is
            // returned.
            return VisualViewModels.OfType<T>().FirstOrDefault(vm => predicate(vm));
        }

        private T[] FindMany<T>(Func<T, bool> predicate) where T : FrameworkVisualViewModel
        {
            return VisualViewModels.OfType<T>().Where(vm => predicate(vm)).ToArray();
        }

        /// <summary>
        /// Finds the visual of the feature hosting the connector, then looks among its plug visuals
        /// and then its socket visuals. Returns null when the host has no visual or neither list
        /// holds the connector.
        /// </summary>
        private HostedConnectorVisualViewModel FindHostedConnectorViewModel(IConnector connector)
        {
            var featureVM = Find<FeatureVisualViewModel>(vm => vm.Feature == connector.Host);
            if (featureVM == null)
                return null;

            return featureVM.PlugVisualViewModels.FirstOrDefault(vm => vm.Plug == connector) ?? (HostedConnectorVisualViewModel)
                   featureVM.SocketVisualViewModels.FirstOrDefault(vm => vm.Socket == connector);
        }

        #endregion ### View Model Selection ####################################################################


        /// <summary>
        /// Gathers the connections whose ends moved along with their features or inner connectors.
        /// When the setting is on, it adds connections the moved items now cross. It then reroutes
        /// them all around freshly computed obstacles.
        /// </summary>
        public void PerformPostMoveActions(FrameworkVisualViewModel[] movedItems)
        {
            //Get the connections that are displaced by moving the features.
            IEnumerable<ConnectionVisualViewModel> connectionsToBeUpdated = GetDisplacedConnections(movedItems);

            //Get the connections that intersect.
            if (SettingsStore.GetValue<bool>("AutomaticallyRerouteOccludedConnections"))
            {
                ConnectionVisualViewModel[] intersectingConnectionVMs = m_intersectIdentifier.GetIntersectingConnections(movedItems, VisualViewModels.OfType<FrameworkVisualViewModel>().ToArray());
                // Union already drops duplicates, and ToArray materializes the set once before
                // rerouting.
                connectionsToBeUpdated = connectionsToBeUpdated.Union(intersectingConnectionVMs).Distinct().ToArray();
            }

            //Get the obstacles and update.
            GetObstaclesAndRerouteConnections(connectionsToBeUpdated);
        }


        #region Selection ################################################################################


        #region GetVisualViewModelOfType, SetVisualViewModelOfType #######################################

        /// <summary>
        /// Returns null when no visual of that type exists.
        /// </summary>
        protected T GetVisualViewModelOfType<T>() where T : VisualViewModel
        {
            return VisualViewModels.OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// Setting the same instance again changes nothing. A different value removes the old one,
        /// and a null value just clears it.
        /// </summary>
        private void SetVisualViewModelOfType<T>(T viewModel) where T : VisualViewModel
        {
            T oldValue = GetVisualViewModelOfType<T>();
            // Setting the same instance again leaves it in place.
            if (oldValue == viewModel)
                return;

            VisualViewModels.Remove(oldValue);

            if (viewModel != null)
                VisualViewModels.Add(viewModel);
        }


        #endregion ### GetVisualViewModelOfType, SetVisualViewModelOfType #############################################################################


        /// <summary>
        /// Returns connections touching a moved feature or a moved inner connector, minus
        /// connections that were moved themselves. Those moved with the selection and need no
        /// rerouting.
        /// </summary>
        protected virtual IEnumerable<ConnectionVisualViewModel> GetDisplacedConnections(FrameworkVisualViewModel[] movedItems)
        {
            var movedConnections = movedItems.OfType<ConnectionVisualViewModel>();
            var movedFeatures = movedItems.OfType<FeatureVisualViewModel>();
            var movedInnerConnectorVMs = movedItems.OfType<InnerConnectorVisualViewModel>();

            IEnumerable<ConnectionVisualViewModel> movedFeaturesConnections = GetAssociatedConnections(movedFeatures, movedInnerConnectorVMs);
            return movedFeaturesConnections.Except(movedConnections);
        }


        #region GetConnectionVisualViewModels ######################################################################

        /// <summary>
        /// Collects every connection whose plug or socket belongs to one of the features or inner
        /// connectors. A connection between two moved features is found twice and kept once by
        /// Distinct.
        /// </summary>
        protected IEnumerable<ConnectionVisualViewModel> GetAssociatedConnections(IEnumerable<FeatureVisualViewModel> viewModels, IEnumerable<InnerConnectorVisualViewModel> icvVMs)
        {
            var cvvms = new List<ConnectionVisualViewModel>();

            // Get connections originating from or arriving at one of the features
            foreach (var fvvm in viewModels)
            {
                var connectors = fvvm.Feature.GetConnectors();
                cvvms.AddRange((from cvvm in VisualViewModels.OfType<ConnectionVisualViewModel>()
                                where connectors.Contains(cvvm.Connection.Plug) || connectors.Contains(cvvm.Connection.Socket)
                                select cvvm));
            }

            // Get connections originating from or arriving at one of the inner connectors
            var connectors2 = icvVMs.Select(vm => vm.Connector);
            cvvms.AddRange((from cvvm in VisualViewModels.OfType<ConnectionVisualViewModel>()
                            where connectors2.Contains(cvvm.Connection.Plug) || connectors2.Contains(cvvm.Connection.Socket)
                            select cvvm));

            // Return all connection viewmodels directly associated with movedFeaturesViewModels
            return cvvms.Distinct();
        }

        /// <summary>
        /// Returns the connections whose plug or socket is exactly this connector.
        /// </summary>
        private ConnectionVisualViewModel[] GetAssociatedConnections(ConnectorVisualViewModel viewModel)
        {
            var connectionVMs = new List<ConnectionVisualViewModel>();
            connectionVMs.AddRange((from cvvm in VisualViewModels.OfType<ConnectionVisualViewModel>()
                                    where cvvm.Connection.Plug == viewModel.Connector || cvvm.Connection.Socket == viewModel.Connector
                                    select cvvm));
            return connectionVMs.ToArray();
        }


        #endregion ### GetConnectionVisualViewModels ######################################################################


        #region GetObstaclesAndRerouteConnections ####################################################################

        /// <summary>
        /// A null or empty set skips the work. Otherwise obstacles are computed once and shared by
        /// all the connections being rerouted.
        /// </summary>
        private void GetObstaclesAndRerouteConnections(IEnumerable<ConnectionVisualViewModel> connectionViewModels)
        {
            if (connectionViewModels != null && connectionViewModels.Any())
            {
                // Calculate obstacles on the fly for each selected features
                Rect[] obstacleRects = GetRoutingObstacles();
                RerouteConnections(connectionViewModels, obstacleRects);
            }
        }


        #endregion ### GetObstaclesAndRerouteConnections ####################################################################

        #endregion ### Selection ################################################################################
    }
}
