using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.Common;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel.Services
{
	/// <summary>
	/// Shared map from model objects to their view models; it discards view models when their
	/// models are discarded.
	/// </summary>
	[PartCreationPolicy(CreationPolicy.Shared)]
	[ExportService(ServiceType.Both, typeof(IViewModelCache))]
	internal sealed class ViewModelCache : Discardable, IViewModelCache
	{
		#region Fields

		private IMediator m_mediator;
		private Dictionary<object, object> m_cache = new Dictionary<object, object>();

		#endregion

		#region Constructor

		[ImportingConstructor]
		public ViewModelCache(IMediator mediator) : base()
		{
			ArgumentValidator.CheckForNullReference(mediator, "mediator");

			m_mediator = mediator;
			mediator.RegisterHandler<IList<object>>("DiscardModelObjects", this.DiscardModelObjects);
		}

		#endregion

		#region IViewModelCache Members

		public void Add(object model, object viewModel)
		{
			// Adding a model that is already present replaces its view model without discarding
			// the old one.
			m_cache[model] = viewModel;
		}

		private void DiscardModelObjects(IList<object> list)
		{
			object obj;
			foreach (var model in list)
			{
				// Null entries and models that are not cached are skipped.
				if (model != null && m_cache.TryGetValue(model, out obj))
				{
					m_cache.Remove(model);
					var discardable = obj as IDiscardable;
					if (discardable != null)
					{
						discardable.Discard();
					}
				}
			}
		}

		public bool TryGetViewModel<T>(object model, out T viewModel)
		{
			viewModel = default(T);
			object viewModelObject;
			bool found = m_cache.TryGetValue(model, out viewModelObject);
			if (found)
			{
				// If the view model has already been discarded, then we don't
				// want to use it.
				try
				{
					found = CastObjectAndCheckDiscardable(viewModelObject, out viewModel);

					// Remove the view model from the cache.
					// If the view model has already been discarded or if the
					// viewModelObject is not of type T, then we want to
					// create a new view model for the model and cache it.
					// Therefore we remove the view model from the cache.
					m_cache.Remove(model);
				}
				catch
				{
					found = false;
					m_cache.Remove(model);
				}
			}

			return found;
		}

		#region Private Methods

		private static bool CastObjectAndCheckDiscardable<T>(object obj, out T t)
		{
			var discardable = obj as IDiscardable;
			// Objects that are not IDiscardable are always treated as usable.
			bool ok = discardable == null || !discardable.Discarded;
			if (ok)
			{
				t = (T)obj; // InvalidCastException 
			}
			else
			{
				t = default(T);
			}
			return ok;
		}

		public void Clear()
		{
			// Every cached view model is discarded before the map is emptied.
			DiscardViewModels(m_cache.Values.OfType<IDiscardable>());
			m_cache.Clear();
		}

		private void DiscardViewModels(IEnumerable<IDiscardable> discardables)
		{
			foreach (var discardable in discardables)
			{
				discardable.Discard();
			}
		}

		#endregion

		#endregion

		#region Base Overrides

		protected override void OnDiscarding()
		{
			m_mediator.UnregisterHandler<IList<object>>("DiscardModelObjects", this.DiscardModelObjects);
		}

		#endregion
	}
}
