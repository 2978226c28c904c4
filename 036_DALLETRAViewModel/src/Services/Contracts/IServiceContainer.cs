/*
 * Gathers the view model layer's shared services behind one object: each of its 31 members is a
 * get-only property returning a service contract, so a view model reaches collaborators such as
 * the mediator, clipboards, undo support, workspace resolution, settings and project creation or
 * opening without knowing their concrete types.
 */
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.TransformFramework.Server;
using DALLETRA.TypeEditor.Wpf;
using DALLETRA.ViewModel.Reference;
using DALLETRA.ViewModel.Services.Contracts;
using System.Windows;

namespace DALLETRA.ViewModel.Services.Contracts
{
    //The aim of this interface is to maximise loose coupling whilst allowing ample 'wriggle room' for
    //view model implementations to handle the real customer requirements

    public interface IServiceContainer
    {
        /// <summary>
        /// Picks a type, blocking or with a callback, as laid out in ITypeSelector.
        /// </summary>
        ITypeSelector TypeSelector { get; }
        IZoomService ZoomService { get; }
        IUndoableActionAdder ProjectUndoableActionAdder { get; } //adds to the undo stack for the current project
        /// <summary>
        /// Maps projects and feature groups to their Workspace layouts, both for getting and for
        /// setting or merging them.
        /// </summary>
        IWorkspaceResolver WorkspaceResolver { get; }
        IMostRecentMessageCache MessageCache { get; }
        IMediator Mediator { get; }
        IClipboard Clipboard { get; }
        IFeatureClipboard FeatureClipboard { get; }
        ILayoutHelper LayoutHelper { get; }
        IProjectCreator ProjectCreator { get; }
        IProjectOpener ProjectOpener { get; }
        IPasswordPromptNegationManager PromptNegationManager { get; }
        /// <summary>
        /// Filter template view models are held in a plain add, remove and clear collection.
        /// </summary>
        ITypeSource<FilterTemplateViewModel> FilterTemplateSource { get; }
        ITypeEditorSource TypeEditorSource { get; }
        IFilterTester FilterTester { get; }
        IMessageBoxHelper MessageBoxHelper { get; }
        ICompositeFilterSource CompositeFilterSource { get; }
        IBatchManager BatchManager { get; }
        IFeatureTransferer FeatureTransferer { get; }
        IFeatureReplacer FeatureReplacer { get; }
        /// <summary>
        /// Typed only as the base store; the typed GetValue read belongs to ISettingsStore, which
        /// derives from it.
        /// </summary>
        IBaseSettingsStore SettingsStore { get; }
        IScreeningBehaviorMonitor TypeBrowserScreeningBehaviorMonitor { get; }
        IRecentProjectsSource RecentProjectsSource { get; }
        /// <summary>
        /// Selects a file from a description and an extension, as in IPersistentFileSelector.
        /// </summary>
        IPersistentFileSelector FileSelector { get; }
        ILookupTableStore LookupTableStore { get; }
        IProjectAssimilator Assimilator { get; }
        /// <summary>
        /// Gives grid-aligned points from x and y values, the same call IToolServiceProvider
        /// exposes.
        /// </summary>
        IVisualLocationHelper LocationHelper { get; }
        IDirectoryCoordinator DirectoryCoordinator { get; }
        IDirtyMonitorCollection DirtyMonitorCollection { get; }
        ILongOperationService LongOperationService { get; }
        IBreakpointEditor BreakpointEditor { get; }
    }
}
