/*
 * Extends the API change record with a settable map between connectors; every constructor only
 * forwards to the base class, so any null connector array still ends up as an empty array.
 */
using System;
using System.Collections.Generic;
using DALLETRA.TransformFramework.Server;
using DALLETRA.Common;

namespace DALLETRA.TransformFramework
{
    /// <summary>
    /// This class is used to log an API change for a feature.
    /// </summary>
    [Serializable]
    public class CausalApiChangedEventArgs : ApiChangedEventArgs
    {
        public CausalApiChangedEventArgs()
            : base()
        {
        }

        public CausalApiChangedEventArgs(ISocket[] sockets, IPlug[] plugs, bool additiveChange)
            : base(sockets, plugs, additiveChange)
        {
        }

        public CausalApiChangedEventArgs(ISocket[] addedSockets, IPlug[] addedPlugs, ISocket[] removedSockets, IPlug[] removedPlugs)
            : base(addedSockets, addedPlugs, removedSockets, removedPlugs)
        {
        }

        /// <summary>
        /// The constructors never assign this map, so it stays null until a caller sets it. Readers
        /// must check for null before using it.
        /// </summary>
        public Dictionary<IConnector, IConnector> UnderlyingConnectors { get; set; }
    }
}
