/*
 * Tool handler for the feature tray that adds a feature from the selected template. The template
 * is seeded from the message cache when the handler is built and replaced by each later
 * "SelectedFeatureTemplateChanged" message. A left button press arms the add when no project is
 * running and the event concerns this handler's provider. The matching release creates the feature
 * if the pointer is inside the viewport and a template type exists, then resets. A right button
 * press gives the provider the shared context menu.
 */
using System;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.MenuItemProxies;
using DALLETRA.ViewModel.Reference;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel.ToolHandlers
{
    internal class FeatureTrayToolActionHandler : ToolActionHandler
    {
        #region Construction

        /// <summary>
        /// Built once per type in the static constructor and shared by every handler instance.
        /// </summary>
        static readonly ContextMenuProxy s_contextMenuSource;

        /// <summary>
        /// Appends to the base proxy: disconnect and replace, a Filter group of three, a separator,
        /// import, auto layout and password, a separator, a Grouping group of four, a separator,
        /// cut, copy and paste, a separator, then delete.
        /// </summary>
        static FeatureTrayToolActionHandler()
        {
            // The entries added below come after whatever the base proxy already holds.
            s_contextMenuSource = ToolActionHandler.CreateBaseProxy();
            var collection = s_contextMenuSource.Collection;
            collection.Add(new MenuItemEntry("DisconnectFeatureMenuItem"));
            collection.Add(new MenuItemEntry("ReplaceFeatureMenuItem"));
            var filterGroup = new MenuItemGroup(DALLETRA.Resources.TextResources.MenuItem_Filter_Name);
            var fgc = filterGroup.Collection;
            fgc.Add(new MenuItemEntry("AddFilterMenuItem"));
            fgc.Add(new MenuItemEntry("EditFilterMenuItem"));
            fgc.Add(new MenuItemEntry("RemoveFilterMenuItem"));
            collection.Add(filterGroup);
            collection.Add(new MenuItemSeparator());
            collection.Add(new MenuItemEntry("ImportProjectMenuItem"));
            collection.Add(new MenuItemEntry("AutoLayoutMenuItem"));
            collection.Add(new MenuItemEntry("SetSelectedPasswordMenuItem"));
            collection.Add(new MenuItemSeparator());
            var groupGroup = new MenuItemGroup(DALLETRA.Resources.TextResources.MenuItem_Grouping_Name);
            var ggc = groupGroup.Collection;
            ggc.Add(new MenuItemEntry("GroupMenuItem"));
            ggc.Add(new MenuItemEntry("RemoteGroupMenuItem"));
            ggc.Add(new MenuItemEntry("TrimMenuItem"));
            ggc.Add(new MenuItemEntry("UngroupMenuItem"));
            collection.Add(groupGroup);
            collection.Add(new MenuItemSeparator());
            collection.Add(new MenuItemEntry("CutMenuItem"));
            collection.Add(new MenuItemEntry("CopyMenuItem"));
            collection.Add(new MenuItemEntry("PasteMenuItem"));
            collection.Add(new MenuItemSeparator());
            collection.Add(new MenuItemEntry("DeleteMenuItem"));
        }

        public FeatureTrayToolActionHandler(
            IToolServiceProvider provider,
            DALLETRA.ViewModel.Visuals.IFrameworkVisualSelectionManager selectionManager,
            IUndoableActionAdder adder,
            IMostRecentMessageCache cache,
            DALLETRA.MvvmCore.Contracts.IMediator mediator)
            : base(provider, selectionManager, adder, mediator)
        {
            FeatureTemplateViewModel vm;
            // Covers a handler created after the last template change; without a cached message
            // the template stays null until the next one arrives.
            if (cache.GetMostRecentMessage("SelectedFeatureTemplateChanged", out vm))
                this.SetSelectedFeatureTemplate(vm);
        }

        #endregion // Construction

        #region Overrides

        protected override void AcquireMediatorMessageHandlerInfo(MediatorRegistrar registrar)
        {
            base.AcquireMediatorMessageHandlerInfo(registrar);

            // Left press arms, right press sets the context menu and left release completes; no
            // handler is registered for right release.
            registrar.Add<FeatureTemplateViewModel>("SelectedFeatureTemplateChanged", this.SetSelectedFeatureTemplate);
            registrar.Add<EventInfoBase>("Tool_FeatureTray_PreviewMouseLeftButtonDown", this.StartLeftButtonFeatureTrayOperation);
            registrar.Add<EventInfoBase>("Tool_FeatureTray_PreviewMouseRightButtonDown", this.StartRightButtonFeatureTrayOperation);
            registrar.Add<EventInfoBase>("Tool_FeatureTray_PreviewMouseLeftButtonUp", this.EndFeatureTrayOperation);
        }

        /// <summary>
        /// Clearing the flag means a later left release adds nothing unless a new left press arms
        /// it again.
        /// </summary>
        protected override void ResetInternal()
        {
            this.m_featureToBeAdded = false;
        }

        #endregion // Overrides

        #region Data

        FeatureTemplateViewModel m_selectedFeatureTemplate;
        /// <summary>
        /// Set on left press and read on left release.
        /// </summary>
        bool m_featureToBeAdded;

        #endregion // Data

        #region Private Helpers

        void SetSelectedFeatureTemplate(FeatureTemplateViewModel viewModel)
        {
            this.m_selectedFeatureTemplate = viewModel;
        }

        #endregion // Private Helpers

        #region Event Handling

        protected virtual void StartLeftButtonFeatureTrayOperation(EventInfoBase info)
        {
            // Recomputed on every left press, so a press while the project runs, or one from
            // another provider, disarms any earlier pending add.
            this.m_featureToBeAdded = !ProjectIsRunning && this.EventInfoRelatesToProvider(info);
        }

        protected virtual void StartRightButtonFeatureTrayOperation(EventInfoBase info)
        {
            if (!this.EventInfoRelatesToProvider(info))
                return;

            // Every handler assigns the same static proxy.
            Provider.ContextMenuSource = s_contextMenuSource;
        }

        protected virtual void EndFeatureTrayOperation(EventInfoBase info)
        {
            // Releases from other providers return before Reset, leaving this handler's state as
            // it was.
            if (!this.EventInfoRelatesToProvider(info))
                return;

            if (this.m_featureToBeAdded)
            {
                MouseEventInfo mInfo = info as MouseEventInfo;
                // With no template selected the type is null, and the release adds nothing.
                var type = this.m_selectedFeatureTemplate == null ? null : this.m_selectedFeatureTemplate.Type;

                if (this.Provider.PointIsWithinViewport(mInfo.Position) && type != null)
                    Provider.CreateAndAddFeature(type);
            }

            // Runs after every release that concerns this provider, whether or not a feature was
            // added.
            this.Reset();
        }

        #endregion // Event Handling
    }
}
