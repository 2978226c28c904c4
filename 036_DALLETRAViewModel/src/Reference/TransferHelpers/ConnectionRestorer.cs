/*
 * Base for objects that re-create one connection on demand through Restore, plus two helpers that
 * add a gateway connector to a configurable feature group.
 */
using System;
using DALLETRA.TransformFramework.Features.Utilities;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.ViewModel.Reference.TransferHelpers
{
    internal abstract class ConnectionRestorer
    {
        protected ConnectionRestorer()
        {
        }

        public abstract void Restore();

        /// <summary>
        /// A null data type yields a signal socket, and any other type yields a data socket of that
        /// type. The plug helper below follows the same rule.
        /// </summary>
        public static ISocket CreateOutputProxy(Type dataType, IConfigurableFeatureGroup group)
        {
            ISocket socket;
            if (dataType == null)
            {
                socket = group.AddGatewaySignalSocket();
            }
            else
            {
                socket = group.AddGatewayDataSocket(dataType);
            }
            return socket;
        }

        public static IPlug CreateInputProxy(Type dataType, IConfigurableFeatureGroup group)
        {
            IPlug plug;
            if (dataType == null)
            {
                plug = group.AddGatewaySignalPlug();
            }
            else
            {
                plug = group.AddGatewayDataPlug(dataType);
            }
            return plug;
        }
    }
}
