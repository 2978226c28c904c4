/*
 * Menu item that steps the runtime by calling Step on an injected runtime manager. It is bound to
 * the F10 key, and each importer gets its own instance. Enabling comes from a
 * CanStepAllThreadsArbiterDecorator wrapped around the base arbiter, which reads the same mediator
 * and message cache as the item.
 */
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using DALLETRA.Common;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.Resources;
using DALLETRA.ViewModel.OperationExecutionArbiters;
using DALLETRA.ViewModel.Services.Contracts;
using MEFedMVVM.ViewModelLocator;
using System.Windows.Input;

namespace DALLETRA.ViewModel.MenuItems
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ExportViewModel("DALLETRA.ViewModel.StepAllThreadsMenuItemViewModel")]
	[SuppressMessage("StyleCop.CSharp.LayoutRules", "SA1509:OpeningBracesMustNotBePrecededByBlankLine", Justification = "Reviewed.")]
	internal sealed class StepAllThreadsMenuItemViewModel : MessageCacheMenuItemViewModel
	{
		/// <summary>
		/// Kept from the constructor, which rejects a null value, so ExecuteCommand calls it
		/// without checking.
		/// </summary>
		private IRuntimeManager m_manager;

        [ImportingConstructor]
        public StepAllThreadsMenuItemViewModel(IMediator mediator, IRuntimeManager manager, IMostRecentMessageCache cache)
            : base(mediator, cache)
		{
			ArgumentValidator.CheckForNullReference(manager, "manager");
            ArgumentValidator.CheckForNullReference(cache, "cache");

			m_manager = manager;
			this.Header = TextResources.MenuItem_StepAllThreads_Name;
			// Only a key is set, so the F10 gesture carries no modifier keys.
			this.InputGestureKey = Key.F10;
		}

        protected override MvvmCore.OperationExecutionArbiter GetArbiter(MvvmCore.OperationExecutionArbiter baseArbiter)
        {
			return new CanStepAllThreadsArbiterDecorator(
				baseArbiter,
				this.Mediator,
				Cache);
        }

		protected override void ExecuteCommand(object parameter)
		{
			// Calls Step directly; the arbiter chain alone decides when the item is enabled.
			m_manager.Step();
		}
	}
}
