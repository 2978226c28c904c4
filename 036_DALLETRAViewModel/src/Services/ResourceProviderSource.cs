/*
 * Collects resource provider types found by the categorised type source base class and creates
 * fresh provider instances on request. AddItems records each accepted type, creates one view model
 * per distinct resource type and raises ProviderAdded. GetProviders filters the recorded types by
 * the requested interface. Each set is locked around every use.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Collections.Generic;
using DALLETRA.Extensions;
using DALLETRA.Filters;
using DALLETRA.Resources;
using DALLETRA.ResourceProvision;
using DALLETRA.ViewModel.Contracts;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel.Services
{
	[PartCreationPolicy(CreationPolicy.Shared)]
	[Export(typeof(IResourceProviderSource))]
	[Export(typeof(ICategorisedTypeSource))]
	internal sealed class ResourceProviderSource : CategorisedTypeSource, IResourceProviderSource
	{
		[ImportingConstructor]
		public ResourceProviderSource(IAssemblySource assemblySource, MvvmCore.Contracts.IMediator mediator, IMostRecentMessageCache cache)
			: base(assemblySource, mediator, cache)
		{
			m_providerTypes = new HashSet<Type>();
			m_resourceTypes = new HashSet<Type>();
		}

		public IResourceProvider<T>[] GetProviders<T>()
		{
			// Each call builds new instances with Activator, so callers never share provider
			// objects; a type is kept only if it implements IResourceProvider<T> for this exact T.
			lock(m_providerTypes)
				return m_providerTypes
					.Where(t => t.GetInterfaces().Contains(typeof(IResourceProvider<T>)))
					.Select(t => Activator.CreateInstance(t)).Cast<IResourceProvider<T>>().ToArray();
		}

		public override string CategoryName { get { return TextResources.ResourceProviderTypeSourceCategoryName; } }
		public override int SequenceNumber { get { return 2000; } }

		protected override void AddItems(Type type)
		{
			Type resourceType;
			if (IsResourceProviderType(type, out resourceType))
			{
				lock (m_providerTypes)
					m_providerTypes.Add(type);
				// The view model is created only when the resource type is new to the set, so a
				// second provider for the same resource type adds no view model.
				bool mustAddViewModel;
				lock (m_resourceTypes)
					mustAddViewModel = m_resourceTypes.Add(resourceType);
				if (mustAddViewModel)
					CreateAndAddViewModel(resourceType);
				// Raised for every accepted type, even one already in the provider set.
				OnProviderAdded(type);
			}
		}

		private static bool IsResourceProviderType(Type type, out Type resourceType)
		{
			// A default constructor is required because GetProviders creates instances with
			// Activator.CreateInstance.
			return ProviderAndType.IsResourceProvider(type, out resourceType) && type.HasDefaultConstructor();
		}

		private HashSet<Type> m_providerTypes;
		private HashSet<Type> m_resourceTypes;

		#region Events

		/// <summary>
		/// Informs clients about a new resource provider being available.
		/// </summary>
		public event EventHandler ProviderAdded;

		private void OnProviderAdded(Type providerType)
		{
			var eh = this.ProviderAdded;
			if (eh != null)
				eh(this, EventArgs.Empty);
		}

		#endregion
	}
}
