/*
 * Hosts a tree of filter nodes for one target data type in a workspace and keeps that tree, the
 * filter model objects behind it, and a client object whose filter is being edited in step. The
 * target type is known only at run time, so generic helpers are closed over it through cached
 * MethodInfo objects and called by reflection. Changes that would discard a non-empty tree first
 * send a Yes/No/Cancel question through the mediator, and run only when the callback receives Yes.
 * Drag and drop, tree commands and mediator messages all end in SetFilter or the move and delete
 * helpers. Undo records go through the project undo adder.
 */
namespace DALLETRA.ViewModel
{
    #region [ Using Directives ]

    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Input;

    using Cinch;

    using MEFedMVVM.ViewModelLocator;

    using DALLETRA.Common;
    using DALLETRA.Extensions;
    using DALLETRA.Filters;
    using DALLETRA.Filters.Extensions;
    using DALLETRA.MvvmCore;
    using DALLETRA.MvvmCore.Contracts;
    using DALLETRA.Resources;
    using DALLETRA.Serialization;
    using DALLETRA.TypeEditor.Wpf;
    using DALLETRA.ViewModel.Properties;
    using DALLETRA.ViewModel.Reference;
    using DALLETRA.ViewModel.Services.Contracts;
    using DALLETRA.ViewModel.UndoableActions;

    #endregion

    /// <summary>
    /// NonShared means MEF creates a new instance for each import, so every workspace gets its own
    /// builder state. The export name is the key the view model locator resolves.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ExportViewModel("DALLETRA.ViewModel.FilterBuilderViewModel")]
    public class FilterBuilderViewModel
        :
            WorkspaceViewModelBase,
            IFilterEditor,
            IFilterBuilder,
            INodeHierarchy,
            IFocusService
    {
        #region [    Fields    ]

        /// <summary>
        /// Chooses concrete types, either a data type for the builder or a closed type for an open
        /// generic filter. A null return is treated as "no choice made".
        /// </summary>
        private ITypeSelector                  m_typeSelector               = null;
        private IFilterTester                  m_tester                     = null;
        /// <summary>
        /// Records undo entries whenever a client's filter is replaced or cleared.
        /// </summary>
        private IUndoableActionAdder           m_adder                      = null;
        private IMessageBoxHelper              m_helper                     = null;
        private ICompositeFilterSource         m_source                     = null;
        /// <summary>
        /// Backing field for TargetDataType. It stays null until a type is chosen, and every
        /// generic helper closed by reflection uses it as the type argument.
        /// </summary>
        private Type                           m_targetDataType             = null;
        private string                         m_dataTypeName               = null;
        private string                         m_namespaceQualifiedDataTypeName = null;
        /// <summary>
        /// Starts true to match the empty Filters collection. After that it changes only through
        /// the CollectionChanged handler set up in CreateFiltersCollection.
        /// </summary>
        private bool                           m_isEmpty                    = true;
        /// <summary>
        /// Holds the root nodes of the tree. SetFilter keeps it to at most one root, and
        /// GetRootFilterClone reads only index 0.
        /// </summary>
        private ObservableCollection<object>   m_filters                    = null;

        /// <summary>
        /// These MethodInfo lookups are resolved once per type, by name and binding flags. Each
        /// call site closes them with MakeGenericMethod when the type argument is known only as a
        /// Type, such as TargetDataType or a filter's runtime generic argument.
        /// </summary>
        private static MethodInfo              s_setFilterMethod                       = typeof( FilterBuilderViewModel ).GetMethod( "SetFilter"
                                                                                                                                   , BindingFlags.Instance | BindingFlags.NonPublic );
        /// <summary>
        /// Static lookup, because CreateFilterTestNodeViewModel2 is a static method that needs two
        /// type arguments taken from the filter's IFilterTest&lt;,&gt; interface.
        /// </summary>
        private static MethodInfo              s_createTestNodeMethod                  = typeof( FilterBuilderViewModel ).GetMethod( "CreateFilterTestNodeViewModel2"
                                                                                                                                   , BindingFlags.Static | BindingFlags.NonPublic );
        private static MethodInfo              s_deleteFilterNodeMethod                = typeof( FilterBuilderViewModel ).GetMethod( "DeleteFilterNode"
                                                                                                                                   , BindingFlags.Instance | BindingFlags.NonPublic );
        private static MethodInfo              s_getSubsequentFilterGroupNodeSiblingMethod
                                                                                       = typeof( FilterBuilderViewModel ).GetMethod( "GetSubsequentFilterGroupNodeSibling"
                                                                                                                                   , BindingFlags.Instance | BindingFlags.NonPublic );
        private static MethodInfo              s_moveFilterNodeMethod                  = typeof( FilterBuilderViewModel ).GetMethod( "MoveFilterNode"
                                                                                                                                   , BindingFlags.Instance | BindingFlags.NonPublic );
        private static MethodInfo              s_updateClientFilterMethod              = typeof( FilterBuilderViewModel ).GetMethod( "UpdateClientFilter"
                                                                                                                                   , BindingFlags.Instance | BindingFlags.NonPublic );
        /// <summary>
        /// Makes sure the toolbars are requested only the first time this instance becomes the
        /// active document.
        /// </summary>
        private bool                           m_toolbarVisibilityRequested = false;

        #endregion

        #region [    Constructor(s)    ]

        /// <summary>
        /// Every dependency except the mediator is checked here, and a null one stops construction.
        /// The undo adder is the one exported under the "ProjectUndoableActionAdder" contract name.
        /// </summary>
        [ImportingConstructor]
        public FilterBuilderViewModel( IMediator mediator
                                     , ITypeEditorSource typeEditorSource
                                     , ITypeSelector typeSelector
                                     , IFilterTester tester
                                     , [Import( "ProjectUndoableActionAdder", typeof( IUndoableActionAdder ) )] IUndoableActionAdder adder
                                     , IMessageBoxHelper helper
                                     , ICompositeFilterSource source
                                     )
            :
            base( mediator )
        {
            ArgumentValidator.CheckForNullReference( typeEditorSource, "typeEditorSource" );
            ArgumentValidator.CheckForNullReference( typeSelector, "typeSelector" );
            ArgumentValidator.CheckForNullReference( tester, "tester" );
            ArgumentValidator.CheckForNullReference( adder, "adder" );
            ArgumentValidator.CheckForNullReference( helper, "helper" );
            ArgumentValidator.CheckForNullReference( source, "source" );
            // Must run before TargetDataType is assigned, because that setter reads IsEmpty and
            // may clear Filters.
            CreateFiltersCollection();
            CreateCommands();
            // Fills BindingCollection with the Delete binding that the view attaches to the tree.
            CreateBindingCollection();

            //  Initialization
            TypeEditorSource = typeEditorSource;
            m_typeSelector   = typeSelector;
            m_tester         = tester;
            m_adder          = adder;
            m_helper         = helper;
            m_source         = source;
            // Trace: IsEmpty is still true, so the setter applies null straight away.
            // m_targetDataType is already null, so the reset block is skipped and only the "data
            // type not set" names are filled in.
            this.Title       = TextResources.Title_FilterBuilder;
            this.TargetDataType = null;
            // Wraps each node before the view uses it. The delegate is fixed here and has no
            // public setter.
            this.FilterNodeWrapper = n => new FilterNodeViewModelWrapper { FilterNode = n };
            this.AllowShowCompanionViewModelCommands = true;
        }

        /// <summary>
        /// Adds handlers so the builder drops its client when that client is removed or when the
        /// project changes, on top of the base class registrations.
        /// </summary>
        protected override void AcquireMediatorMessageHandlerInfo( MediatorRegistrar registrar )
        {
            base.AcquireMediatorMessageHandlerInfo( registrar );
            registrar.Add<object>( "LimitableRemoved", new Action<object>( LimitableRemoved ) );
            registrar.Add<SetCurrentProjectInfo>( "SetCurrentProject", new Action<SetCurrentProjectInfo>( SetCurrentProject ) );
        }

        #endregion

        #region [    Properties    ]

        /// <summary>
        /// Gets a value indicating whether the filter builder command
        /// bindings should be entangled with companion viewmodels.
        /// </summary>
        /// <value><c>true</c> if the command bindings should be
        /// entangled with companion viewmodels;<br/>
        /// otherwise <c>false</c>.</value>
        public bool AllowShowCompanionViewModelCommands { get; set; }

        /// <summary>
        /// Gets the type editor source.
        /// </summary>
        /// <value>A <see cref="ITypeEditorSource"/> to be used for editor type
        /// resolution.</value>
        public ITypeEditorSource TypeEditorSource { get; private set; }

        /// <summary>
        /// Gets or sets the type of data that filters accepted by the filterbuilder must match.
        /// </summary>
        /// <value>The target type of the filter.</value>
        public Type TargetDataType
        {
            // Trace with a non-empty tree and a change from int to string: the question is sent
            // with the change-type text, and only a Yes answer calls
            // SetTargetDataTypeWithoutPrompt. No, Cancel or no answer leaves the old type and tree
            // in place.
            get
            {
                return this.m_targetDataType;
            }
            set
            {
                Action<MessageBoxResult> changeAction = r =>
                {
                    if( r == MessageBoxResult.Yes )
                    {
                        this.SetTargetDataTypeWithoutPrompt( value );
                    }
                };

                // No question is needed when nothing would be lost or when the value is unchanged.
                // The second case still refreshes the two display names.
                if( this.IsEmpty || ( m_targetDataType == value ) )
                {
                    changeAction( MessageBoxResult.Yes );
                }
                else
                {
                    string caption = TextResources.MessageBox_Caption_FilterBuilder;
                    // A null value means the tree is about to be cleared, so it gets different
                    // question text from a switch to another type.
                    string text = ( value == null )
                                      ? TextResources.MessageBox_Text_ClearFilter
                                      : TextResources.MessageBox_Text_ChangeFilterType;

                    var msg = new MessageBoxMediatorMessage( caption, text, changeAction );
                    this.Mediator.NotifyColleagues( "MessageBox_Question_YesNoCancel", msg );
                }
            }
        }

        /// <summary>
        /// Applies a new target type without asking. The current tree is discarded, the client link
        /// is dropped, command states are re-queried, and companion views learn the new type. When
        /// the value is unchanged, only the display names are rebuilt.
        /// </summary>
        private void SetTargetDataTypeWithoutPrompt( Type value )
        {
            // set field first to prevent infinite loop
            if( this.m_targetDataType != value )
            {
                this.IsActive = true;
                this.DiscardExistingFilter();
                this.Filters.Clear();
                this.m_targetDataType = value;
                this.LimitableClient  = null;
                CommandManager.InvalidateRequerySuggested();
                // Must follow the field assignment, because SetCompanionFilters reads
                // TargetDataType for the message it sends.
                SetCompanionFilters();
            }

            // set derivatives
            string temp = ( value == null ) ? TextResources.FilterBuilder_DataTypeNotSet : value.GetUserFriendlyName( false, true );
            // The short name is wrapped in braces only when a type is set. For example a friendly
            // name Order becomes "{ Order }", while null shows the plain "not set" text.
            this.DataTypeName = ( value == null ) ? temp : String.Format( "{{ {0} }}", temp );
            this.NamespaceQualifiedDataTypeName = ( value == null ) ? TextResources.FilterBuilder_DataTypeNotSet : value.GetUserFriendlyName( true, true );
        }

        /// <summary>
        /// Only root entries that implement IDiscardable are told to discard. Nested nodes are
        /// reached only if a root's own Discard handles them.
        /// </summary>
        private void DiscardExistingFilter()
        {
            foreach( var filter in this.Filters.OfType<IDiscardable>() )
            {
                filter.Discard();
            }
        }

        /// <summary>
        /// Gets the name of the type of data that filters accepted by the filterbuilder must match.
        /// </summary>
        /// <value>The name of the target type of the filter.</value>
        public string DataTypeName
        {
            get
            {
                return this.m_dataTypeName;
            }
            private set
            {
                // Goes through SetProperty, as IsEmpty and NamespaceQualifiedDataTypeName do, so
                // the three properties are set the same way.
                this.SetProperty( ref this.m_dataTypeName, value, () => this.DataTypeName );
            }
        }

        /// <summary>
        /// Indicates whether the filterbuilder has any filter nodes.
        /// </summary>
        /// <value><c>true</c> if the filterbuilder has no filter nodes;<br/>
        /// otherwise <c>false</c>.</value>
        public bool IsEmpty
        {
            get
            {
                return this.m_isEmpty;
            }
            private set
            {
                this.SetProperty( ref this.m_isEmpty, value, () => this.IsEmpty );
            }
        }

        /// <summary>
        /// Gets the namespace qualified name of the type of data that filters accepted by the filterbuilder
        /// must match.
        /// </summary>
        /// <value>The namespace qualified name of the target type of the filter.</value>
        public string NamespaceQualifiedDataTypeName
        {
            get
            {
                return this.m_namespaceQualifiedDataTypeName;
            }
            private set
            {
                this.SetProperty( ref this.m_namespaceQualifiedDataTypeName, value, () => this.NamespaceQualifiedDataTypeName );
            }
        }

        #endregion

        #region [    Methods    ]

        /// <summary>
        /// Sets the current filterbuilder filter.
        /// </summary>
        /// <param name="filter">The filter to set.</param>
        /// <param name="clone">If <c>true</c> the filter is deep cloned prior to setting.</param>
        public bool SetFilterBuilderFilter( object filter, bool clone = false )
        {
            // Returns true only when the filter was accepted and placed in the tree. A null filter
            // clears the tree instead.
            bool result;

            if( filter == null )
            {
                result = this.SetFilter<object>( null );
            }
            else
            {
                // A failed clone calls the failure message callback. A null clone then makes
                // result false, so nothing is replaced.
                if( clone )
                {
                    filter = SerializationUtil.Clone( filter, () => this.ShowFailedFilterCloneMessage() );
                }

                result = ( filter != null );

                if( result )
                {
                    Type genericArgument;
                    var filterType = filter.GetType();

                    // IsFilter supplies the T of the filter's IFilter<T> shape. An object that
                    // fails the check is refused without any question.
                    if( filterType.IsFilter( out genericArgument ) )
                    {
                        // SetFilter<T> is closed over the filter's own generic argument, so the
                        // target type follows the filter rather than the current TargetDataType.
                        MethodInfo method = s_setFilterMethod.MakeGenericMethod( new Type[] { genericArgument } );
                        result = (bool)method.Invoke( this, new object[] { filter } );
                    }
                    else
                    {
                        result = false;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// result is captured by replaceAction. It is true on return only if the Yes callback has
        /// already run, either directly for an empty tree or synchronously inside NotifyColleagues.
        /// Otherwise the replacement can still happen later while the caller sees false.
        /// </summary>
        internal bool SetFilter<T>( IFilter<T> filter )
        {
            bool result = false;
            // The order matters: the old filter is discarded and the tree emptied first, and then
            // a null filter stops here, leaving TargetDataType unchanged. A non-null filter sets
            // the type, builds its subtree and becomes the only, selected root.
            Action<MessageBoxResult> replaceAction = r =>
            {
                if( r == MessageBoxResult.Yes )
                {
                    result = true;
                    this.DiscardExistingFilter();
                    this.Filters.Clear();

                    if( filter == null )
                    {
                        return;
                    }

                    this.SetTargetDataTypeWithoutPrompt( typeof( T ) );
                    var filterNode = CreateFilterNodeViewModel<T>( filter, null, this.Mediator, m_typeSelector );
                    filterNode.IsSelected = true;
                    this.Filters.Add( filterNode );
                }
            };

            if( this.IsEmpty )
            {
                replaceAction( MessageBoxResult.Yes );
            }
            else
            {
                string caption = TextResources.MessageBox_Caption_FilterBuilder;
                string text = TextResources.MessageBox_Text_ReplaceCurrentFilter;

                var msg = new MessageBoxMediatorMessage( caption, text, replaceAction );
                this.Mediator.NotifyColleagues( "MessageBox_Question_YesNoCancel", msg );
            }

            return result;
        }

        /// <summary>
        /// Builds a view model subtree for filter and attaches it under parent. Three cases are
        /// checked in order: any closed IFilterTest&lt;,&gt; interface on the runtime type, then
        /// IFilterGroup&lt;T&gt;, then a plain node. A filter that is both a test and a group
        /// therefore becomes a test node.
        /// </summary>
        internal static FilterNodeViewModel<T> CreateFilterNodeViewModel<T>( IFilter<T> filter, FilterGroupNodeViewModel<T> parent, IMediator mediator, ITypeSelector typeSelector )
        {
            FilterNodeViewModel<T> result;

            // GetGenericTypeDefinition turns each generic interface into its open form, so a
            // closed IFilterTest<Order, int> matches typeof(IFilterTest<,>).
            var filterInterfaces = filter.GetType().GetInterfaces()
                                                   .Where( i => i.IsGenericType )
                                                   .Select( i => i.GetGenericTypeDefinition() );

            if( filterInterfaces.Contains( typeof( IFilterTest<,> ) ) )
            {
                result = CreateFilterTestNodeViewModel( filter, parent );
            }
            else if( filter is IFilterGroup<T> )
            {
                result = CreateFilterGroupNodeViewModel( filter, parent, mediator, typeSelector );
            }
            else
            {
                result = new FilterNodeViewModel<T>( filter, parent );
            }

            // The node is attached here, not in the group factory. That is why the recursive calls
            // from CreateFilterGroupNodeViewModel fill each group's Children in the group's filter
            // order.
            if( parent != null )
            {
                parent.Children.Add( result );
            }

            return result;
        }

        private static FilterNodeViewModel<T> CreateFilterTestNodeViewModel<T>( IFilter<T> filter, FilterGroupNodeViewModel<T> parent )
        {
            // Reads both type arguments of the filter's IFilterTest<,> interface, for example T
            // and U in IFilterTest<Order, DateTime>, and passes them to
            // CreateFilterTestNodeViewModel2.
            Type[] genericArguments = filter.GetType().GetInterfaceGenericArguments( typeof( IFilterTest<,> ) );

            MethodInfo method = s_createTestNodeMethod.MakeGenericMethod( genericArguments );
            // The 'as' cast yields null if the created node is not a FilterNodeViewModel<T>.
            return method.Invoke( null, new object[] { filter, parent } ) as FilterNodeViewModel<T>;
        }

        private static FilterTestNodeViewModel<T, U> CreateFilterTestNodeViewModel2<T, U>( IFilterTest<T, U> filterTest, FilterGroupNodeViewModel<T> parent )
        {
            return new FilterTestNodeViewModel<T, U>( filterTest, parent );
        }

        /// <summary>
        /// Creates the group node first, then recurses into each child filter with that node as
        /// parent, so nested groups are built depth first.
        /// </summary>
        private static FilterGroupNodeViewModel<T> CreateFilterGroupNodeViewModel<T>( IFilter<T> filter, FilterGroupNodeViewModel<T> parent, IMediator mediator, ITypeSelector typeSelector )
        {
            var group = filter as IFilterGroup<T>;
            var result = new FilterGroupNodeViewModel<T>( group, parent, mediator, typeSelector );

            foreach( var item in group.Filters )
            {
                CreateFilterNodeViewModel<T>( item, result, mediator, typeSelector );
            }

            return result;
        }

        private object CreateFilter( Type filterType )
        {
            return CreateFilter( filterType, this.TargetDataType, this.Mediator, this.m_typeSelector );
        }

        /// <summary>
        /// Decides how to instantiate filterType. Non-filters and types without a default
        /// constructor only raise a warning and return null. With no target type, any open type
        /// goes to the selector. With a target type, an open filter whose IFilter argument is its
        /// own type parameter is closed over that type. Closed types are instantiated as they are.
        /// </summary>
        internal static object CreateFilter( Type filterType, Type targetDataType, IMediator mediator, ITypeSelector typeSelector )
        {
            object result = null;
            Type genericArgument;

            if( filterType.IsFilter( out genericArgument ) && filterType.HasDefaultConstructor() )
            {
                if( targetDataType == null )
                {
                    // Without a target type an open definition cannot be closed automatically, so
                    // the user picks the concrete type.
                    if( ( genericArgument.IsGenericParameter ) || filterType.IsGenericTypeDefinition )
                    {
                        result = SelectFilterTypeAndCreateFilter( mediator, typeSelector, filterType, targetDataType );
                    }
                    else
                    {
                        result = CreateFilterInstance( filterType );
                    }
                }
                else if( genericArgument.IsGenericParameter )
                {
                    Type[] typeParameters = filterType.GetGenericArguments();

                    // Trace: for a hypothetical Equals<T> with target int, there is one parameter,
                    // so Equals<int> is created. For a two-parameter Compare<T, U>, the T matching
                    // the target is fixed and the selector asks only for U.
                    if( typeParameters.Length == 1 )
                    {
                        Type specificType = filterType.MakeGenericType( targetDataType );
                        result = CreateFilterInstance( specificType );
                    }
                    else
                    {
                        result = SelectFilterTypeAndCreateFilter( mediator, typeSelector, filterType, targetDataType, genericArgument.Name );
                    }
                }
                else if( filterType.IsGenericTypeDefinition )
                {
                    // Reached when the filter argument is built from type parameters without being
                    // one itself. No parameter is preset in that case.
                    result = SelectFilterTypeAndCreateFilter( mediator, typeSelector, filterType, targetDataType );
                }
                else
                {
                    result = CreateFilterInstance( filterType );
                }
            }
            else
            {
                var msg = new MessageBoxMediatorMessage( TextResources.MessageBox_Caption_IncompatibleFilterType
                                                       , TextResources.MessageBox_Text_IncompatibleFilterType );
                mediator.NotifyColleagues<IMessageBoxMediatorMessage>( "MessageBox_Warning_Ok", msg );
            }

            return result;
        }

        /// <summary>
        /// Asks the selector for a closed type, optionally with one named parameter preset to the
        /// target type. The chosen type then goes back through CreateFilter, so it faces the same
        /// compatibility checks. A null choice returns null without a warning.
        /// </summary>
        private static object SelectFilterTypeAndCreateFilter( IMediator mediator, ITypeSelector typeSelector, Type genericTypeDefinition, Type targetDataType, string fixedGenericParameterName = null )
        {
            FixedGenericParameterInfo[] excludedTypes;

            if( fixedGenericParameterName != null )
            {
                var excluded = new FixedGenericParameterInfo
                {
                    GenericParameterName    = fixedGenericParameterName,
                    PresetType              = targetDataType
                };

                excludedTypes = new FixedGenericParameterInfo[] { excluded };
            }
            else
            {
                // An empty array, not null, means that no parameter is fixed.
                excludedTypes = new FixedGenericParameterInfo[ 0 ];
            }

            Type selectedFilter = typeSelector.SelectType( genericTypeDefinition, excludedTypes );
            return ( selectedFilter == null )
                       ? null
                       : FilterBuilderViewModel.CreateFilter( selectedFilter, targetDataType, mediator, typeSelector );
        }

        /// <summary>
        /// Relies on the HasDefaultConstructor check in CreateFilter. A closed generic made there
        /// must satisfy the parameter's constraints, or CreateInstance throws.
        /// </summary>
        private static object CreateFilterInstance( Type filterType )
        {
            return Activator.CreateInstance( filterType );
        }

        private void CreateFiltersCollection()
        {
            this.m_filters = new ObservableCollection<object>();
            // IsEmpty is recomputed on every change, including Clear, so the prompting logic
            // always sees the current count.
            this.m_filters.CollectionChanged +=
                ( s, e ) => this.IsEmpty = this.m_filters.Count == 0;
        }

        /// <summary>
        /// Gets the hierarchy of filter nodes currently owned by the filterbuilder.
        /// </summary>
        /// <value>A collection of filter nodes.</value>
        public ObservableCollection<object> Filters
        {
            get
            {
                return this.m_filters;
            }
        }

        private void CreateCommands()
        {
            this.ShowFilterTrayCommand = new RelayCommand( ShowFilterTrayCommandExecuted );
            this.ShowCompositeFilterCacheCommand = new RelayCommand( ShowCompositeFilterCacheCommandExecuted );
            this.DragOverCanvasCommand = new SimpleCommand<object, EventToCommandArgs>( DragOverCanvasCommandExecuted );
            this.DropCanvasCommand = new SimpleCommand<object, EventToCommandArgs>( DropCanvasCommandExecuted );
            this.SelectedItemChangedCommand = new SimpleCommand<object, EventToCommandArgs>( SelectedItemChangedCommandExecuted );
        }

        public ICommand ShowFilterTrayCommand { get; private set; }

        /// <summary>
        /// Only posts the request. Whoever handles "ShowFilterTray" decides what is shown.
        /// </summary>
        private void ShowFilterTrayCommandExecuted( object param )
        {
            this.Mediator.NotifyColleagues( "ShowFilterTray", (object)null );
        }

        public ICommand ShowCompositeFilterCacheCommand { get; private set; }

        private void ShowCompositeFilterCacheCommandExecuted( object param )
        {
            this.Mediator.NotifyColleagues( "ShowCompositeFilterCache", (object)null );
        }

        public ICommand DragOverCanvasCommand { get; private set; }

        /// <summary>
        /// Only sets drag feedback. Filter templates show Move and cached composite filters show
        /// Copy when their filter passes IsFilter. Marking the event handled stops other handlers
        /// from overriding the effect, and focus is asked for the tree.
        /// </summary>
        private void DragOverCanvasCommandExecuted( EventToCommandArgs args )
        {
            var e = args.EventArgs as DragEventArgs;
            object filterTemplate = e.Data.GetData( typeof( FilterTemplateViewModel ) );
            var cvm = e.Data.GetData( typeof( CompositeFilterViewModel ) ) as CompositeFilterViewModel;

            if( filterTemplate != null )
            {
                e.Effects = DragDropEffects.Move;
            }
            else if( cvm != null )
            {
                Type _;
                object thisFilter = cvm.Filter;
                // The discard variable only satisfies IsFilter's out parameter. The generic
                // argument is not needed for feedback.
                e.Effects = ( thisFilter.GetType().IsFilter( out _ ) ) ? DragDropEffects.Copy : DragDropEffects.None;
            }
            else
            {
                e.Effects = DragDropEffects.None;
            }

            e.Handled = true;
            this.OnFocusRequested();
        }

        /// <summary>
        /// Tells companion view models of the same owner which data type the builder now uses.
        /// </summary>
        private void SetCompanionFilters()
        {
            var fiz = new FilterBuilderInfo { Owner = this.Owner, TargetDataType = this.TargetDataType };
            this.Mediator.NotifyColleagues( "SetFilterBuilderDataType", fiz );
        }

        public ICommand DropCanvasCommand { get; private set; }

        /// <summary>
        /// A drop always targets the whole builder: a template creates a new filter, and a
        /// composite filter is cloned. Either one then replaces the current tree through
        /// SetFilterBuilderFilter, so the usual replace question applies.
        /// </summary>
        private void DropCanvasCommandExecuted( EventToCommandArgs args )
        {
            var e = args.EventArgs as DragEventArgs;

            // The finally block marks the event handled on every exit, including the early returns
            // and any exception.
            try
            {
                object filterTemplate = e.Data.GetData( typeof( FilterTemplateViewModel ) );

                if( filterTemplate != null )
                {
                    var vm = (FilterTemplateViewModel)filterTemplate;
                    // Created against the current TargetDataType, so an open template is closed
                    // over that type when it can be.
                    object result = this.CreateFilter( vm.Type );

                    // No further clone is asked for, because the instance was just created.
                    bool created = ( result != null ) && this.SetFilterBuilderFilter( result, false );
                    e.Effects = ( created ) ? DragDropEffects.Move : DragDropEffects.None;
                    return;
                }

                object compositeFilter = e.Data.GetData( typeof( CompositeFilterViewModel ) );

                if( compositeFilter != null )
                {
                    var vm = (CompositeFilterViewModel)compositeFilter;
                    // The composite filter is cloned here, so the tree is built from the clone and
                    // not from vm.Filter itself.
                    object compositeFilterClone = SerializationUtil.Clone( vm.Filter
                                                                         , () => this.ShowFailedFilterCloneMessage() );

                    if( compositeFilterClone == null )
                    {
                        e.Effects = DragDropEffects.None;
                    }
                    else
                    {
                        bool succeeded = this.SetFilterBuilderFilter( compositeFilterClone, false );
                        e.Effects = ( succeeded ) ? DragDropEffects.Copy : DragDropEffects.None;
                    }

                    return;
                }

                e.Effects = DragDropEffects.None;
            }
            finally
            {
                e.Handled = true;
            }
        }

        public CommandBindingCollection BindingCollection { get; private set; }

        private void CreateBindingCollection()
        {
            var bindings = new CommandBindingCollection();

            bindings.Add
            (
                new CommandBinding
                (
                    ApplicationCommands.Delete,
                    this.DeleteSelectedItem,
                    this.CanDeleteSelectedItem
                )
            );

            this.BindingCollection = bindings;
        }

        /// <summary>
        /// Deletion needs a selected node with a parent, so the root node can never be deleted this
        /// way.
        /// </summary>
        private void CanDeleteSelectedItem( object _, CanExecuteRoutedEventArgs args )
        {
            var node = this.SelectedItem;
            args.CanExecute = ( node != null ) && ( node.Parent != null );
        }

        private void DeleteSelectedItem( object _, ExecutedRoutedEventArgs args )
        {
            var parent = this.SelectedItem?.Parent;

            if( parent != null )
            {
                // The node classes are generic over the data type, so DeleteFilterNode<T> is
                // closed with TargetDataType. That type must match the type argument of the
                // selected node and its parent.
                MethodInfo method = s_deleteFilterNodeMethod.MakeGenericMethod( this.TargetDataType );
                method.Invoke( this, new object[] { parent, this.SelectedItem } );
            }
        }

        /// <summary>
        /// The filter is removed from its group's model first and then from the view model
        /// children. The node is discarded only after it is detached, and focus then goes back to
        /// the tree.
        /// </summary>
        private void DeleteFilterNode<T>( FilterGroupNodeViewModel<T> parent, FilterNodeViewModel<T> child )
        {
            ( parent.Filter as IFilterGroup<T> ).Remove( child.Filter );
            parent.Children.Remove( child );
            child.Discard();
            this.OnFocusRequested();
        }

        public ICommand SelectedItemChangedCommand { get; private set; }

        private void SelectedItemChangedCommandExecuted( EventToCommandArgs args )
        {
            // A parameter that is not a TreeViewItemViewModel clears the selection, because the
            // 'as' cast gives null.
            this.SelectedItem = args.CommandParameter as TreeViewItemViewModel;
            this.UpdatePropertyGrid();
        }

        /// <summary>
        /// Exposes the selected node's filter object, not the node itself, wrapped in a one-element
        /// array. Returns null when nothing is selected.
        /// </summary>
        public override object[] GetSelectedObjects()
        {
            object result = this.GetSelectedFilterNodeFilter();
            if( result != null )
            {
                return new object[] { result };
            }
            else
            {
                return null;
            }
        }

        public TreeViewItemViewModel SelectedItem { get; private set; }

        /// <summary>
        /// Starts a new filter for a client. SetFilter&lt;T&gt;(null) empties the tree, asking
        /// first if it holds nodes. Only on a synchronous true result is the type set, with no
        /// second question because the tree is now empty, the client recorded and the workspace
        /// shown.
        /// </summary>
        public void AddFilter<T>( ILimitable<T> limitable )
        {
            if( ( limitable != null ) && this.SetFilter<T>( null ) )
            {
                this.TargetDataType = typeof( T );
                this.LimitableClient = limitable;
                this.Show();
            }
        }

        public void EditFilter<T>( ILimitable<T> limitable )
        {
            if( limitable != null )
            {
                bool cloneFailed;
                // The client's filter is cloned so the builder works on its own object. A null
                // filter clones to null, which just clears the tree.
                IFilter<T> clone = this.GetClone( limitable.Filter, out cloneFailed );

                if( cloneFailed )
                {
                    this.ShowFailedFilterCloneMessage();
                    return;
                }

                // The client is recorded only if SetFilter reports the replacement as done.
                if( this.SetFilter( clone ) )
                {
                    this.LimitableClient = limitable;
                    this.Show();
                }
            }
        }

        /// <summary>
        /// Records an undo entry holding the old filter and null before clearing the client's
        /// filter. Unlike UpdateClient, this needs no open builder and leaves the builder's tree as
        /// it is.
        /// </summary>
        public void ClearFilter<T>( ILimitable<T> limitable )
        {
            this.m_adder.TryAddUndoableAction<UpdateLimitableFilterUndoableAction<T>>
            (
                limitable,
                limitable.Filter,
                null
            );
            limitable.Filter = null;
            this.Mediator.NotifyColleagues( "RefreshPropertyGrid", (object)null );
        }

        public void SelectFilterType()
        {
            // A null result means no type was chosen and the current type stays. A chosen type
            // goes through the prompting TargetDataType setter.
            var type = m_typeSelector.SelectType();
            if( type != null )
            {
                this.TargetDataType = type;
            }
        }

        public bool HasSelectedNode
        {
            get
            {
                return !( this.SelectedItem == null );
            }
        }

        /// <summary>
        /// Trace: a selected node at index 0 of three children in a nested group, with a group at
        /// index 2, gives Defer | Demote | Promote but not Advance. The root has no parent and gets
        /// None.
        /// </summary>
        public NodeMoveOperations SelectedItemMoveOperations
        {
            get
            {
                var result = NodeMoveOperations.None;
                var thisChild = this.SelectedItem;

                if( thisChild != null )
                {
                    var parent = thisChild.Parent;

                    if( parent != null )
                    {
                        int index = parent.GetChildIndex( thisChild );

                        if( index > 0 )
                        {
                            result |= NodeMoveOperations.Advance;
                        }

                        if( index < ( parent.ChildCount - 1 ) )
                        {
                            result |= NodeMoveOperations.Defer;

                            // Demote is offered only together with Defer, because a later group
                            // sibling can exist only when the node is not last.
                            if( this.HasSubsequentFilterGroupNodeSibling( thisChild, parent ) )
                            {
                                result |= NodeMoveOperations.Demote;
                            }
                        }

                        if( parent.Parent != null )
                        {
                            result |= NodeMoveOperations.Promote;
                        }
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Nothing happens when no node is selected.
        /// </summary>
        public void AddSelectedItemToCache()
        {
            var thisChild = this.SelectedItem;

            if( thisChild != null )
            {
                FilterNodeViewModelHelper.AddCompositeFilterToCache( thisChild, m_source, m_helper );
            }
        }

        public void Clear()
        {
            // The tree reset may wait for an answer, but the client link is dropped at once
            // whatever the answer turns out to be.
            this.TargetDataType = null;
            this.LimitableClient = null;
        }

        public object LimitableClient { get; private set; }

        /// <summary>
        /// Does nothing until a target type is set. Otherwise UpdateClientFilter&lt;T&gt; is closed
        /// over that type so the client can be cast to ILimitable&lt;T&gt;.
        /// </summary>
        public void UpdateClient()
        {
            Type targetType = this.TargetDataType;
            if( targetType != null )
            {
                var method = s_updateClientFilterMethod.MakeGenericMethod( targetType );
                method.Invoke( this, null );
            }
        }

        public void TestSelectedFilterNode()
        {
            // May be null when nothing is selected. The tester receives it as is.
            object filter = this.GetSelectedFilterNodeFilter();
            m_tester.TestFilter( filter );
        }

        /// <summary>
        /// Continues when at least one requested flag is allowed right now. Each set flag then runs
        /// in the fixed order Advance, Defer, Promote, Demote against the same node. Focus is
        /// requested on each pass of the loop, whether or not that flag ran.
        /// </summary>
        public void MoveSelectedItem( NodeMoveOperations operation )
        {
            var thisChild = this.SelectedItem;

            if( ( thisChild == null ) || ( ( this.SelectedItemMoveOperations & operation ) == 0 ) )
            {
                return;
            }

            var method = s_moveFilterNodeMethod.MakeGenericMethod( this.TargetDataType );
            var allowedOps = new NodeMoveOperations[]
                             {
                                NodeMoveOperations.Advance,
                                NodeMoveOperations.Defer,
                                NodeMoveOperations.Promote,
                                NodeMoveOperations.Demote
                             };

            foreach( NodeMoveOperations thisOp in allowedOps )
            {
                if( ( operation & thisOp ) != 0 )
                {
                    method.Invoke( this, new object[] { thisChild, thisOp } );
                }

                this.OnFocusRequested();
            }
        }

        /// <summary>
        /// failed stays false for a null filter, so a missing client filter is not treated as a
        /// clone failure.
        /// </summary>
        private IFilter<T> GetClone<T>( IFilter<T> filter, out bool failed )
        {
            failed = false;
            return ( filter != null ) ? SerializationUtil.Clone( filter, out failed ) : null;
        }

        /// <summary>
        /// Mediator messages go out only on a real change of state. They carry this instance when
        /// it becomes active and null when it stops being active, so listeners can clear their
        /// reference.
        /// </summary>
        public override bool IsActiveDocument
        {
            get
            {
                return base.IsActiveDocument;
            }
            set
            {
                bool currentlyActive = base.IsActiveDocument;
                base.IsActiveDocument = value;

                if( base.IsActiveDocument != currentlyActive )
                {
                    var message = value ? this : (FilterBuilderViewModel)null;
                    this.Mediator.NotifyColleagues( "SetActiveFilterEditor", message );
                    this.Mediator.NotifyColleagues( "SetActiveFilterBuilder", message );
                    this.Mediator.NotifyColleagues( "SetActiveNodeHierarchy", message );

                    // Requested once per instance, the first time it becomes active. Later
                    // activations do not request the toolbars again.
                    if( value && !m_toolbarVisibilityRequested )
                    {
                        m_toolbarVisibilityRequested = true;
                        ShowToolbars( "FilterBuilderToolbar", "NodeHierarchyToolbar" );
                    }
                }
            }
        }

        /// <summary>
        /// Bridges untyped tree items to the generic search below. With no target type set, the
        /// answer is always false.
        /// </summary>
        private bool HasSubsequentFilterGroupNodeSibling( TreeViewItemViewModel child, TreeViewItemViewModel parent )
        {
            Type type = this.TargetDataType;
            return ( type == null )
                       ? false
                       : s_getSubsequentFilterGroupNodeSiblingMethod.MakeGenericMethod( type ).Invoke( this, new object[] { child, parent } ) != null;
        }

        /// <summary>
        /// Walks the parent's items in order and returns the first group node after child. It
        /// returns null when child is last, when only plain nodes follow, or when child is not
        /// found.
        /// </summary>
        private FilterGroupNodeViewModel<T> GetSubsequentFilterGroupNodeSibling<T>( FilterNodeViewModel<T> child, FilterGroupNodeViewModel<T> parent )
        {
            bool foundChild = false;

            foreach( object thisChild in parent )
            {
                if( foundChild )
                {
                    if( thisChild is FilterGroupNodeViewModel<T> )
                    {
                        return thisChild as FilterGroupNodeViewModel<T>;
                    }
                }
                else if( thisChild == child )
                {
                    foundChild = true;
                }
            }

            return null;
        }

        /// <summary>
        /// Each move changes the filter model and the view model in parallel, so the tree and the
        /// filter stay in the same order. The original index is read from the model group.
        /// </summary>
        private void MoveFilterNode<T>( FilterNodeViewModel<T> filterNode, NodeMoveOperations action )
        {
            var filter = filterNode.Filter;
            var parent = filterNode.Parent as FilterGroupNodeViewModel<T>;
            var parentFilter = parent.Filter as IFilterGroup<T>;
            int originalIndex = parentFilter.IndexOf( filter );

            switch( action )
            {
            case NodeMoveOperations.Advance:
                // Advance and Defer move by one place. MoveSelectedItem lets them run only when
                // SelectedItemMoveOperations shows a neighbour exists on that side.
                parentFilter.Move( filter, originalIndex - 1 );
                parent.RepositionAt( filterNode, originalIndex - 1 );
                break;

            case NodeMoveOperations.Defer:
                parentFilter.Move( filter, originalIndex + 1 );
                parent.RepositionAt( filterNode, originalIndex + 1 );
                break;

            case NodeMoveOperations.Promote:
                FilterGroupNodeViewModel<T> newParent = ( parent != null ) ? ( parent.Parent as FilterGroupNodeViewModel<T> ) : null;
                if( newParent == null )
                {
                    break;
                }

                var newParentFilter = newParent.Filter as IFilterGroup<T>;
                // The promoted filter is placed at the index the old parent group holds in the
                // grandparent group.
                int newIndex = newParentFilter.IndexOf( parentFilter );

                parentFilter.Move( filter, newParentFilter, newIndex );
                filterNode.MoveToGroup( newParent );
                newParent.RepositionAt( filterNode, newIndex );
                break;

            case NodeMoveOperations.Demote:
                // Demote moves the node into the next group sibling, as that group's first child
                // at index 0.
                FilterGroupNodeViewModel<T> sibling = this.GetSubsequentFilterGroupNodeSibling( filterNode, parent );
                if( sibling == null )
                {
                    break;
                }

                var newFilter = sibling.Filter as IFilterGroup<T>;
                parentFilter.Move( filter, newFilter, 0 );
                filterNode.MoveToGroup( sibling );
                sibling.RepositionAt( filterNode, 0 );
                break;
            }
        }

        private object GetSelectedFilterNodeFilter()
        {
            return this.GetFilterForNode( this.SelectedItem );
        }

        /// <summary>
        /// Nodes are generic over the data type, so their Filter property is read by reflection.
        /// The node's type must expose a public Filter property.
        /// </summary>
        private object GetFilterForNode( object node )
        {
            if( node == null )
            {
                return null;
            }

            PropertyInfo fiz = node.GetType().GetProperty( "Filter" );
            return fiz.GetValue( node, null );
        }

        /// <summary>
        /// Runs only when the client implements ILimitable&lt;T&gt; for the current target type. An
        /// empty builder clones to null, so the client's filter is then set to null. An undo entry
        /// with the old and new filter is recorded before the assignment.
        /// </summary>
        private void UpdateClientFilter<T>()
        {
            var limitable = this.LimitableClient as ILimitable<T>;
            if( limitable != null )
            {
                bool cloneFailed;
                var newFilter = this.GetRootFilterClone( out cloneFailed ) as IFilter<T>;

                // The client keeps its current filter when cloning fails.
                if( cloneFailed )
                {
                    this.ShowFailedFilterCloneMessage();
                    return;
                }

                this.m_adder.TryAddUndoableAction<UpdateLimitableFilterUndoableAction<T>>
                (
                    limitable,
                    limitable.Filter,
                    newFilter
                );

                limitable.Filter = newFilter;
                this.ShowClientFilterUpdatedMessage();
            }
        }

        /// <summary>
        /// Clones the filter of the single root node, so the caller gets an object separate from
        /// the tree being edited. An empty tree returns null with failed set to false.
        /// </summary>
        public object GetRootFilterClone( out bool failed )
        {
            object root = ( this.Filters.Count == 0 ) ? null : this.Filters[ 0 ];
            if( root == null )
            {
                failed = false;
                return null;
            }

            object rootFilter = this.GetFilterForNode( root );
            return SerializationUtil.Clone( rootFilter, out failed );
        }

        private void ShowClientFilterUpdatedMessage()
        {
            m_helper.ShowClientFilterUpdatedMessage( TextResources.MessageBox_Caption_FilterBuilder );
        }

        private void ShowFailedFilterCloneMessage()
        {
            m_helper.ShowFailedFilterCloneMessage( TextResources.MessageBox_Caption_FilterBuilder );
        }

        #endregion

        #region[     IFocusService    ]

        public event Action<IFocusService, string> FocusRequested;

        /// <summary>
        /// Copies the event to a local first, so a handler removed between the null check and the
        /// call does not cause a null invocation. "TreeView" names the control that should take
        /// focus.
        /// </summary>
        protected void OnFocusRequested()
        {
            var ev = this.FocusRequested;

            if( ev != null )
            {
                ev( this, "TreeView" );
            }
        }

        #endregion

        #region IMediator Message Handlers

        /// <summary>
        /// Compared by reference, so only the exact client object being edited is dropped.
        /// </summary>
        private void LimitableRemoved( object limitable )
        {
            if( limitable == this.LimitableClient )
            {
                this.LimitableClient = null;
            }
        }

        /// <summary>
        /// Whatever project info arrives, the client is dropped, because it belonged to the
        /// previous project.
        /// </summary>
        private void SetCurrentProject( SetCurrentProjectInfo info )
        {
            this.LimitableClient = null;
        }

        #endregion

        public Func<object, object> FilterNodeWrapper { get; private set; }
    }
}
