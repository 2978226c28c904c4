using System;
using System.Linq;
using DALLETRA.Common;
using DALLETRA.TransformFramework.Server;
namespace DALLETRA.TransformFramework
{
    /// <summary>
    /// This class is used to log an API change for a feature.
    /// </summary>
    [Serializable]
    public class ApiChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Every list is empty, so this describes no change.
        /// </summary>
        public ApiChangedEventArgs()
            : this(null, null, null, null)
        {
        }

        public ApiChangedEventArgs(ISocket[] sockets, IPlug[] plugs, bool additiveChange)
        {
            // True lists the sockets and plugs as added; false lists them as removed.
            if (additiveChange)
                SetProperties(sockets, plugs, null, null);
            else
                SetProperties(null, null, sockets, plugs);
        }

        public ApiChangedEventArgs(ISocket[] addedSockets, IPlug[] addedPlugs, ISocket[] removedSockets, IPlug[] removedPlugs)
        {
            SetProperties(addedSockets, addedPlugs, removedSockets, removedPlugs);
        }

        private void SetProperties(ISocket[] addedSockets, IPlug[] addedPlugs, ISocket[] removedSockets, IPlug[] removedPlugs)
        {
            // Null becomes an empty array, so consumers can enumerate every list without null
            // checks.
            AddedSockets = addedSockets ?? new ISocket[] { };
            AddedPlugs = addedPlugs ?? new IPlug[] { };
            RemovedSockets = removedSockets ?? new ISocket[] { };
            RemovedPlugs = removedPlugs ?? new IPlug[] { };
        }

        /// <summary>
        /// Sockets that were added (empty if none)
        /// </summary>
        public ISocket[] AddedSockets { get; private set; }

        /// <summary>
        /// Sockets that were removed (empty if none)
        /// </summary>
        public ISocket[] RemovedSockets { get; private set; }

        /// <summary>
        /// Plugs that were added (empty if none)
        /// </summary>
        public IPlug[] AddedPlugs { get; private set; }

        /// <summary>
        /// Plugs that were removed (empty if none)
        /// </summary>
        public IPlug[] RemovedPlugs { get; private set; }

        /// <summary>
        /// Applies second after first, and a null argument counts as no change. Except and Union
        /// also drop duplicates. Example: first adds socket A and second removes A, so the result
        /// lists A only as removed.
        /// </summary>
        public static ApiChangedEventArgs Merge(ApiChangedEventArgs first, ApiChangedEventArgs second)
        {
            first = first ?? new ApiChangedEventArgs();
            second = second ?? new ApiChangedEventArgs();

            var addedSockets = first.AddedSockets.Except(second.RemovedSockets).Union(second.AddedSockets).ToArray();
            var addedPlugs = first.AddedPlugs.Except(second.RemovedPlugs).Union(second.AddedPlugs).ToArray();
            var removedSockets = first.RemovedSockets.Except(second.AddedSockets).Union(second.RemovedSockets).ToArray();
            var removedPlugs = first.RemovedPlugs.Except(second.AddedPlugs).Union(second.RemovedPlugs).ToArray();

            return new ApiChangedEventArgs(addedSockets, addedPlugs, removedSockets, removedPlugs);
        }
    }
}
