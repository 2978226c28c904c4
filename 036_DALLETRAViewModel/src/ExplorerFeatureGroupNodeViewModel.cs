/*
 * Explorer tree node for a feature group that is not a project, configurable group or input/output
 * group. The base class supplies child building, event tracking and the context menu, and this
 * class only adds its image name.
 */
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.MvvmCore.MenuItemProxies;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Server;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel
{
    public sealed class ExplorerFeatureGroupNodeViewModel
        : ViewOpeningExplorerNodeViewModel
    {
        // Constructor for MEF.
        public ExplorerFeatureGroupNodeViewModel()
        {
            // Intentionally left blank
        }

        /// <summary>
        /// Everything is passed to the base, which builds the child nodes and subscribes to the
        /// group's FeatureAdded and FeatureRemoved events during construction.
        /// </summary>
        internal 
        ExplorerFeatureGroupNodeViewModel(
            IFeatureGroup group, ExplorerNodeViewModel parent, INameChanger nameChanger, IMediator mediator,
            IMessageBoxHelper helper, IPasswordPromptNegationManager promptNegationManager)
            : base(group, parent, nameChanger, mediator, helper, promptNegationManager)
        {
            // Intentionally left blank.
        }

        public override string ImageName
        {
            get { return "CogInFolder"; }
        }
    }
}
