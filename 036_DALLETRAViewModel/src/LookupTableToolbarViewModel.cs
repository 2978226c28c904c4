/*
 * Toolbar view model for the lookup table, exported to MEF by name and handing its mediator and
 * toolbar state persister straight to the shared toolbar base class.
 */
#region Using Directives

using System.ComponentModel.Composition;

using MEFedMVVM.ViewModelLocator;

using DALLETRA.MvvmCore.Contracts;
using DALLETRA.ViewModel.Services.Contracts;

#endregion

namespace DALLETRA.ViewModel
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ExportViewModel("DALLETRA.ViewModel.LookupTableToolbarViewModel")]
    internal sealed class LookupTableToolbarViewModel : ToolbarViewModel
    {
        #region Construction and destruction

        /// <summary>
        /// MEF supplies both constructor arguments from its container when it builds this part.
        /// </summary>
        [ImportingConstructor]
        public LookupTableToolbarViewModel(IMediator mediator, IToolbarStatePersister persister)
            : base(mediator, persister)
        {
        }

        #endregion

        #region ToolBarViewModelBase overrides

        /// <summary>
        /// This constant key is the only behaviour this class adds on top of its base.
        /// </summary>
        protected override string ToolbarKey
        {
            get { return "LookupTableToolbar"; }
        }

        #endregion
    }
}
