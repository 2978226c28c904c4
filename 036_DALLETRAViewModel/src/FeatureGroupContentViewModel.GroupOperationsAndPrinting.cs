/*
 * Implements group editing, selection queries, z-ordering and printing for the view model that
 * shows one feature group's contents on a canvas. Most editing methods wrap their model changes in
 * UndoableActionAdder.PerformOperationWithinUndoableTransaction, whose lambda returns a bool
 * reporting success. Several of them also run inside BatchManager.Execute, so the visual view
 * model that a model change creates can be found and positioned within the same batch.
 * Selection-based members read m_selectionManager.SelectedItems and project the visual view models
 * to the models behind them. Printing temporarily clears the selection and swaps the content's
 * layout transform for a fit-to-page scale, restoring both in finally blocks. A nested subscriber
 * moves feature and group events onto the UI thread and relays them as mediator notifications.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Printing;
using System.Windows.Documents;
using System.Windows.Media;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.TransformFramework;
using DALLETRA.TransformFramework.Server;
using DALLETRA.TransformFramework.Features.Utilities;
using DALLETRA.TransformFramework.Connections;
using DALLETRA.TransformFramework.Features;
using DALLETRA.ViewModel.ToolHandlers;
using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.ViewModel.Visuals;
using DALLETRA.ViewModel.Reference;
using DALLETRA.ViewModel.Extensions;
using DALLETRA.TransformFramework.Features.Specialist;
using DALLETRA.Events;
using DALLETRA.Resources;
namespace DALLETRA.ViewModel
{
    public partial class FeatureGroupContentViewModel : WorkspaceViewModelBase, IWeakEventListener, IZoomable, IToolServiceProvider, IScrollViewer, INotifyPropertyChanged, IConnectorConnectionService, IConnectorService, IConnectionService, IFeatureService, ILimitableService, IInterruptibleService, IVisualOrderService, IPrintable, IAutoLayout, IItemSelector
    {
        public void Trim(IConfigurableFeatureGroup[] groups)
        {
            // A null or empty array returns before any transaction is opened, so no empty undo
            // step is recorded.
            if (groups == null || !groups.Any())
                return;

            // All groups are trimmed inside one transaction, so a single undo reverts every trim;
            // the lambda always reports success.
            UndoableActionAdder.PerformOperationWithinUndoableTransaction(TextResources.UndoableAction_TrimGroups, true, () =>
            {
                foreach (IConfigurableFeatureGroup group in groups)
                    group.Trim();
                return true;
            });
        }

        public Connection[] SelectedConnections
        {
            get
            {
                // Selected items that are not connection visuals, such as features, are filtered
                // out; with no selected connections the result is an empty array.
                var ret = from vm in m_selectionManager.SelectedItems.OfType<ConnectionVisualViewModel>() select vm.Connection;
                return ret.ToArray();
            }
        }

        public void RerouteConnections(Connection[] connections)
        {
            // Connections in the array that have no visual view model on this canvas are ignored.
            // The query is lazy and is evaluated again by each enumeration further down.
            var viewModels = VisualViewModels.OfType<ConnectionVisualViewModel>().Where(vm => connections.Contains(vm.Connection));
            RerouteAssociatedConnections(viewModels, TextResources.UndoableAction_RerouteConnections);
        }

        public void RerouteAllConnections()
        {
            var viewModels = VisualViewModels.OfType<ConnectionVisualViewModel>();
            RerouteAssociatedConnections(viewModels, TextResources.UndoableAction_RerouteAllConnections);
        }

        void RerouteAssociatedConnections(IEnumerable<ConnectionVisualViewModel> viewModels, string transactionName)
        {
            // attempting to reroute over an empty collection causes the obstacle index to become stale
            if (viewModels.Count() == 0)
                return;

            // The reroute runs as one undoable transaction, whether it covers the selected
            // connections or every connection on the canvas.
            UndoableActionAdder.PerformOperationWithinUndoableTransaction(transactionName, true, () =>
            {
                GetObstaclesAndRerouteConnections(viewModels);
                return true;
            });
        }

        public IFeature[] SelectedFeatures
        {
            get
            {
                // Only feature visuals count, so selected connections never appear in this array.
                var ret = from vm in m_selectionManager.SelectedItems.OfType<FeatureVisualViewModel>()
                          select vm.Feature;
                return ret.ToArray();
            }
        }

        public IFeature SelectedFeature
        {
            get
            {
                IFeature[] selectedFeatures = this.SelectedFeatures;
                // Returns null unless exactly one feature is selected; for example, two selected
                // features give null, while one feature plus one connection still gives that
                // feature.
                if (selectedFeatures.Length != 1)
                    return null;
                return selectedFeatures[0];
            }
        }

        public void ReplaceFeature(IFeature featureToReplace)
        {
            FeatureTemplateViewModel featureTemplateViewModel = m_selectedFeatureTemplateViewModel;
            // Does nothing when no feature template is selected or when no feature is supplied.
            if (featureTemplateViewModel != null && featureToReplace != null)
            {
                Type type = featureTemplateViewModel.Type;

                // We can't call ReplaceFeature(type, null/* newFeature*/) directly, as the ReplaceFeature requires the newFeature
                // to have certain properties (e.g. ID), before the real ReplaceFeature action can be executed. First, we have to 
                // create also a new feature, which can be then used by the standard ReplaceFeature action.
                this.CreateFeature(type,
                    newFeature =>
                    {
                        // The name is made unique before the undo label is formatted, so the label
                        // shows the name the new feature will actually carry.
                        EnsureUniqueFeatureName(DALLETRA.TransformFramework.Features.Utilities.FeatureGroupExtensions.FeatureAction.Create, newFeature);
                        string undoableAction = string.Format(TextResources.UndoableAction_ReplaceFeature, featureToReplace.Name, newFeature.Name);
                        // The transaction's success is the result of the private ReplaceFeature
                        // overload, which returns false when the old feature has no visual here.
                        UndoableActionAdder.PerformOperationWithinUndoableTransaction(undoableAction, true, () => this.ReplaceFeature(featureToReplace, newFeature));
                        // Selection happens after the transaction has completed, by which point
                        // the new feature's visual has been created and positioned.
                        SelectViewModel<FeatureVisualViewModel>(newFeature);
                        // Notify the Toolbox that the SelectedFeatureTemplate, if any, has been used.
                        Mediator.NotifyColleagues<object>("SelectedFeatureTemplateUsed", null);
                    });
            }
        }

        public void CreateGroup(IFeature[] features)
        {
            string transactionName = TextResources.UndoableAction_CreateGroup;
            // CreateGroup and CreateRemoteGroup share one path and differ only in the group type
            // and the undo label.
            this.AddGroupAndTransferFeatures(new ConcreteConfigurableFeatureGroup(), features, transactionName);
        }

        public void CreateRemoteGroup(IFeature[] features)
        {
            string transactionName = TextResources.UndoableAction_CreateRemoteGroup;
            this.AddGroupAndTransferFeatures(new RemoteFeatureGroup(), features, transactionName);
        }

        void AddGroupAndTransferFeatures(IFeatureGroup group, IFeature[] features, string transactionName)
        {
            // Features without a visual on this canvas add nothing to the bounds. If none of them
            // has a visual, the method returns before naming the group or opening a transaction.
            FeatureVisualViewModel[] featureViewModels = this.FindMany<FeatureVisualViewModel>(vm => features.Contains(vm.Feature));
            if (featureViewModels.Length == 0)
                return;

            // find the region surrounding all the given features
            Rect bounds = Rect.Empty;
            foreach (FeatureVisualViewModel featureViewModel in featureViewModels)
                bounds.Union(featureViewModel.Bounds);

            // The group's name is made unique before it is added to this feature group.
            EnsureUniqueFeatureName(DALLETRA.TransformFramework.Features.Utilities.FeatureGroupExtensions.FeatureAction.Create, group);

            // use the action manager to add the group and transfer the features
            UndoableActionAdder.PerformOperationWithinUndoableTransaction(transactionName, true, () =>
            {
                bool result = false;

                // The add, the transfer and the positioning run in one batch. The group's visual
                // is looked up right after Add and used without a null check, so the code expects
                // Add to create it synchronously.
                BatchManager.Execute(delegate()
                {
                    // add the feature to the group, and then transfer the features to this group
                    result = this.FeatureGroup.Add(group);
                    if (result)
                    {
                        this.FeatureTransferer.TransferToSiblingGroup(features, group);

                        // move the feature to the location which is nearest the centre of the features
                        FeatureVisualViewModel groupVm = this.Find<FeatureVisualViewModel>(vm => vm.Feature == group);
                        // The group's new top-left is taken from its own bounds aligned against
                        // the rectangle that surrounds the grouped features.
                        Point newTopLeft = groupVm.Bounds.GetTopLeftForAlignedCentres(bounds);
                        // Centring a large group over features near the canvas edge can give a
                        // negative corner; for example, (-20, 35) is clamped to (0, 35).
                        CoercePoint(ref newTopLeft);
                        groupVm.TopLeft = newTopLeft;
                        this.PerformPostMoveActions(new FeatureVisualViewModel[] { groupVm });
                    }
                });

                // False when Add refused the group, in which case no features were transferred;
                // this value is what the transaction receives.
                return result;
            });

            // Runs after the transaction regardless of its result.
            this.SelectViewModel<FeatureVisualViewModel>(group);
        }

        public void Ungroup(IFeatureGroup[] groups)
        {
            IFeatureGroup parent = this.FeatureGroup;

            // Every group must be a direct child of this view model's group; otherwise the method
            // throws before any transaction is opened.
            if (groups.Any(g => g.GetParent() != parent))
                throw new InvalidOperationException("One or more of the supplied groups does not belong to this view-model's represented feature group.");

            string transactionName = TextResources.UndoableAction_UngroupSelectedGroups;
            bool namesChanged = false;
            var featureList = new List<IFeature>();

            this.UndoableActionAdder.PerformOperationWithinUndoableTransaction(transactionName, true, () =>
            {
                bool result = false;

                foreach (IFeatureGroup featureGroup in groups)
                {
                    IFeature[] tempFeatures = featureGroup.GetFeatures();

                    // The group's features move up to the group's parent, which is this view
                    // model's feature group.
                    FeatureTransferResult transferResult = this.FeatureTransferer.TransferToGrandparent(tempFeatures);

                    // Features renamed on the way into the parent are reported to the user after
                    // the transaction.
                    if((transferResult & FeatureTransferResult.FeatureNamesChanged) > 0)
                        namesChanged = true;

                    // The lambda returns the Remove result of the last group processed.
                    result = parent.Remove(featureGroup);
                    if (result)
                        featureList.AddRange(tempFeatures);
                }

                return result;
            });

            // After the transaction, the moved features and the connections between them are
            // selected. The HashSet gives constant-time membership checks while every visual is
            // tested.
            var connections = featureList.ToArray().GetInterconnections();
            var models = new HashSet<object>(featureList.Cast<object>().Concat(connections));
            SelectViewModels<FrameworkVisualViewModel>(vm => models.Contains(vm.Model));

            if (namesChanged)
                MessageBoxHelper.ShowFeatureNamesChangedDuringTransferMessage();
        }

        public void Disconnect(IFeature feature)
        {
            if (feature == null)
                return;

            // The undo label uses the feature's hierarchical name, and the transaction's success
            // is whatever Disconnect returns.
            string transactionName = string.Format(TextResources.UndoableAction_Disconnect, feature.GetHierarchicalName().ToString());
            UndoableActionAdder.PerformOperationWithinUndoableTransaction(transactionName, true, () => feature.Disconnect());
        }

        public void Disconnect(IFeature[] features)
        {
            if (features == null)
                return;

            string transactionName = TextResources.UndoableAction_DisconnectFeatures;
            UndoableActionAdder.PerformOperationWithinUndoableTransaction(transactionName, true, () =>
            {
                bool success = false;
                // `|=` does not short-circuit, so every feature is disconnected even after one
                // succeeds. The transaction succeeds if at least one feature disconnects; an empty
                // array gives false.
                foreach (IFeature feature in features)
                    success |= feature.Disconnect();
                return success;
            });
        }

        static void CoercePoint(ref Point p)
        {
            // Clamps only below zero on each axis; no upper bound is applied.
            if (p.X < 0d)
                p.X = 0d;

            if (p.Y < 0d)
                p.Y = 0d;
        }

        bool ReplaceFeature(IFeature oldFeature, IFeature newFeature)
        {
            // The old visual is captured before replacement so that its position can be copied to
            // the new visual.
            FeatureVisualViewModel oldVm = this.Find<FeatureVisualViewModel>(vm => vm.Model == oldFeature);

            if (oldVm == null)
                return false;

            bool result = false;

            this.BatchManager.Execute(delegate()
            {
                result = this.FeatureReplacer.ReplaceFeature(oldFeature, newFeature);

                if (result)
                {
                    FeatureVisualViewModel newVm = this.Find<FeatureVisualViewModel>(vm => vm.Model == newFeature);
                    // The new visual takes the old one's top-left, and post-move actions then run
                    // on it just as they do after a user drag.
                    newVm.TopLeft = oldVm.TopLeft;
                    this.PerformPostMoveActions(new FeatureVisualViewModel[] { newVm });
                }
            });

            return result;
        }

        public LimitableObject GetSelectedLimitable()
        {
            var items = from vm in m_selectionManager.SelectedItems select vm.Model;
            // Returns null unless exactly one item of any kind is selected. The query is
            // enumerated twice, once by Count and once by First.
            if (items.Count() != 1)
                return null;
            object selectedItem = items.First();
            return LimitableObject.Create(selectedItem, FilterEditor);
        }

        public IInterruptible[] GetSelectedInterruptibles()
        {
            // Selected models that do not implement IInterruptible are dropped.
            return (from vm in m_selectionManager.SelectedItems select vm.Model).OfType<IInterruptible>().ToArray();
        }

        public void BringSelectedItemsToFront()
        {
            string txName = TextResources.UndoableAction_BringSelectedItemsToFront;
            this.UndoableActionAdder.PerformOperationWithinUndoableTransaction(txName, true, () =>
            {
                // BringToFront receives only the selection, and each of the four z-order
                // operations is its own undoable transaction.
                m_zOrderManager.BringToFront(m_selectionManager.SelectedItems);
                return true;
            });
        }

        public void BringSelectedItemsForward()
        {
            string txName = TextResources.UndoableAction_BringSelectedItemsForward;
            this.UndoableActionAdder.PerformOperationWithinUndoableTransaction(txName, true, () =>
            {
                // Unlike BringToFront, the one-step operations and SendToBack also receive a
                // snapshot array of every visual view model on the canvas.
                m_zOrderManager.BringForward(m_selectionManager.SelectedItems, this.VisualViewModels.ToArray());
                return true;
            });
        }

        public void SendSelectedItemsBackward()
        {
            string txName = TextResources.UndoableAction_SendSelectedItemsBackward;
            this.UndoableActionAdder.PerformOperationWithinUndoableTransaction(txName, true, () =>
            {
                m_zOrderManager.SendBackward(m_selectionManager.SelectedItems, this.VisualViewModels.ToArray());
                return true;
            });
        }

        public void SendSelectedItemsToBack()
        {
            string txName = TextResources.UndoableAction_SendSelectedItemsToBack;
            this.UndoableActionAdder.PerformOperationWithinUndoableTransaction(txName, true, () =>
            {
                m_zOrderManager.SendToBack(m_selectionManager.SelectedItems, this.VisualViewModels.ToArray());
                return true;
            });
        }

        /// <summary>
        /// True only if at least one selected item can be positioned, so a selection made up
        /// entirely of items with CanBePositioned false gives false.
        /// </summary>
        public bool ItemsAreSelected { get { return m_selectionManager.SelectedItems.Where(i => i.CanBePositioned).Count() > 0; } }

        public void Print()
        {
            // Printing is skipped silently when the scroll viewer content is not a
            // FrameworkElement.
            FrameworkElement element = ScrollViewerContent as FrameworkElement;
            if(element != null)
            {
                PrintDialog pd = new PrintDialog();
                // Landscape and colour are set on the ticket before the dialog opens, so they act
                // as defaults the user can still change.
                PrintTicket ticket = pd.PrintTicket;
                ticket.PageOrientation = PageOrientation.Landscape;
                ticket.OutputColor = OutputColor.Color;
                if(pd.ShowDialog() == true)
                {
                    // The selection is cleared so the page is rendered with nothing selected. It
                    // is restored in finally even if printing throws.
                    var selectedItems = m_selectionManager.SelectedItems;
                    m_selectionManager.ClearSelection();
                    try
                    {
                        Print(element, pd);
                    }
                    finally { m_selectionManager.SetSelection(selectedItems); }
                }
            }
        }

        void Print(FrameworkElement element, PrintDialog pd)
        {
            PrintCapabilities printCapabilities = pd.PrintQueue.GetPrintCapabilities(pd.PrintTicket);
            System.Printing.PageImageableArea pia = printCapabilities.PageImageableArea;
            // The imageable area's origin is treated as the margin and subtracted from both sides.
            // For example, an ExtentWidth of 1000 with an OriginWidth of 50 leaves 900.
            double PageMarginHorizontal = pia.OriginWidth;
            double PageMarginVertical = pia.OriginHeight;
            double imgAbleWidth = pia.ExtentWidth - 2.0 * PageMarginHorizontal;
            double imgAbleHeight = pia.ExtentHeight - 2.0 * PageMarginVertical;

            // If the margins leave no room, the user sees an error and nothing is printed; the
            // element's layout has not been touched at this point.
            if (imgAbleWidth < 0.0 || imgAbleHeight < 0.0)
            {
                string caption = TextResources.MessageBox_Caption_Print;
                string messageBoxText = TextResources.MessageBox_Text_PrintRegionTooSmall;

                this.MessageBoxHelper.Show("MessageBox_Error_Ok", caption, messageBoxText);
                return;
            }

            Size imgAbleSize = new Size(imgAbleWidth, imgAbleHeight);

            // We first use ViewSize to compute an appropriate scale factor for printing, and then 
            // (after having set the layout transform temporarily to a scale transform) we call Measure
            // followed by Arrange to step the element through its layout procedure again, but using our 
            // chosen scale factor instead of the scale factor of the zoom control. This allows us to zoom
            // out region which is almost completely empty for printing, because after Measure has been 
            // called again, the DesiredSize (used for the correct Arrange call) refers to the layout 
            // computed with the scale factor for printing.

            // find the size of the entire contents of this view model's 'canvas' visual
            double actualWidth = this.ViewSize.Width / this.ZoomFactor;
            // Dividing by the zoom factor gives the content's unzoomed size; for example, a
            // ViewSize width of 1200 at zoom 2 gives 600.
            double actualHeight = this.ViewSize.Height / this.ZoomFactor;

            // estimate a drawable size which is large enough to fit on the page
            double factorWidth = imgAbleSize.Width / actualWidth;
            double factorHeight = imgAbleSize.Height / actualHeight;
            // Taking the smaller factor keeps the aspect ratio and fits both dimensions. For
            // example, a 900x600 page area with 600x800 content gives factors 1.5 and 0.75, so the
            // factor is 0.75 and the ideal size is 450x600.
            double factor = Math.Min(factorWidth, factorHeight);
            Size idealSize = new Size(actualWidth * factor, actualHeight * factor);

            // ensure that the visual will be centrally positioned in the printed page
            Point origin = new Point(PageMarginHorizontal + ((imgAbleSize.Width - idealSize.Width) / 2.0),
                                     PageMarginVertical + ((imgAbleSize.Height - idealSize.Height) / 2.0));

            // The zoom control's transform is saved here and put back in finally, so the on-screen
            // view returns to its previous scale.
            var backup = element.LayoutTransform;

            try
            {
                element.LayoutTransform = new ScaleTransform(factor, factor);

                // measure and arange the container holding 'canvas' visual
                element.Measure(idealSize);
                // Arrange follows Measure so that the element is laid out at the print scale and
                // placed at the centred origin.
                element.Arrange(new Rect(origin, idealSize));

                // print the visual
                pd.PrintVisual(element, this.Title);
            }
            catch (ArgumentException) { }

            finally { element.LayoutTransform = backup; }
        }

        /// <summary>
        /// Appends to the caller's list without clearing it. Besides the plugs of every contained
        /// feature, it adds the configurable group's inner plugs when this view model has one.
        /// </summary>
        protected virtual void GetAllPlugs(List<IPlug> list)
        {
            foreach (IFeature feature in FeatureGroup.GetFeatures())
                list.AddRange(feature.GetPlugs());

            IConfigurableFeatureGroup configurableFeatureGroup = this.ConfigurableFeatureGroup;
            if (configurableFeatureGroup != null)
                list.AddRange(configurableFeatureGroup.InnerPlugs);
        }

        /// <summary>
        /// Mirrors GetAllPlugs for sockets, including the configurable group's inner sockets.
        /// </summary>
        protected virtual void GetAllSockets(List<ISocket> list)
        {
            foreach (IFeature feature in FeatureGroup.GetFeatures())
                list.AddRange(feature.GetSockets());

            IConfigurableFeatureGroup configurableFeatureGroup = this.ConfigurableFeatureGroup;
            if (configurableFeatureGroup != null)
                list.AddRange(configurableFeatureGroup.InnerSockets);
        }

        /// <summary>
        /// There are twelve mediator message keys. Each one names either this class or one of the
        /// service interfaces it implements, such as IZoomable or IPrintable.
        /// </summary>
        static readonly string[] s_activeDocumentKeys = {"SetActiveZoomable", "SetActiveScrollViewer",
                                                         "SetActiveFeatureGroupContentViewModel", "SetActiveConnectorService",
                                                         "SetActiveConnectorConnectionService", "SetActiveFeatureService",
                                                         "SetActiveLimitableService", "SetActiveInterruptibleService",
                                                         "SetActiveVisualOrderService", "SetActivePrintable", "SetActiveAutoLayout",
                                                         "SetActiveItemSelector"};
        /// <summary>
        /// The non-public instance method SetFilter is resolved once per type by reflection;
        /// GetMethod yields null if no such method exists.
        /// </summary>
        static MethodInfo s_setFilterMethod = typeof(FeatureGroupContentViewModel).GetMethod("SetFilter", BindingFlags.NonPublic | BindingFlags.Instance);

        partial class FeatureGroupEventSubscriber : IKeyedEventSubscriber<FeatureEvent>, IKeyedEventSubscriber<FeatureGroupEvent>
        {
            /// <summary>
            /// Set once by the constructor; every handler reaches the mediator, the batch manager
            /// and the visuals through this host.
            /// </summary>
            FeatureGroupContentViewModel m_host;

            public FeatureGroupEventSubscriber(FeatureGroupContentViewModel host) { m_host = host; }

            /// <summary>
            /// Subscribes each given feature to NameChanged only, so the subscriber hears renames
            /// of features already in the group.
            /// </summary>
            public void Subscribe(IFeature[] containedFeatures)
            {
                foreach (IFeature feature in containedFeatures)
                    feature.Subscribe(FeatureEvent.NameChanged, this);
            }

            public void OnEvent(object sender, KeyedEventArgs<FeatureEvent> args)
            {
                // The event could have been raised from a worker thread, so dispatch to main thread
                this.m_host.Synchronise(delegate()
                {
                    // Switch cases cover only NameChanged, ConnectionStateChanged and
                    // ConnectionGraphicChanged; any other key is ignored.
                    switch (args.Key)
                    {
                        case FeatureEvent.NameChanged:
                            IFeature feature = sender as IFeature;
                            // The inner arguments are expected to be string value-change
                            // arguments. Only the old name is forwarded, because the new one can
                            // be read from the feature itself.
                            ValueChangedEventArgs<string> valueArgs = args.InnerEventArgs as ValueChangedEventArgs<string>;
                            FeatureNameChangeInfo featureNameChangeInfo = new FeatureNameChangeInfo() { Feature = feature, OldName = valueArgs.OldValue };
                            this.m_host.Mediator.NotifyColleagues("FeatureNameChanged", featureNameChangeInfo);
                            break;

                        case FeatureEvent.ConnectionStateChanged:
                        case FeatureEvent.ConnectionGraphicChanged:
                            this.m_host.Mediator.NotifyColleagues<object>("BatchRefreshConnectionManager", null);
                            break;
                    }
                });
            }

            public void OnEvent(object sender, KeyedEventArgs<FeatureGroupEvent> args)
            {
                // The event might have been raised from a worker thread, so dispatch to the UI thread
                this.m_host.Synchronise(delegate()
                {
                    // The inner arguments are expected to be FeatureGroupEventArgs carrying the
                    // added or removed feature.
                    var eventArgs = args.InnerEventArgs as FeatureGroupEventArgs;

                    switch (args.Key)
                    {
                        case FeatureGroupEvent.FeatureAdded:
                            // The group notification is sent first, then the visual is created,
                            // then the new feature is subscribed so its later renames are relayed.
                            this.PostProcessAddedFeatureGroup(eventArgs.Feature as IFeatureGroup);
                            this.m_host.AddFeatureVisualViewModel(eventArgs);
                            eventArgs.Feature.Subscribe(FeatureEvent.NameChanged, this);
                            break;

                        case FeatureGroupEvent.FeatureRemoved:
                            // On removal the order is reversed: the handler unsubscribes first,
                            // then the visual is removed, and the group notification is sent last.
                            eventArgs.Feature.Unsubscribe(FeatureEvent.NameChanged, this);
                            this.m_host.RemoveFeature(eventArgs);
                            this.PostProcessRemovedFeatureGroup(eventArgs.Feature as IFeatureGroup);
                            break;
                    }

                    // This runs for every group event, including keys the switch does not handle.
                    this.m_host.Mediator.NotifyColleagues<object>("BatchRefreshConnectionManager", null);
                    // The follow-up requests are queued with BatchManager as a unique post-batch
                    // operation rather than called directly, so they do not run inside each event.
                    this.m_host.BatchManager.PerformUniquePostBatchOperation(RequestMediatorUpdates);
                });
            }

            private void RequestMediatorUpdates()
            {
                var mediator = this.m_host.Mediator;
                // Three requests go out in a fixed order: reentrant path evaluation, project
                // parameter identification and configurable component discovery.
                mediator.NotifyColleagues<object>("EvaluateReentrantPaths", null);
                mediator.NotifyColleagues<object>("IdentifyProjectParameters", null);
                mediator.NotifyColleagues<object>("FindConfigurableComponents", null);
            }

            void PostProcessAddedFeatureGroup(IFeatureGroup featureGroup)
            {
                // The `as` cast yields null for features that are not groups, so only groups
                // produce a FeatureGroupAdded notification.
                if (featureGroup != null)
                    this.m_host.Mediator.NotifyColleagues("FeatureGroupAdded", featureGroup);
            }

            void PostProcessRemovedFeatureGroup(IFeatureGroup featureGroup)
            {
                if (featureGroup != null)
                {
                    // The pair records this view model's group as the parent the removed group
                    // belonged to.
                    FeatureGroupPair fgPair = new FeatureGroupPair() { Parent = this.m_host.FeatureGroup, Child = featureGroup };
                    this.m_host.Mediator.NotifyColleagues("FeatureGroupRemoved", fgPair);
                }
            }
        }

        const double s_scrollFactor = 0.4;
    }
}
