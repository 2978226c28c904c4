/*
 * Toolbar view model for the filter builder, exported to MEF under a string name and built from a
 * mediator and a toolbar state persister that it passes unchanged to its base class.
 */
#region Using Directives

using System.ComponentModel.Composition;

using MEFedMVVM.ViewModelLocator;

using DALLETRA.MvvmCore.Contracts;
using DALLETRA.ViewModel.Services.Contracts;

#endregion

namespace DALLETRA.ViewModel
{
    /// <summary>
    /// NonShared makes MEF create a fresh instance for every import instead of handing out one
    /// shared object.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ExportViewModel("DALLETRA.ViewModel.FilterBuilderToolbarViewModel")]
    internal sealed class FilterBuilderToolbarViewModel : ToolbarViewModel
    {
        #region Construction & Destruction

        [ImportingConstructor]
        public FilterBuilderToolbarViewModel(IMediator mediator, IToolbarStatePersister persister)
            : base(mediator, persister)
        {
        }

        #endregion

        #region ToolBarViewModelBase overrides

        /// <summary>
        /// Returns a fixed string that sets this toolbar apart from the lookup table toolbar, whose
        /// code is otherwise identical.
        /// </summary>
        protected override string ToolbarKey
        {
            get { return "FilterBuilderToolbar"; }
        }

        #endregion
    }
}
