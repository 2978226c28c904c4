/*
 * Base for one-way senders into a plug, typed on the sending side. Create picks the concrete pipe
 * from the plug: a signal plug gets a SocketDataPipe, and any other plug gets a DataPipe built by
 * reflection for the pair of source and plug data types.
 */
using System;
using DALLETRA.TransformFramework.Server;
using DALLETRA.TypeConversion;

namespace DALLETRA.TransformFramework.Connections
{

    [Serializable]
    public abstract class Pipe<T>
    {

        #region Constructors

        protected Pipe()
        {
        }
        #endregion Constructors


        public abstract IPlug Plug { get; }
        
        public abstract bool Transmit(T data);
        public abstract bool TransmissionGuaranteed { get; }

        public static bool CanCreate(IPlug plug)
        {
            // Null plugs are refused; signal plugs accept any T; data plugs need a registered
            // conversion from T to the plug's DataType.
            return (plug != null)
                && (plug is ISignalPlug
                    || ConverterFactory.ConverterExists(typeof(T), plug.DataType));
        }

        public static Pipe<T> Create(IPlug plug)
        {
            if (!CanCreate(plug))
                return null;

            var signalPlug = plug as ISignalPlug;
            if (signalPlug == null)
            {
                var dataType = plug.DataType;
                var dataPipeGenericType = typeof(DataPipe<,>);
                var dataPipeType = dataPipeGenericType.MakeGenericType(typeof(T), dataType);
                var dataPipe = Activator.CreateInstance(dataPipeType, new object[1] { plug });
                return (Pipe<T>)dataPipe;
            }

            return new SocketDataPipe<T>(signalPlug);
        }

    }

}
