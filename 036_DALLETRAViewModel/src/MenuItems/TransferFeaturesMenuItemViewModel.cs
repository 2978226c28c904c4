/*
 * Abstract base for menu items that transfer features, holding the injected feature transferer for
 * subclasses to use. It tracks whether the project is running and refuses to execute while it is.
 * The running flag is first seeded from the most recent cached "ProjectRunning" message. After
 * that, mediator messages registered in AcquireMediatorMessageHandlerInfo keep it current.
 */
using System.Windows;
using DALLETRA.Common;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.TransformFramework.Server;
using DALLETRA.Resources;
using System.Diagnostics.CodeAnalysis;
using DALLETRA.ViewModel.OperationExecutionArbiters;
using DALLETRA.MvvmCore;

namespace DALLETRA.ViewModel.MenuItems
{
    [SuppressMessage("StyleCop.CSharp.LayoutRules", "SA1509:OpeningBracesMustNotBePrecededByBlankLine", Justification = "Reviewed.")]
	internal abstract class TransferFeaturesMenuItemViewModel : FeatureServiceMenuItemViewModel
    {
        /// <summary>
        /// Defaults to false, so without a cached or received message the project counts as not
        /// running.
        /// </summary>
        private bool m_projectIsRunning;

		protected TransferFeaturesMenuItemViewModel(IMediator mediator, IMostRecentMessageCache cache, IFeatureTransferer transferer)
            : base(mediator, cache)
        {
			ArgumentValidator.CheckForNullReference(transferer, "transferer");

			Transferer = transferer;

            bool isRunning;
            // Seeds the flag from the last cached message so the state is correct before any new
            // message arrives; with nothing cached the flag stays false.
            if (cache.GetMostRecentMessage("ProjectRunning", out isRunning))
            {
                this.SetProjectIsRunning(isRunning);
            }
        }

        protected override void AcquireMediatorMessageHandlerInfo(MediatorRegistrar registrar)
        {
            // Calling the base first keeps the handlers it registers; this override only adds the
            // "ProjectRunning" handler.
            base.AcquireMediatorMessageHandlerInfo(registrar);
            registrar.Add<bool>("ProjectRunning", SetProjectIsRunning);
        }

        protected IFeatureTransferer Transferer
        {
            get;
            private set;
        }

        private void SetProjectIsRunning(bool isRunning)
        {
            m_projectIsRunning = isRunning;
        }

		protected override bool CanExecuteCommand(object parameter)
		{
			// Both conditions must hold. For example, a running project disables the item even
			// when the base check passes.
			return base.CanExecuteCommand(parameter) && !m_projectIsRunning;
		}
    }
}
