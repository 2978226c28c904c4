/*
 * Dialog view model that lists the resource providers for one resource type, sorted by name, and
 * publishes the chosen provider as the property-grid selection. SetProvider records the type and
 * refills the list. After that, each ProviderAdded event from the source appends, on the
 * dispatcher thread, only providers whose runtime type is not listed yet. OnDiscarding removes
 * that subscription.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;
using Cinch;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.Common;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.ResourceProvision;
using DALLETRA.ViewModel.Reference;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel
{
	[ExportViewModel("DALLETRA.ViewModel.ResourceProviderSelectorViewModel")]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	public sealed class ResourceProviderSelectorViewModel : DialogViewModelBase,
															ISelectedObjectsProvider
	{
		#region Fields

		private Dispatcher m_dispatcher;
		private IResourceProviderSource m_source;
		private Type m_resourceType;
		private Boolean m_hasProviders;
		private IResourceProviderDescriptor m_selectedProvider;
		private ObservableCollection<IResourceProviderDescriptor> m_collection;

		#endregion //Fields

		#region Constructors

		[ImportingConstructor]
		public ResourceProviderSelectorViewModel(IViewAwareStatus status,
												 IMediator mediator,
												 IResourceProviderSource source)
			: base(status, mediator)
		{
			ArgumentValidator.CheckForNullReference(source, "source");

			m_source = source;
			m_collection = new ObservableCollection<IResourceProviderDescriptor>();

			CreateView();

			// Captured on the constructing thread, so that later ProviderAdded events can be
			// marshalled back to it.
			m_dispatcher = Dispatcher.CurrentDispatcher;
			source.ProviderAdded += Source_ProviderAdded;
		}

		private void Source_ProviderAdded(Object sender, EventArgs e)
		{
			Type resourceType = m_resourceType;

			// Until SetProvider has supplied a type, there is nothing to refresh.
			if (resourceType == null)
				return;

			IResourceProviderDescriptor[] newProviders = GetProviders(resourceType);

			PerformOnDispatcherThread(
				() =>
				{
					// ProviderTypeComparer matches by runtime type, so a provider whose type is
					// already listed, including a substituted current provider, is not added
					// again.
					IEnumerable<IResourceProviderDescriptor> diff = newProviders.Except(m_collection, new ProviderTypeComparer());
					
					foreach (IResourceProviderDescriptor item in diff)
						m_collection.Add(item);

					UpdateHasProviders();
				});
		}

		private void PerformOnDispatcherThread(Action action)
		{
			Dispatcher dispatcher = m_dispatcher;
			// Runs inline when there is no dispatcher or the caller is already on its thread.
			// Otherwise Invoke blocks the caller until the action has run at Background priority.
			if (dispatcher == null || dispatcher.CheckAccess())
			{
				action();
				return;
			}

			dispatcher.Invoke(DispatcherPriority.Background, action);
		}

		public void SetProvider(Type resourceType, IResourceProviderDescriptor currentProvider)
		{
			// keep track of the type
			m_resourceType = resourceType;
			SetProviders(resourceType, currentProvider);
		}

		private void SetProviders(Type type, IResourceProviderDescriptor currentProvider)
		{
			IResourceProviderDescriptor[] providers = GetProviders(type);
			providers = EnsureCurrentProviderIsInList(providers, currentProvider);

			// update
			m_collection.Clear();
			foreach (IResourceProviderDescriptor provider in providers)
				m_collection.Add(provider);

			UpdateHasProviders();

			// Set after the list is filled, so the selection is one of the listed entries.
			SelectedProvider = currentProvider;
		}

		private void UpdateHasProviders()
		{
			HasProviders = m_collection.Any();
		}

		#endregion //Constructors

		#region Properties

		public Boolean HasProviders
		{
			get { return m_hasProviders; }
			private set
			{
				SetProperty(ref m_hasProviders, value,
							() => this.HasProviders);
			}
		}

		private IResourceProviderDescriptor[] GetProviders(Type type)
		{
			// Reflection is used because the resource type is only known at runtime. The generic
			// GetProviders is closed over it and invoked with no arguments.
			MethodInfo method = typeof(IResourceProviderSource).GetMethod("GetProviders");
			MethodInfo genericMethod = method.MakeGenericMethod(type);
			var providers = (IResourceProviderDescriptor[])genericMethod.Invoke(m_source, null);
			return providers;
		}

		private void CreateView()
		{
			var src = new CollectionViewSource();
			src.Source = m_collection;
			// The view is built once over the collection, so later clears and adds show through it
			// without being rebuilt.
			src.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Descending));
			Providers = src.View;
		}

		public ICollectionView Providers
		{
			get;
			private set;
		}

		public IResourceProviderDescriptor SelectedProvider
		{
			get { return m_selectedProvider; }
			set
			{
				// Colleagues are notified only when SetProperty reports a change.
				if (SetProperty(ref m_selectedProvider, value,
								() => this.SelectedProvider))
				{
					var o = new WorkspaceOwnerInfo<ISelectedObjectsProvider>
							{
								Owner = WorkspaceOwners.ResourceProviderSelector,
								Data = this
							};
					Mediator.NotifyColleagues("PropertyGridSelectionChanged", o);
				}
			}
		}

		/// <summary>
		/// A listed provider of the same runtime type is replaced in place by the current one.
		/// Otherwise the current one is appended. For example, [A1, B1] with B2 gives [A1, B2], and
		/// with C gives [A1, B1, C].
		/// </summary>
		private static IResourceProviderDescriptor[] EnsureCurrentProviderIsInList(IResourceProviderDescriptor[] providers, IResourceProviderDescriptor current)
		{
			if (current == null)
				return providers;

			Type type = current.GetType();

			for (Int32 i = 0; i < providers.Length; i++)
			{
				if (providers[i].GetType() == type)
				{
					providers[i] = current;
					return providers;
				}
			}

			var list = new List<IResourceProviderDescriptor>(providers);
			list.Add(current);

			return list.ToArray();
		}

		#endregion //Properties

		#region ISelectedObjectsProvider Members

		public Object[] GetSelectedObjects()
		{
			IResourceProviderDescriptor provider = SelectedProvider;

			// Returns null, not an empty array, when nothing is selected.
			return provider != null ? new IResourceProviderDescriptor[] { provider } : null;
		}

		#endregion

		#region DialogViewModelBase Overrides

		protected override void OnDiscarding()
		{
			base.OnDiscarding();

			// Without this, the source would keep calling into a discarded dialog.
			m_source.ProviderAdded -= Source_ProviderAdded;
		}

		#endregion //DialogViewModelBase Overrides

		private sealed class ProviderTypeComparer : IEqualityComparer<IResourceProviderDescriptor>
		{
			public Boolean Equals(IResourceProviderDescriptor x, IResourceProviderDescriptor y)
			{
				if (x == null && y == null)
					return true;

				if (x == null || y == null)
					return false;

				// Two providers count as equal if they have the same runtime type, whatever their
				// contents.
				return x.GetType() == y.GetType();
			}

			public Int32 GetHashCode(IResourceProviderDescriptor obj)
			{
				return obj.GetType().GetHashCode();
			}
		}
	}
}
