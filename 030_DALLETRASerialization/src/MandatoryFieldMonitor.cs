using System.Runtime.Serialization;

namespace DALLETRA.Serialization
{
    /// <summary>
    /// Checks that every field of a type not marked [OptionalField] received a value from the stream.
    /// </summary>
    internal sealed class MandatoryFieldMonitor : DeserializedObjectMonitor
    {
        public MandatoryFieldMonitor(int mandatoryFieldCount)
        {
            m_mandatoryFieldCount = mandatoryFieldCount;
        }

        public void DecrementMandatoryFieldCount()
        {
            m_mandatoryFieldCount--;
        }

        /// <summary>
        /// Throws when values are no longer pending and mandatory fields were left unset.
        /// </summary>
        public void CheckState()
        {
            if (!ValuesPending && m_mandatoryFieldCount > 0)
            {
                throw new SerializationException(string.Format(
                    "The stream lacks {0} mandatory field(s) of the object being deserialized.",
                    m_mandatoryFieldCount));
            }
        }

        protected override void OnAllValuesAdded()
        {
            CheckState();
            base.OnAllValuesAdded();
        }

        private int m_mandatoryFieldCount;
    }
}
