/*
 * Toolbar view model that holds the available tools and decides which one is active. Its tools are
 * every imported ITool that is also an IToolbarTool, shown through a view sorted by Sequence with
 * the highest first. The active tool is the overriding tool if one is set and otherwise the
 * selected tool, wrapped around the modifier's output when a modifier exists. Each change of
 * active tool is broadcast as SetActiveTool. A change of selection, a change of override, the
 * SetCurrentProject message or the UpdateActiveTool message all recompute it.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Data;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.ViewModel.Reference;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ExportViewModel("DALLETRA.ViewModel.ToolsViewModel")]
    internal sealed class ToolsViewModel : ToolbarViewModel
    {
        private IToolModifier m_toolModifier;
        private ToolViewModel m_selectedTool;
        private ToolViewModel m_overridingTool;
        private ToolViewModel m_activeTool;
        /// <summary>
        /// Backing list for the Tools view; it is cleared and refilled each time the imported tools
        /// change.
        /// </summary>
        private ObservableCollection<ToolViewModel> m_tools =
            new ObservableCollection<ToolViewModel>();

        [ImportingConstructor]
        public ToolsViewModel(IToolModifier toolModifier, IMediator mediator, IToolbarStatePersister persister)
            : base(mediator, persister)
        {
            m_toolModifier = toolModifier;

            this.CreateToolsView();
        }

        protected override void AcquireMediatorMessageHandlerInfo(MvvmCore.MediatorRegistrar registrar)
        {
            base.AcquireMediatorMessageHandlerInfo(registrar);

            // Both messages only trigger a recompute of the active tool, and their payloads are
            // ignored.
            registrar.Add<Object>("UpdateActiveTool", this.UpdateActiveTool);
            registrar.Add<SetCurrentProjectInfo>("SetCurrentProject", this.UpdateActiveTool);
            registrar.Add<ITool>("SetOverridingTool", this.SetOverridingTool);
        }

        protected override String ToolbarKey
        {
            get
            {
                return ("ToolsToolbar");
            }
        }

        [ImportMany(AllowRecomposition = true)]
        public ITool[] CoreTools
        {
            set
            {
                // Recomposition may hand in null, which is treated as having no tools.
                value = value ?? new ITool[0];

                // The selection is saved before the list is rebuilt so it can be restored if it is
                // still present.
                ToolViewModel selectedTool = this.SelectedTool;

                m_tools.Clear();

                foreach (IToolbarTool tool in value.OfType<IToolbarTool>())
                {
                    ToolViewModel viewModel = new ToolViewModel(tool);
                    
                    m_tools.Add(viewModel);
                }

                // If the previous selection is found in the rebuilt list it is reassigned;
                // otherwise the first item in sort order is selected.
                if (m_tools.Contains(selectedTool))
                {
                    this.SelectedTool = selectedTool;
                }
                else
                {
                    this.SelectFirstTool();
                    // This is called explicitly because the assignment in SelectFirstTool triggers
                    // an update only on a change, for example not when the selection stays null
                    // with an empty list.
                    this.UpdateActiveTool();
                }
            }
        }

        private void SelectFirstTool()
        {
            // MoveCurrentToFirst works on the sorted view, so the tool with the highest Sequence
            // is chosen; with no tools, CurrentItem is null and the selection becomes null.
            this.Tools.MoveCurrentToFirst();

            this.SelectedTool = (this.Tools.CurrentItem as ToolViewModel);
        }

        private void CreateToolsView()
        {
            CollectionViewSource source = new CollectionViewSource();

            source.Source = m_tools;
            // Descending order puts a tool with Sequence 5 before one with Sequence 2.
            source.SortDescriptions.Add(new SortDescription("Sequence", ListSortDirection.Descending));
            
            this.Tools = source.View;
        }

        public ICollectionView Tools
        {
            get;
            private set;
        }

        public ToolViewModel SelectedTool
        {
            get
            {
                return (m_selectedTool);
            }

            set
            {
                // Null clears the selection; any other value must already be in the Tools view, or
                // an InvalidOperationException is thrown.
                if ((value != null) && (!this.Tools.Contains(value)))
                {
                    throw new InvalidOperationException
                    (
                        "The supplied value does not belong to the collection"
                    );
                }

                Boolean condition = SetProperty<ToolViewModel>(ref m_selectedTool, value, () => SelectedTool);

                if (condition)
                {
                    this.UpdateActiveTool();
                }
            }
        }

        public ToolViewModel OverridingTool
        {
            get
            {
                return (m_overridingTool);
            }

            set
            {
                Boolean condition = SetProperty<ToolViewModel>(ref m_overridingTool, value, () => OverridingTool);

                if (condition)
                {
                    this.UpdateActiveTool();
                }
            }
        }

        public ToolViewModel ActiveTool
        {
            get
            {
                return (m_activeTool);
            }

            private set
            {
                Boolean condition = SetProperty<ToolViewModel>(ref m_activeTool, value, () => ActiveTool);

                if (condition)
                {
                    this.AnnounceActiveTool();
                }
            }
        }

        private void UpdateActiveTool(Object param)
        {
            this.UpdateActiveTool();
        }

        public void UpdateActiveTool()
        {
            // An overriding tool always takes precedence over the selected one.
            ToolViewModel viewModel = this.OverridingTool ?? this.SelectedTool;

            if ((viewModel != null) && (m_toolModifier != null))
            {
                // With a modifier present, the active tool is a new wrapper around the modified
                // tool rather than the selected instance itself.
                viewModel = new ToolViewModel(m_toolModifier.GetModifiedTool(viewModel.Tool));
            }

            this.ActiveTool = viewModel;
        }

        private void SetOverridingTool(ITool tool)
        {
            if (tool == null)
            {
                this.OverridingTool = null;
            }
            else
            {
                // The override is a new wrapper that is not part of Tools, so it is kept in its
                // own property and never goes through the SelectedTool membership check.
                ToolViewModel viewModel = new ToolViewModel(tool);

                this.OverridingTool = viewModel;
            }
        }

        public void AnnounceActiveTool()
        {
            ToolViewModel activeTool = this.ActiveTool;
            // A null active tool is announced as null, so listeners learn that no tool is active.
            ITool tool = (activeTool == null ? null : activeTool.Tool);

            base.Mediator.NotifyColleagues<ITool>("SetActiveTool", tool);
        }
    }
}
