/*
 * Restores one plug-to-socket connection captured at construction by reconnecting that plug to
 * that socket when Restore is called. No position is restored.
 */
namespace DALLETRA.ViewModel.Reference.TransferHelpers
{
    using DALLETRA.TransformFramework.Server;

    internal sealed class ConventionalConnectionRestorer : ConnectionRestorer
    {
        private ISocket m_socket;
        private IPlug m_plug;

        public ConventionalConnectionRestorer(ISocket socket, IPlug plug)
        {
            m_socket = socket;
            m_plug = plug;
        }

        public override void Restore()
        {
            m_socket.Connect(m_plug);
        }
    }
}
