/*
 * Menu item that asks mediator colleagues to show the project settings, sending
 * "ShowProjectSettings" with a null payload. Each importer gets its own instance. It adds no state
 * of its own: enabling depends on a ProjectExistsArbiterDecorator placed around the base arbiter.
 */
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using DALLETRA.Configuration;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Server;
using DALLETRA.ViewModel.OperationExecutionArbiters;
using DALLETRA.ViewModel.Services.Contracts;
using Cinch;
using MEFedMVVM.ViewModelLocator;

namespace DALLETRA.ViewModel.MenuItems
{
	[PartCreationPolicy(CreationPolicy.NonShared)]
	[ExportViewModel("DALLETRA.ViewModel.ProjectSettingsMenuItemViewModel")]
	[SuppressMessage("StyleCop.CSharp.LayoutRules", "SA1509:OpeningBracesMustNotBePrecededByBlankLine", Justification = "Reviewed.")]
	internal sealed class ProjectSettingsMenuItemViewModel : MessageCacheMenuItemViewModel
	{
		[ImportingConstructor]
		public ProjectSettingsMenuItemViewModel(IMediator mediator, IMostRecentMessageCache cache)
			: base(mediator, cache)
		{
			this.Header = TextResources.MenuItem_ProjectSettings_Name;
		}

		protected override OperationExecutionArbiter GetArbiter(OperationExecutionArbiter baseArbiter)
		{
			// Shares the base class mediator and message cache, so this decorator judges from the
			// same cached messages as the rest of the item.
			return new ProjectExistsArbiterDecorator(
				baseArbiter,
				this.Mediator,
				Cache);
		}

		protected override void ExecuteCommand(object parameter)
		{
			Mediator.NotifyColleagues("ShowProjectSettings", null);
		}
	}
}
