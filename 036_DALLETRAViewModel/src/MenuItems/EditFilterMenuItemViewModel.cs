/*
 * Edit-filter menu item built on the shared filter menu base: when executed, it calls EditFilter
 * on the selected limitable object the base class finds.
 */
using System;
using System.ComponentModel.Composition;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.Resources;
using DALLETRA.ViewModel.Reference;
using DALLETRA.ViewModel.Services.Contracts;
namespace DALLETRA.ViewModel.MenuItems
{
	[ExportViewModel("DALLETRA.ViewModel.EditFilterMenuItemViewModel")]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	internal sealed class EditFilterMenuItemViewModel : FilterMenuItemViewModelBase
	{
		[ImportingConstructor]
		public EditFilterMenuItemViewModel(IMediator mediator, IMostRecentMessageCache cache)
			: base(mediator, cache, TextResources.MenuItem_EditFilter_Name)
		{
		}

		/// <summary>
		/// The base class passes this value to its filter arbiter, so this item asks to be
		/// unavailable when no filter builder is cached.
		/// </summary>
		protected override bool CanExecuteWhenFilterIsNull
		{
			get { return false; }
		}

		protected override Action<LimitableObject> LimitableObjectAction
		{
			get { return lo => lo.EditFilter(); }
		}
	}
}
