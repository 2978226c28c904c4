/*
 * Menu command that moves the selected features into a sibling feature group the user picks.
 * CanExecuteCommand enables it only when the base checks pass and the transferer reports at least
 * one candidate sibling group for the current selection. ExecuteCommand asks the transferer for
 * those candidates again and wraps each group in a list item. It then lets the selector choose one
 * and transfers the features there, showing a message when the transfer result says feature names
 * were changed.
 */
using System.ComponentModel.Composition;
using System.Linq;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.Common;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Server;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel.MenuItems
{
    /// <summary>
    /// A Menu Item view model that transfers selected <see cref="Filters.Feature"/>s to another <see cref="Filters.Feature"/>
    /// group that exists as a sibling i.e. has the same parent.
    /// </summary>
    [ExportViewModel("DALLETRA.ViewModel.TransferToSiblingMenuItemViewModel")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal sealed class TransferToSiblingMenuItemViewModel : TransferFeaturesMenuItemViewModel
    {
        #region fields...

        /// <summary>
        /// Presents the candidate groups and returns the chosen item, or null, in which case
        /// ExecuteCommand transfers nothing.
        /// </summary>
        private ITransferTargetSelector m_selector;
        private IMessageBoxHelper m_helper;

        #endregion

        #region construction...

        /// <summary>
        /// Initializes a new instance of the <see cref="TransferToSiblingMenuItemViewModel"/> class.
        /// </summary>
        [ImportingConstructor]
        public TransferToSiblingMenuItemViewModel(IMediator mediator, IMostRecentMessageCache cache, IFeatureTransferer transferer, ITransferTargetSelector selector, IMessageBoxHelper helper)
            : base(mediator, cache, transferer)
        {
            ArgumentValidator.CheckForNullReference(selector, "selector");
            ArgumentValidator.CheckForNullReference(helper, "helper");

            m_selector = selector;
            m_helper = helper;

            this.Header = TextResources.MenuItem_Transfer_ToSibling_Name;
        }

        #endregion

        #region base overrides...
        
        /// <summary>
        /// The candidate query is the second operand of &amp;&amp;, so it runs only when the base
        /// check has already passed; selected features are still read on every evaluation.
        /// </summary>
        protected override bool CanExecuteCommand(object parameter)
        {
            var features = GetSelectedFeatures();

            return base.CanExecuteCommand(parameter) &&       
                Transferer.GetCandidateSiblingGroups(features).Length > 0;
        }

        protected override void ExecuteCommand(object parameter)
        {
            var transferer = Transferer;
            var features = GetSelectedFeatures();
            // Candidates are fetched again here rather than reused from CanExecuteCommand, so they
            // match the selection at the moment the command runs.
            var candidates = transferer.GetCandidateSiblingGroups(features);
            var viewModels = this.CreateViewModels(candidates);
            var select = m_selector.Select(viewModels);

            if (select != null)
            {
                var result = transferer.TransferToSiblingGroup(features, select.FeatureGroup);

                // The result is tested as a bit flag, so the message appears whenever the
                // FeatureNamesChanged bit is set, whatever other bits the transferer also
                // returned.
                if ((result & Services.Contracts.FeatureTransferResult.FeatureNamesChanged) > 0)       
                {
                    m_helper.ShowFeatureNamesChangedDuringTransferMessage();
                }
            }
        }

        #endregion

        #region private methods...

        private FeatureGroupListItemViewModel[] CreateViewModels(IFeatureGroup[] groups)
        {
            // One list item per group, in the same order the transferer returned them; an empty
            // array gives an empty list.
            return groups.Select(g => new FeatureGroupListItemViewModel(g)).ToArray();
        }

        #endregion
    }
}
