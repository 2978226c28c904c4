/*
 * An input-connector explorer node that differs from its base only by its icon name, green instead
 * of blue. It inherits deletion being disabled and the category number 10.
 */
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.TransformFramework.Server;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel
{
    public sealed class ExplorerProjectEntryPointProxyNodeViewModel : ExplorerInputConnectorNodeViewModel
    {
        public ExplorerProjectEntryPointProxyNodeViewModel() { }


        internal ExplorerProjectEntryPointProxyNodeViewModel(IConnector connector, ExplorerNodeViewModel parent,
            INameChanger nameChanger, IMediator mediator, IMessageBoxHelper helper)
            : base(connector, parent, nameChanger, mediator, helper)
        {
        }


        public override string ImageName
        {
            get { return "GreenSocketOnDisc16"; }
        }
    }
}
