/*
 * Declares the standard toolbar's view model for MEF composition, reusing the base toolbar
 * behaviour and only supplying a fixed toolbar key, with the mediator and state persister handed
 * straight to the base class.
 */
using System.ComponentModel.Composition;

using MEFedMVVM.ViewModelLocator;

using DALLETRA.MvvmCore.Contracts;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel {

    [ExportViewModel("DALLETRA.ViewModel.StandardToolbarViewModel")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal sealed class StandardToolbarViewModel : ToolbarViewModel {

        #region Construction and Destruction

        [ImportingConstructor]
        public StandardToolbarViewModel(IMediator mediator, IToolbarStatePersister persister)
            : base(mediator, persister) {
        }

        #endregion

        #region Override

        protected override string ToolbarKey {
            get { return "StandardToolbar"; }
        }

        #endregion
    }
}
