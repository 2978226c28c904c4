/*
 * Declares how connection points are made: signal plugs, typed data plugs and sockets, each with
 * overloads that add a user name beside the name. Receivers come as event-handler or
 * cascading-action delegates; the index overloads pair a delegate that takes an extra int with an
 * int index. FactoryProvider holds the single instance the rest of the framework obtains.
 */
using System;
using DALLETRA.TransformFramework.Server;
using DALLETRA.Events;

namespace DALLETRA.TransformFramework.Connections
{

    [Serializable]
    public abstract class ConnectorFactory
    {

        #region Constructors

        protected ConnectorFactory()
        {
        }
        #endregion Constructors


        /// <summary>
        /// Setting kept for implementations to read when they build sockets; nothing in this class
        /// consults it.
        /// </summary>
        public bool CreateMultithreadedSockets { get; set; }

        public abstract ISignalPlug CreatePlug(string name, GenericEventHandler receiver);
        public abstract ISignalPlug CreatePlug(string name, string userName, GenericEventHandler receiver);
        public abstract ISignalPlug CreatePlug(string name, GenericEventHandler<int> receiver, int index);
        public abstract ISignalPlug CreatePlug(string name, string userName, GenericEventHandler<int> receiver, int index);
        public abstract ISignalPlug CreatePlug(string name, CascadingAction receiver);
        public abstract ISignalPlug CreatePlug(string name, string userName, CascadingAction receiver);
        public abstract ISignalPlug CreatePlug(string name, CascadingAction<int> receiver, int index);
        public abstract ISignalPlug CreatePlug(string name, string userName, CascadingAction<int> receiver, int index);

        /// <summary>
        /// Typed overloads return IDataPlug&lt;T&gt;, so the plug's data type is fixed by T at
        /// creation.
        /// </summary>
        public abstract IDataPlug<T> CreatePlug<T>(string name, GenericEventHandler<T> receiver);
        public abstract IDataPlug<T> CreatePlug<T>(string name, string userName, GenericEventHandler<T> receiver);
        public abstract IDataPlug<T> CreatePlug<T>(string name, GenericEventHandler<T, int> receiver, int index);
        public abstract IDataPlug<T> CreatePlug<T>(string name, string userName, GenericEventHandler<T, int> receiver, int index);
        public abstract IDataPlug<T> CreatePlug<T>(string name, CascadingAction<T> receiver);
        public abstract IDataPlug<T> CreatePlug<T>(string name, string userName, CascadingAction<T> receiver);
        public abstract IDataPlug<T> CreatePlug<T>(string name, CascadingAction<T, int> receiver, int index);
        public abstract IDataPlug<T> CreatePlug<T>(string name, string userName, CascadingAction<T, int> receiver, int index);

        public abstract ISocket CreateSocket(string name);
        public abstract ISocket CreateSocket(string name, string userName);
        /// <summary>
        /// The generic socket overloads differ from the ones above only by the type argument T.
        /// </summary>
        public abstract ISocket CreateSocket<T>(string name);
        public abstract ISocket CreateSocket<T>(string name, string userName);

    }

}
