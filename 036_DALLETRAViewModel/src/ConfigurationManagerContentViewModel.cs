/*
 * Keeps a sorted, bindable list with one view model for each configurable item reported by the
 * monitor. The constructor builds a collection view with a custom sort over a synchronised
 * collection, fills the collection, then subscribes to the monitor's ConfigurableStateChanged.
 * Each notification reconciles the collection with the monitor by diff: view models for vanished
 * items are removed and discarded, and new ones are created for added items. Discarding
 * unsubscribes from the monitor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using C = DALLETRA.Configuration;
using System.ComponentModel.Composition;
using DALLETRA.MvvmCore;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.MvvmCore.Contracts;
using Resx = DALLETRA.Resources;
using DALLETRA.Common;

namespace DALLETRA.ViewModel
{
    [ExportViewModel("DALLETRA.ViewModel.ConfigurationManagerContentViewModel")]
    [System.ComponentModel.Composition.PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    internal sealed class ConfigurationManagerContentViewModel : WorkspaceViewModelBase
    {
        #region fields

        private IConfigurableMonitor m_monitor;
        private IConfigurableEditor m_editor;
        /// <summary>
        /// Backing collection; the bound ConfigurableItems view sorts it without reordering the
        /// collection itself.
        /// </summary>
        private SynchronisedObservableCollection<ConfigurableItemViewModel> m_configurableItems;

        #endregion

        #region ctors

        [ImportingConstructor]
        public ConfigurationManagerContentViewModel(IMediator mediator, IConfigurableMonitor monitor, IConfigurableEditor editor)
            :
            base(mediator)
        {
            ArgumentValidator.CheckForNullReference(monitor, "monitor");
            ArgumentValidator.CheckForNullReference(editor, "editor");

            m_monitor = monitor;
            m_editor = editor;

            this.Title = Resx.TextResources.Title_ConfigurationManager;

            m_configurableItems = new SynchronisedObservableCollection<ConfigurableItemViewModel>();
            // The view exists before the first fill, and the monitor is subscribed only
            // afterwards, so the initial items arrive through UpdateItems just as later ones do.
            this.ConfigurableItems = this.CreateView(m_configurableItems);
            this.UpdateItems();
            m_monitor.ConfigurableStateChanged += this.Monitor_ConfigurablesChanged;
        }

        private System.ComponentModel.ICollectionView CreateView(IEnumerable<ConfigurableItemViewModel> viewModels)
        {
            System.Windows.Data.CollectionViewSource source = new System.Windows.Data.CollectionViewSource();
            source.Source = viewModels;
            (source.View as System.Windows.Data.ListCollectionView).CustomSort = new ConfigurableItemViewModelSorter();
            return source.View;
        }

        #endregion

        #region properties

        public System.ComponentModel.ICollectionView ConfigurableItems { get; private set; }

        #endregion

        #region mediator

        protected override void AcquireMediatorMessageHandlerInfo(MediatorRegistrar registrar)
        {
            base.AcquireMediatorMessageHandlerInfo(registrar);
            registrar.Add<object>("ShowConfigurationManager", this.Show);
        }

        #endregion

        #region event handling

        private void Monitor_ConfigurablesChanged(object sender, EventArgs e)
        {
            this.UpdateItems();
        }

        #endregion

        private void UpdateItems()
        {
            // The diff works against a snapshot. With current {A, B} and latest {B, C}, A's view
            // model is removed and discarded, B's is kept, and a new one is added for C. Except
            // uses default equality and drops duplicates.
            var currentViewModels = m_configurableItems.ToArray();

            var currentConfigurables = currentViewModels.Select(vm => vm.Configurable);

            var latestConfigurables = m_monitor.ConfigurableItems;

            var removedConfigurables = currentConfigurables.Except(latestConfigurables);
            foreach (var vm in currentViewModels)
            {
                if (removedConfigurables.Contains(vm.Configurable))
                {
                    m_configurableItems.Remove(vm);
                    vm.Discard();
                }
            }

            var addedConfigurable = latestConfigurables.Except(currentConfigurables);
            var vms = this.CreateViewModels(addedConfigurable);
            foreach (var vm in vms)
            {
                m_configurableItems.Add(vm);
            }
        }

        private ConfigurableItemViewModel[] CreateViewModels(IEnumerable<C.IConfigurable> items)
        {
            // items is enumerated twice: once by Count for the capacity and once by the loop.
            List<ConfigurableItemViewModel> vms = new List<ConfigurableItemViewModel>(items.Count());
            foreach (var item in items)
            {
                vms.Add(new ConfigurableItemViewModel(item, m_editor, this.Mediator));
            }
            return vms.ToArray();
        }

        protected override void OnDiscarding()
        {
            base.OnDiscarding();
            m_monitor.ConfigurableStateChanged -= this.Monitor_ConfigurablesChanged;
        }

        #region private types
        
        private sealed class ConfigurableItemViewModelSorter : System.Collections.IComparer
        {
            public int Compare(object x, object y)
            {
                var vmX = x as ConfigurableItemViewModel;
                var vmY = y as ConfigurableItemViewModel;
                // Unconfigured items sort first. With x unconfigured and y configured,
                // false.CompareTo(true) gives -1, and the ternary gives -1 again; equal flags
                // return 0.
                int result = vmX.IsConfigured.CompareTo(vmY.IsConfigured);
                if (result != 0)
                {
                    result = vmX.IsConfigured ? 1 : -1;
                }
                return result;
            }
        }

        #endregion
    }
}
