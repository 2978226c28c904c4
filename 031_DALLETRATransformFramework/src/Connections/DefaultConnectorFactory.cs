/*
 * Concrete connector factory in which each overload only forwards its arguments to one
 * constructor. CreatePlug overloads build SignalPlug objects, or DataPlug<T> objects for typed
 * payloads. CreateSocket overloads build SignalSocket objects, or DataSocket<T> objects when a
 * type is given. Every socket has its UseMultithreading set from the inherited
 * CreateMultithreadedSockets value at the moment of creation. Changing that value later does not
 * affect sockets already created. The factory keeps no state of its own, so it can be swapped for
 * another ConnectorFactory subclass without touching callers.
 */
using System;
using DALLETRA.Common;
using DALLETRA.Events;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.TransformFramework.Connections
{
    [Serializable]
    public class DefaultConnectorFactory : ConnectorFactory
    {
        public DefaultConnectorFactory()
            : base()
        {
        }

        #region CreatePlug overloads
        
        /// <summary>
        /// Signal plugs carry no payload. The overloads with userName pass it through unchanged
        /// alongside the internal name.
        /// </summary>
        public override ISignalPlug CreatePlug(string name, GenericEventHandler receiver)
        {
            return new SignalPlug(name, receiver);
        }

        public override ISignalPlug CreatePlug(string name, string userName, GenericEventHandler receiver)
        {
            return new SignalPlug(name, userName, receiver);
        }

        /// <summary>
        /// The index overloads take receivers that accept an int. The same index given here is
        /// passed into the plug's constructor, so both must be supplied together.
        /// </summary>
        public override ISignalPlug CreatePlug(string name, GenericEventHandler<int> receiver, int index)
        {
            return new SignalPlug(name, receiver, index);
        }

        public override ISignalPlug CreatePlug(string name, string userName, GenericEventHandler<int> receiver, int index)
        {
            return new SignalPlug(name, userName, receiver, index);
        }

        /// <summary>
        /// The CascadingAction variants mirror the GenericEventHandler ones above, one for one.
        /// Only the receiver delegate type differs.
        /// </summary>
        public override ISignalPlug CreatePlug(string name, CascadingAction receiver)
        {
            return new SignalPlug(name, receiver);
        }

        public override ISignalPlug CreatePlug(string name, string userName, CascadingAction receiver)
        {
            return new SignalPlug(name, userName, receiver);
        }

        public override ISignalPlug CreatePlug(string name, CascadingAction<int> receiver, int index)
        {
            return new SignalPlug(name, receiver, index);
        }

        public override ISignalPlug CreatePlug(string name, string userName, CascadingAction<int> receiver, int index)
        {
            return new SignalPlug(name, userName, receiver, index);
        }

        /// <summary>
        /// The data-plug overloads follow the same pattern, but the receiver takes a value of type
        /// T. The plug is built as DataPlug&lt;T&gt; for that same T.
        /// </summary>
        public override IDataPlug<T> CreatePlug<T>(string name, GenericEventHandler<T> receiver)
        {
            return new DataPlug<T>(name, receiver);
        }

        public override IDataPlug<T> CreatePlug<T>(string name, string userName, GenericEventHandler<T> receiver)
        {
            return new DataPlug<T>(name, userName, receiver);
        }

        public override IDataPlug<T> CreatePlug<T>(string name, GenericEventHandler<T, int> receiver, int index)
        {
            return new DataPlug<T>(name, receiver, index);
        }

        public override IDataPlug<T> CreatePlug<T>(string name, string userName, GenericEventHandler<T, int> receiver, int index)
        {
            return new DataPlug<T>(name, userName, receiver, index);
        }

        public override IDataPlug<T> CreatePlug<T>(string name, CascadingAction<T> receiver)
        {
            return new DataPlug<T>(name, receiver);
        }

        public override IDataPlug<T> CreatePlug<T>(string name, string userName, CascadingAction<T> receiver)
        {
            return new DataPlug<T>(name, userName, receiver);
        }

        public override IDataPlug<T> CreatePlug<T>(string name, CascadingAction<T, int> receiver, int index)
        {
            return new DataPlug<T>(name, receiver, index);
        }

        public override IDataPlug<T> CreatePlug<T>(string name, string userName, CascadingAction<T, int> receiver, int index)
        {
            return new DataPlug<T>(name, userName, receiver, index);
        }

        #endregion


        #region CreateSocket overloads

        /// <summary>
        /// Sockets get UseMultithreading through an object initializer. The flag is therefore
        /// already set when the factory returns the socket.
        /// </summary>
        public override ISocket CreateSocket(string name)
        {
            return new SignalSocket(name) { UseMultithreading = CreateMultithreadedSockets };
        }

        public override ISocket CreateSocket(string name, string userName)
        {
            return new SignalSocket(name, userName) { UseMultithreading = CreateMultithreadedSockets };
        }

        /// <summary>
        /// The generic overloads return a DataSocket&lt;T&gt; typed as the plain ISocket, so
        /// callers lose the payload type unless they cast.
        /// </summary>
        public override ISocket CreateSocket<T>(string name)
        {
            return new DataSocket<T>(name) { UseMultithreading = CreateMultithreadedSockets };
        }

        public override ISocket CreateSocket<T>(string name, string userName)
        {
            return new DataSocket<T>(name, userName) { UseMultithreading = CreateMultithreadedSockets };
        }
        #endregion
    }
}
