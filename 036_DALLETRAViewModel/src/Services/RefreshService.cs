/*
 * Runs a refresh of a refreshable object as a cancellable operation, using the application name
 * and the refreshing and cancelling descriptions as text. A local flag links the two sides. The
 * refresh polls it through a delegate, and the cancel callback given to the operation sets it.
 */
using System.ComponentModel.Composition;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.Resources;
using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.TransformFramework.Server;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.Common;
using System;

namespace DALLETRA.ViewModel.Services
{
	[ExportService(ServiceType.Runtime, typeof(IRefreshService))]
    [PartCreationPolicy(CreationPolicy.Shared)]
	internal sealed class RefreshService : IRefreshService
	{
		private ICancellableOperation m_signaller;

        [ImportingConstructor]
		public RefreshService(ICancellableOperation signaller)
		{
			ArgumentValidator.CheckForNullReference(signaller, "signaller");
			m_signaller = signaller;
		}

		public void Refresh(IRefreshable refreshable, RefreshStrategy strategy)
		{
			// Both lambdas capture this same local variable, so setting it in the cancel callback
			// is seen by the refreshable's polling delegate.
			bool cancelled = false;
			
			Action refresh = () =>
			{
				// The refreshable gets a delegate rather than a value, so it sees cancellation
				// requested after the refresh has started.
				refreshable.Refresh(strategy, () => cancelled);
			};

			this.m_signaller.Invoke(
				TextResources.UIApplicationName,
				TextResources.Description_RefreshingProject,
				TextResources.Description_RefreshCancelling,
				refresh,
				() => cancelled = true);
		}
	}
}
