/*
 * Lets the user pick one configuration provider from the templates that MEF imports into
 * KnownProviders, each wrapped in a DataSourceConfigurationProviderViewModel. The wrappers live in
 * one ObservableCollection, and ExistingProviders is a sorted view over it, so imports show up in
 * the bound list without rebuilding the view. Selection goes through SelectedViewModel, either set
 * by the view or found by SelectProvider, and CanProceed lets the dialog continue only once
 * something is selected.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Linq.Expressions;

using Cinch;

using MEFedMVVM.ViewModelLocator;

using System.Collections.ObjectModel;
using System.Windows.Data;

using DALLETRA.DataAccess;
using DALLETRA.Resources;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.ViewModel.Reference;

namespace DALLETRA.ViewModel
{
	[PartCreationPolicy(CreationPolicy.NonShared)]
	[ExportViewModel("DALLETRA.ViewModel.DataSourceConfigurationProviderSelectorWindowViewModel")]
	public sealed class DataSourceConfigurationProviderSelectorWindowViewModel
		: DialogViewModelBase
	{
		#region Instantiation

		[ImportingConstructor]
		public DataSourceConfigurationProviderSelectorWindowViewModel(
			IViewAwareStatus status,
			IMediator mediator
			)
			:base (status, mediator)
		{
			// The collection must exist before the view is built over it, because the view keeps
			// that same instance as its source.
			m_knownProviders = new ObservableCollection<DataSourceConfigurationProviderViewModel>();
			CreateExistingProvidersView(m_knownProviders);
		}

		#endregion

		#region ViewModelBase

		/// <summary>
		/// Null means no provider is chosen yet, so the dialog cannot proceed.
		/// </summary>
		protected override bool CanProceed(object param = null)
		{
			return (SelectedViewModel != null);
		}

		#endregion

		#region Properties

		/// <summary>
		/// With recomposition allowed, MEF may call the setter again later; each call replaces
		/// every wrapper in the collection.
		/// </summary>
		[ImportMany(AllowRecomposition = true)]
		public IConfigurationProviderTemplate[] KnownProviders
		{
			get
			{
				// Templates come back in insertion order, not in the sorted order of
				// ExistingProviders.
				return m_knownProviders
					.Select(
						p => p.Template
						)
						.ToArray();
			}

			set
			{
				m_knownProviders.Clear();

				if(value != null)
				{
					// Each wrapper is handed ProceedCommand, so it can trigger the dialog's
					// proceed action itself.
					foreach(DataSourceConfigurationProviderViewModel p
						in value.Select(p => new DataSourceConfigurationProviderViewModel(p, ProceedCommand)))
					{
						m_knownProviders.Add(p);
					}
				}
			}
		}

		public ICollectionView ExistingProviders
		{
			get;
			private set;
		}

		/// <summary>
		/// Matching uses exact runtime type equality, so a subclass of a template's ProviderType
		/// does not match; with no match the selection becomes null, and with duplicates the first
		/// wrapper in insertion order wins.
		/// </summary>
		public void SelectProvider(IConfigurationProvider provider)
		{
			if(provider == null)
			{
				SelectedViewModel = null;
			}
			else
			{
				Type pt = provider.GetType();
				SelectedViewModel
					= m_knownProviders
						.FirstOrDefault(p => p.Template.ProviderType == pt);
			}
		}

		public DataSourceConfigurationProviderViewModel SelectedViewModel
		{
			get
			{
				return m_selectedViewModel;
			}

			set
			{
				SetProperty(
					ref m_selectedViewModel,
					value,
					() => SelectedViewModel
					);
			}
		}

		public IGridViewColumnDescriptor[] ColumnSource
		{
			get
			{
				if(m_columnSource == null)
				{
					m_columnSource = CreateColumnSource();
				}

				return m_columnSource;
			}
		}

		#endregion

		#region Private Stuff

		private void CreateExistingProvidersView(IEnumerable<DataSourceConfigurationProviderViewModel> source)
		{
			CollectionViewSource cvs = new CollectionViewSource();
			cvs.Source = source;
			// Sorts by the wrappers' Name property.
			cvs.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
			ExistingProviders = cvs.View;
		}

		/// <summary>
		/// Two columns share one header template, with widths 175 and 350; ColumnSource builds them
		/// once and caches them.
		/// </summary>
		private IGridViewColumnDescriptor[] CreateColumnSource()
		{
			string headerTemplateName = "GridViewColumnHeaderTemplate";
			return new DALLETRA.ViewModel.Reference.GridViewColumnDescriptor[]
			{
				new DALLETRA.ViewModel.Reference.GridViewColumnDescriptor()
				{
					Header = TextResources.ColHeader_Name,
					HeaderTemplateName = headerTemplateName,
					CellTemplateName = "ConfigurationProviderSelectorGridNameTemplate",
					Width = 175.0,
				},
				new DALLETRA.ViewModel.Reference.GridViewColumnDescriptor()
				{
					Header = TextResources.ColHeader_Description,
					HeaderTemplateName = headerTemplateName,
					CellTemplateName = "ConfigurationProviderSelectorGridDescriptionTemplate",
					Width = 350.0
				}
			};
		}

		#endregion

		#region Fields

		private ObservableCollection<DataSourceConfigurationProviderViewModel> m_knownProviders;
		private DataSourceConfigurationProviderViewModel m_selectedViewModel;
		private IGridViewColumnDescriptor[] m_columnSource;

		#endregion
	}
}
