/*
 * Builds the view model for the edit toolbar, exported through MEF under a fixed name, and creates
 * a new instance for each import because of the NonShared policy; the constructor hands the
 * mediator and state persister straight to ToolbarViewModel.
 */
using System.ComponentModel.Composition;
using System.Windows;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.Events;
using DALLETRA.Extensions;
using DALLETRA.LicenceFacilitator;
using DALLETRA.Lookup;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.ResourceProvision;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Server;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel
{
    [ExportViewModel("DALLETRA.ViewModel.EditToolbarViewModel")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal sealed class EditToolbarViewModel : ToolbarViewModel
    {
        [ImportingConstructor]
        public EditToolbarViewModel(IMediator mediator, IToolbarStatePersister persister)
            : base(mediator, persister)
        {
        }

        /// <summary>
        /// Returns the same constant for every instance, so every edit toolbar view model presents
        /// one shared key to the base class.
        /// </summary>
        protected override string ToolbarKey
        {
            get { return "EditToolbar"; }
        }
    }
}
