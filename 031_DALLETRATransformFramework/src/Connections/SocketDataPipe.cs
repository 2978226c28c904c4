/*
 * Pipe into a signal plug: whatever is passed to Transmit is discarded and only the plug's Receive
 * is triggered.
 */
using System;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.TransformFramework.Connections
{

    [Serializable]
    public sealed class SocketDataPipe<T> : Pipe<T>
    {

        private ISignalPlug m_plug;
        
        
        public SocketDataPipe(ISignalPlug plug)
        {
            m_plug = plug;
        }


        public override IPlug Plug
        {
            get
            {
                return m_plug;
            }
        }
        
        /// <summary>
        /// Returns true without checking anything; the data argument is never read, so null or
        /// default values behave the same.
        /// </summary>
        public override bool Transmit(T data)
        {
            m_plug.Receive();
            return true;
        }
        
        public override bool TransmissionGuaranteed
        {
            get
            {
                return true;
            }
        }

    }

}
