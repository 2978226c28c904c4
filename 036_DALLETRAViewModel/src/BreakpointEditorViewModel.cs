/*
 * Drives a dialog that edits the list of interrupt behaviours held by a composite pause behaviour.
 * Setting BehaviourViewModel copies the composite's behaviours into a working collection of item
 * view models. Mediator messages then add instances built from templates or remove items, and
 * these additions and removals stay in the working collection until Proceed clears the composite
 * and refills it. Choosing an item publishes this object as the property grid's selection source.
 * Property changes on any item, or a PropertyValueChanged message for the breakpoint editor, ask
 * the grid to refresh.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reflection;
using System.Windows.Data;
using Cinch;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.Extensions;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.TransformFramework.InterruptBehaviours;
using DALLETRA.TransformFramework.Server;
using DALLETRA.ViewModel.Reference;
using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.Common;

namespace DALLETRA.ViewModel
{
    /// <summary>
    /// NonShared creation gives each import its own instance, so each dialog has its own working
    /// collection and selection.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ExportViewModel("DALLETRA.ViewModel.BreakpointEditorViewModel")]
    internal sealed class BreakpointEditorViewModel : DialogViewModelBase, ISelectedObjectsProvider
    {
        /// <summary>
        /// Turns open generic template types into closed types before they are instantiated.
        /// </summary>
        private ITypeSelector m_typeSelector;
        /// <summary>
        /// Working list kept in insertion order, which Proceed writes back; IncludedBehaviours only
        /// displays it sorted.
        /// </summary>
        private ObservableCollection<IInterruptBehaviourViewModel> m_includedBehaviours;

        private CompositePauseBehaviourViewModel m_behaviourViewModel;
        private InterruptBehaviourTemplateViewModel m_selectedTemplate;
        private IInterruptBehaviourViewModel m_selectedBehaviour;

        [ImportingConstructor]
        public BreakpointEditorViewModel(IViewAwareStatus status, IMediator mediator, ITypeSource<InterruptBehaviourTemplateViewModel> source, ITypeSelector typeSelector) : base(status, mediator)
        {
            ArgumentValidator.CheckForNullReference(source, "source");
            ArgumentValidator.CheckForNullReference(typeSelector, "typeSelector");

            CreateTemplatesView(source);
            // The collection must exist before its view is built, because the view wraps this
            // exact instance and tracks its changes.
            m_includedBehaviours = new ObservableCollection<IInterruptBehaviourViewModel>();
            CreateIncludedBehavioursView(m_includedBehaviours);
            m_typeSelector = typeSelector;
        }

        #region IMediatorMessageHandler Implementation

        protected override void AcquireMediatorMessageHandlerInfo(MediatorRegistrar registrar)
        {
            base.AcquireMediatorMessageHandlerInfo(registrar);
            // Each PropertyValueChanged message carries an owner, and Refresh ignores any owner
            // other than the breakpoint editor.
            registrar.Add<object>("PropertyValueChanged", Refresh);
            registrar.Add<InterruptBehaviourTemplateViewModel>("IncludeInterruptBehaviour", IncludeInterruptBehaviour);
            registrar.Add<IInterruptBehaviourViewModel>("ExcludeInterruptBehaviour", ExcludeInterruptBehaviour);
        }

        #endregion IMediatorMessageHandler Implementation

        #region Templates Property

        #region BehaviourTemplates Property

        private void CreateTemplatesView(ITypeSource<InterruptBehaviourTemplateViewModel> source)
        {
            var collectionViewSource = new CollectionViewSource {Source = source.Items};
            // The sort applies to the view only, so the source keeps its own order; templates
            // named Log, Count and Hit display as Count, Hit, Log.
            collectionViewSource.SortDescriptions.Add(new SortDescription("TemplateName", ListSortDirection.Ascending));
            BehaviourTemplates = collectionViewSource.View;
        }

        public ICollectionView BehaviourTemplates
        {
            get;
            private set;
        }

        #endregion BehaviourTemplates Property

        #region IncludedBehaviours Property

        private void CreateIncludedBehavioursView(ObservableCollection<IInterruptBehaviourViewModel> source)
        {
            var collectionViewSource = new CollectionViewSource { Source = source };
            collectionViewSource.SortDescriptions.Add(new SortDescription("DisplayName", ListSortDirection.Ascending));
            IncludedBehaviours = collectionViewSource.View;
        }

        public ICollectionView IncludedBehaviours
        {
            get;
            private set;
        }

        #endregion IncludedBehaviours Property

        #region BehaviourViewModel Property

        public CompositePauseBehaviourViewModel BehaviourViewModel
        {
            get { return m_behaviourViewModel; }
            set
            {
                // InitialiseView runs only when SetProperty returns true, and it replaces the
                // working list with the new composite's behaviours.
                if (SetProperty(ref m_behaviourViewModel, value, () => BehaviourViewModel))
                {
                    InitialiseView(value.InterruptBehaviour);
                }
            }
        }

        private void InitialiseView(CompositePauseBehaviour behaviour)
        {
            // Clearing first means a newly assigned composite replaces the items already listed
            // rather than appending to them.
            m_includedBehaviours.Clear();

            foreach (IInterruptBehaviour interruptBehaviour in behaviour.Behaviours)
            {
                string displayName = GetDisplayName(interruptBehaviour);
                CreateAndAddInterruptBehaviourViewModel(interruptBehaviour, displayName);
            }
        }

        private string GetDisplayName(IInterruptBehaviour behaviour)
        {
            Type type = behaviour.GetType();
            // The attribute is read from the concrete runtime type with inherit set to false, so
            // an attribute declared only on a base class is ignored.
            InterruptBehaviourAttribute attribute = type.GetCustomAttributes<InterruptBehaviourAttribute>(false).FirstOrDefault();
            var displayName = attribute == null ? null : attribute.DisplayName;

            // Falls back when the attribute is missing or its DisplayName is null or empty; a type
            // without the attribute shows the name GetUserFriendlyName gives for it.
            ValidateDisplayName(ref displayName, type);

            return displayName;
        }

        private static void ValidateDisplayName(ref string displayName, Type adornedType)
        {
            if (string.IsNullOrEmpty(displayName))
            {
                displayName = adornedType.GetUserFriendlyName(false);
            }
        }

        #endregion BehaviourViewModel Property

        #region SelectedTemplate Property

        public InterruptBehaviourTemplateViewModel SelectedTemplate
        {
            get { return m_selectedTemplate; }
            set
            {
                if (SetProperty(ref m_selectedTemplate, value, () => SelectedTemplate))
                {
                    // SelectedTemplateDescription is derived from SelectedTemplate and has no
                    // setter, so its change notification is raised here.
                    OnPropertyChanged(() => SelectedTemplateDescription);
                }
            }
        }
        
        public string SelectedTemplateDescription
        {
            get
            {
                InterruptBehaviourTemplateViewModel viewModel = SelectedTemplate;
                return viewModel == null ? null : viewModel.Description;
            }
        }

        #endregion SelectedTemplate Property

        #region Get

        private void IncludeInterruptBehaviour(InterruptBehaviourTemplateViewModel viewModel)
        {
            var type = viewModel.Type;

            // An open generic template type cannot be instantiated, so the selector is asked for a
            // closed type, with no parameters fixed in advance.
            if (type.IsGenericTypeDefinition)
            {
                type = m_typeSelector.SelectType(type, new FixedGenericParameterInfo[0]);
            }

            // A null result from the selector adds nothing.
            if (type != null)
            {
                // New items take the template's name as their display name. Items loaded from the
                // composite use the attribute or type name instead.
                CreateType(type, viewModel.TemplateName);
            }
        }

        private void ExcludeInterruptBehaviour(IInterruptBehaviourViewModel viewModel)
        {
            // Unhooking the handler stops a removed item from still triggering property grid
            // refreshes. Discard runs only for items that implement IDiscardable.
            m_includedBehaviours.Remove(viewModel);
            viewModel.PropertyChanged -= InterruptBehaviourViewModel_PropertyChanged;
            if (viewModel is IDiscardable)
            {
                ((IDiscardable)viewModel).Discard();
            }
        }

        private void CreateType(Type type, string displayName)
        {
            // The type needs a public parameterless constructor and must implement
            // IInterruptBehaviour; otherwise the creation or the cast throws.
            var instance = (IInterruptBehaviour)Activator.CreateInstance(type);
            IInterruptBehaviourViewModel behaviourViewModel = CreateAndAddInterruptBehaviourViewModel(instance, displayName);
            // Making the new item SelectedBehaviour points the property grid at it straight away.
            behaviourViewModel.IsSelected = true;
            SelectedBehaviour = behaviourViewModel;
        }

        private IInterruptBehaviourViewModel CreateAndAddInterruptBehaviourViewModel(IInterruptBehaviour behaviour, string displayName)
        {
            var viewModel = new InterruptBehaviourViewModel(behaviour, displayName, Mediator);
            // Any property change on an item requests a grid refresh. ExcludeInterruptBehaviour
            // removes this subscription.
            viewModel.PropertyChanged += InterruptBehaviourViewModel_PropertyChanged;
            m_includedBehaviours.Add(viewModel);
            return viewModel;
        }

        private void InterruptBehaviourViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RefreshPropertyGrid();
        }

        #endregion Get

        #region SelectedBehaviour Property

        public IInterruptBehaviourViewModel SelectedBehaviour
        {
            get { return m_selectedBehaviour; }
            set
            {
                if (SetProperty(ref m_selectedBehaviour, value, () => SelectedBehaviour))
                {
                    // The message names the breakpoint editor as owner and passes this object,
                    // whose GetSelectedObjects supplies the grid's objects.
                    var info = new WorkspaceOwnerInfo<ISelectedObjectsProvider>
                    {
                        Owner = WorkspaceOwners.BreakpointEditor,
                        Data = this
                    };
                    Mediator.NotifyColleagues("PropertyGridSelectionChanged", info);
                }
            }
        }

        #endregion SelectedBehaviour Property

        #endregion Templates Property

        #region ISelectedObjectsProvider Members

        public object[] GetSelectedObjects()
        {
            IInterruptBehaviourViewModel selected = SelectedBehaviour;

            // Returns null rather than an empty array when nothing is selected. Otherwise it
            // returns one element: the underlying behaviour, not its view model.
            return selected == null ? null : new[] { selected.InterruptBehaviour };
        }

        #endregion ISelectedObjectsProvider Members

        #region IRefreshable Members

        private void Refresh(object owner)
        {
            // Because owner is typed object, this comparison is by reference, so only messages
            // that carry that same owner object are acted on.
            if (owner == WorkspaceOwners.BreakpointEditor)
            {
                RefreshPropertyGrid();
                // The selected item is refreshed after the grid; with no selection, nothing
                // further happens.
                UpdateSelectedBehaviour();
            }
        }

        private void RefreshPropertyGrid()
        {
            Mediator.NotifyColleagues("RefreshPropertyGrid", WorkspaceOwners.BreakpointEditor);
        }

        private void UpdateSelectedBehaviour()
        {
            IInterruptBehaviourViewModel behaviour = SelectedBehaviour;

            if (behaviour != null)
            {
                behaviour.Refresh();
            }
        }

        #endregion IRefreshable Members

        #region DialogWindowViewModelBase Overrides

        protected override void Proceed(object param = null)
        {
            base.Proceed(param);

            // Without a composite there is nothing to write back, and the working list is not
            // applied.
            CompositePauseBehaviour behaviour = BehaviourViewModel == null ? null : BehaviourViewModel.InterruptBehaviour;

            if (behaviour != null)
            {
                // The composite is refilled in insertion order, not display order. Starting from
                // [A, B], excluding A and including C yields [B, C].
                behaviour.Clear();

                foreach (var viewModel in m_includedBehaviours)
                {
                    behaviour.Add(viewModel.InterruptBehaviour);
                }
            }
        }

        #endregion DialogWindowViewModelBase Overrides
    }
}
