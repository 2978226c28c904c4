/*
 * An explorer output-connector node that changes only the image name it reports. Construction,
 * naming and messaging all go to the base class it forwards to.
 */
namespace DALLETRA.ViewModel
{
    using DALLETRA.ViewModel.Services;
    using DALLETRA.TransformFramework.Server;
    using DALLETRA.MvvmCore.Contracts;
    using DALLETRA.ViewModel.Services.Contracts;

    public sealed class ExplorerProjectExitPointProxyNodeViewModel : ExplorerOutputConnectorNodeViewModel
    {
        public ExplorerProjectExitPointProxyNodeViewModel()
        {
            // only for Blend support
        }

        /// <summary>
        /// Passes every dependency unchanged to the base constructor and keeps no state of its own.
        /// </summary>
        internal ExplorerProjectExitPointProxyNodeViewModel(IConnector connector, ExplorerNodeViewModel parent, 
            INameChanger nameChanger, IMediator mediator, IMessageBoxHelper helper)
            : base(connector, parent, nameChanger, mediator, helper)
        {
        }

        public override string ImageName
        {
            get
            {
                // Returns the same constant for every instance, whatever the connector's state.
                return "RedPlugOnDisc16";
            }
        }
    }
}
