/*
 * Defines the exception raised for licence failures, passing message and inner exception straight
 * to ApplicationException through its standard constructors.
 */
using System;
using System.Runtime.Serialization;

namespace DALLETRA.LicenceFacilitator
{
    [Serializable]
    public class LicenceException : ApplicationException
    {
        public LicenceException()
            : base()
        {
        }

        public LicenceException(string message)
            : base(message)
        {
        }

        public LicenceException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Used when deserializing; with the Serializable attribute it lets the exception be
        /// rebuilt from its serialized form.
        /// </summary>
        protected LicenceException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
