/*
 * Filter menu item that clears the filter of a limitable object. FilterMenuItemViewModelBase does
 * the work, and this class supplies only the header, the rule for a null filter and the action to
 * run.
 */
namespace DALLETRA.ViewModel.MenuItems
{
    using System;
    using System.ComponentModel.Composition;
    using MEFedMVVM.ViewModelLocator;
    using DALLETRA.MvvmCore.Contracts;
    using DALLETRA.ViewModel.Reference;
    using DALLETRA.ViewModel.Services.Contracts;
    using res = DALLETRA.Resources;

    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ExportViewModel("DALLETRA.ViewModel.RemoveFilterMenuItemViewModel")]
    internal sealed class RemoveFilterMenuItemViewModel : FilterMenuItemViewModelBase
    {
        [ImportingConstructor]
        public RemoveFilterMenuItemViewModel(IMediator mediator, IMostRecentMessageCache cache)
            : base(mediator, cache, res.TextResources.MenuItem_RemoveFilter_Name)
        {
        }

        /// <summary>
        /// False means the command is not offered when there is no filter, since there would be
        /// nothing to remove.
        /// </summary>
        protected override bool CanExecuteWhenFilterIsNull
        {
            get
            {
                return false;
            }
        }

        protected override Action<LimitableObject> LimitableObjectAction
        {
            get
            {
                // A new delegate is returned on each read; it simply clears the filter on the
                // object the base class passes in.
                return (LimitableObject lo) =>
                {
                    lo.ClearFilter();
                };
            }
        }
    }
}
