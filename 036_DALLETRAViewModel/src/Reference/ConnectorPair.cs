/*
 * Serializable value that pairs a plug with a socket and a connection number, with no logic.
 */
using System;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.ViewModel.Reference
{
    [Serializable]
    public struct ConnectorPair
    {
        public IPlug Plug { get; set; }

        public ISocket Socket { get; set; }

        public Int32 ConnectionNumber { get; set; }
    }
}
