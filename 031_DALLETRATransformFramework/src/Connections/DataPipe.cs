using System;
using System.Runtime.Serialization;

using DALLETRA.Common;
using DALLETRA.TransformFramework.Server;
using DALLETRA.TypeConversion;

namespace DALLETRA.TransformFramework.Connections
{
    /// <summary>
    /// A <see cref="Pipe"/> used to connect a target DataPlug which needs to be fed
    /// a data payload
    /// </summary>
    /// <typeparam name="TSocket">The type of data that this pipe receives</typeparam>
    /// <typeparam name="TPlug">The type of data that should be sent to the target
    /// <see cref="DataPlug{T}"/></typeparam>
    [Serializable]
    public sealed class DataPipe<TSocket, TPlug> : Pipe<TSocket>
    {
        /// <summary>
        /// The plug is serialized with the pipe, so it must itself be serializable for the pipe to
        /// round-trip.
        /// </summary>
        private IDataPlug<TPlug> m_plug;

        /// <summary>
        /// The converter is not written to the stream and is rebuilt from the type pair after
        /// reading, so it must be derivable from TSocket and TPlug alone.
        /// </summary>
        [NonSerialized]
        private DynamicTypeConverter<TSocket, TPlug> m_converter;

        /// <summary>
        /// Constructs a new pipe for the target plug of the given type
        /// </summary>
        public DataPipe( IDataPlug<TPlug> plug )
        {
            m_plug = plug;
            // Both construction and deserialization set the converter, so Transmit and
            // TransmissionGuaranteed can assume it is present.
            SetConverter();
        }

        [OnDeserialized]
        private void OnDeserialized( StreamingContext context )
        {
            SetConverter();
        }

        private void SetConverter()
        {
            // The converter depends only on the two type arguments, so every pipe with the same
            // pair gets an equivalent converter.
            m_converter = ConverterFactory.GetConverter<TSocket, TPlug>();
        }

        #region IPipe Members

        /// <summary>
        /// The target data plug for this pipe
        /// </summary>
        public override IPlug Plug
        {
            get
            {
                return m_plug;
            }
        }

        /// <summary>
        /// Send the data to the plug
        /// </summary>
        /// <param name="data">The data to send to the target plug</param>
        /// <returns>True if the operation succeeds</returns>
        public override bool Transmit( TSocket data )
        {
            bool conversionFailed;
            // A failed conversion is reported through the out flag rather than an exception, and
            // the returned value is then ignored.
            TPlug dataOut = m_converter.TryConvert( data, out conversionFailed );

            if ( conversionFailed )
            {
                // The plug is not called on failure; callers learn of the dropped value only
                // through the false result.
                return false;
            }

            m_plug.Receive( dataOut );
            return true;
        }

        /// <summary>
        /// Whatever this pipe returns *is* guaranteed to be sent to the Plug
        /// </summary>
        public override bool TransmissionGuaranteed
        {
            get
            {
                // Reports only whether conversion can fail; the plug itself may still throw once
                // it is called.
                return m_converter.ConversionGuaranteed;
            }
        }
        #endregion
    }
}
