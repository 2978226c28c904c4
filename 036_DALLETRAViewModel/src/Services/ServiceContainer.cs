using MEFedMVVM.ViewModelLocator;
using System.ComponentModel.Composition;
using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.Filters;
using DALLETRA.TypeEditor.Wpf;

namespace DALLETRA.ViewModel.Services
{
  /// <summary>
  /// One shared instance per container gathers the editor services, so every consumer sees the same
  /// service objects. Each property is filled by MEF import after construction, so none of them can
  /// be read inside the constructor.
  /// </summary>
  [ExportService(ServiceType.Both, typeof(IServiceContainer))]
  [PartCreationPolicy(CreationPolicy.Shared)]
  internal sealed class ServiceContainer : IServiceContainer
  {
    /// <summary>
    /// Property imports are satisfied only after this constructor returns; any work that needs a
    /// service must wait until composition has finished.
    /// </summary>
    public ServiceContainer() { }

    /// <summary>
    /// Gets the type selector.
    /// </summary>
    /// 
    /// <value>
    /// The type selector.
    /// </value>
    [Import]
    public ITypeSelector TypeSelector { get; private set; }

    /// <summary>
    /// Gets the zoom service.
    /// </summary>
    /// 
    /// <value>
    /// The zoom service.
    /// </value>
    [Import]
    public IZoomService ZoomService { get; private set; }

    /// <summary>
    /// Gets the project undoable action adder.
    /// </summary>
    /// 
    /// <value>
    /// The project undoable action adder.
    /// </value>
    [Import("ProjectUndoableActionAdder", typeof(IUndoableActionAdder))]
    public IUndoableActionAdder ProjectUndoableActionAdder { get; private set; }

    /// <summary>
    /// Gets the workspace resolver.
    /// </summary>
    /// 
    /// <value>
    /// The workspace resolver.
    /// </value>
    [Import]
    public IWorkspaceResolver WorkspaceResolver { get; private set; }

    /// <summary>
    /// Gets the message cache.
    /// </summary>
    /// 
    /// <value>
    /// The message cache.
    /// </value>
    [Import]
    public IMostRecentMessageCache MessageCache { get; private set; }

    /// <summary>
    /// Gets the mediator.
    /// </summary>
    /// 
    /// <value>
    /// The mediator.
    /// </value>
    [Import]
    public IMediator Mediator { get; private set; }

    /// <summary>
    /// Gets the clipboard.
    /// </summary>
    /// 
    /// <value>
    /// The clipboard.
    /// </value>
    [Import]
    public IClipboard Clipboard { get; private set; }

    /// <summary>
    /// Gets the feature clipboard.
    /// </summary>
    /// 
    /// <value>
    /// The feature clipboard.
    /// </value>
    [Import]
    public IFeatureClipboard FeatureClipboard { get; private set; }

    /// <summary>
    /// Gets the layout helper.
    /// </summary>
    /// 
    /// <value>
    /// The layout helper.
    /// </value>
    [Import]
    public ILayoutHelper LayoutHelper { get; private set; }

    /// <summary>
    /// Gets the project creator.
    /// </summary>
    /// 
    /// <value>
    /// The project creator.
    /// </value>
    [Import]
    public IProjectCreator ProjectCreator { get; private set; }

    /// <summary>
    /// Gets the project opener.
    /// </summary>
    /// 
    /// <value>
    /// The project opener.
    /// </value>
    [Import]
    public IProjectOpener ProjectOpener { get; private set; }

    /// <summary>
    /// Gets the prompt negation manager.
    /// </summary>
    /// 
    /// <value>
    /// The prompt negation manager.
    /// </value>
    [Import]
    public IPasswordPromptNegationManager PromptNegationManager { get; private set; }

    /// <summary>
    /// Gets the filter template source.
    /// </summary>
    /// 
    /// <value>
    /// The filter template source.
    /// </value>
    [Import]
    public ITypeSource<FilterTemplateViewModel> FilterTemplateSource { get; private set; }

    /// <summary>
    /// Gets the type editor source.
    /// </summary>
    /// 
    /// <value>
    /// The type editor source.
    /// </value>
    [Import]
    public ITypeEditorSource TypeEditorSource { get; private set; }

    /// <summary>
    /// Gets the filter tester.
    /// </summary>
    /// 
    /// <value>
    /// The filter tester.
    /// </value>
    [Import]
    public IFilterTester FilterTester { get; private set; }

    /// <summary>
    /// Gets the message box helper.
    /// </summary>
    /// 
    /// <value>
    /// The message box helper.
    /// </value>
    [Import]
    public IMessageBoxHelper MessageBoxHelper { get; private set; }

    /// <summary>
    /// Gets the composite filter source.
    /// </summary>
    /// 
    /// <value>
    /// The composite filter source.
    /// </value>
    [Import]
    public ICompositeFilterSource CompositeFilterSource { get; private set; }

    /// <summary>
    /// Gets the batch manager.
    /// </summary>
    /// 
    /// <value>
    /// The batch manager.
    /// </value>
    [Import]
    public IBatchManager BatchManager { get; private set; }

    /// <summary>
    /// Gets the feature transferer.
    /// </summary>
    /// 
    /// <value>
    /// The feature transferer.
    /// </value>
    [Import]
    public IFeatureTransferer FeatureTransferer { get; private set; }

    /// <summary>
    /// Gets the feature replacer.
    /// </summary>
    /// 
    /// <value>
    /// The feature replacer.
    /// </value>
    [Import]
    public IFeatureReplacer FeatureReplacer { get; private set; }

    /// <summary>
    /// Gets the settings store.
    /// </summary>
    /// 
    /// <value>
    /// The settings store.
    /// </value>
    [Import]
    public IBaseSettingsStore SettingsStore { get; private set; }

    /// <summary>
    /// Gets the type browser screening behavior monitor.
    /// </summary>
    /// 
    /// <value>
    /// The type browser screening behavior monitor.
    /// </value>
    [Import("TypeBrowserScreeningBehaviorMonitor", typeof(IScreeningBehaviorMonitor))]
    public IScreeningBehaviorMonitor TypeBrowserScreeningBehaviorMonitor { get; private set; }

    /// <summary>
    /// Gets the recent projects source.
    /// </summary>
    /// 
    /// <value>
    /// The recent projects source.
    /// </value>
    [Import]
    public IRecentProjectsSource RecentProjectsSource { get; private set; }

    /// <summary>
    /// Gets the file selector.
    /// </summary>
    /// 
    /// <value>
    /// The file selector.
    /// </value>
    [Import]
    public IPersistentFileSelector FileSelector { get; private set; }

    /// <summary>
    /// Gets the lookup table store.
    /// </summary>
    /// 
    /// <value>
    /// The lookup table store.
    /// </value>
    [Import]
    public ILookupTableStore LookupTableStore { get; private set; }

    /// <summary>
    /// Gets the assimilator.
    /// </summary>
    /// 
    /// <value>
    /// The assimilator.
    /// </value>
    [Import]
    public IProjectAssimilator Assimilator { get; private set; }

    /// <summary>
    /// Gets the location helper.
    /// </summary>
    /// 
    /// <value>
    /// The location helper.
    /// </value>
    [Import]
    public IVisualLocationHelper LocationHelper { get; private set; }

    /// <summary>
    /// Gets the directory coordinator.
    /// </summary>
    /// 
    /// <value>
    /// The directory coordinator.
    /// </value>
    [Import]
    public IDirectoryCoordinator DirectoryCoordinator { get; private set; }

    /// <summary>
    /// Gets the dirty monitor.
    /// </summary>
    /// 
    /// <value>
    /// The dirty monitor.
    /// </value>
    [Import]
    public IDirtyMonitorCollection DirtyMonitorCollection { get; private set; }

    /// <summary>
    /// Gets the long operation service.
    /// </summary>
    /// 
    /// <value>
    /// The long operation service.
    /// </value>
    [Import]
    public ILongOperationService LongOperationService { get; private set; }

    /// <summary>
    /// Gets the breakpoint editor.
    /// </summary>
    /// 
    /// <value>
    /// The breakpoint editor.
    /// </value>
    [Import]
    public IBreakpointEditor BreakpointEditor { get; private set; }
  }
}
