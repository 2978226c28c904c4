using System;

namespace DALLETRA.Serialization
{
    /// <summary>
    /// Counts the values of an object being decoded that wait for objects not yet recreated,
    /// and raises <see cref="AllValuesAdded"/> when the last of them arrives after the
    /// object's own values have all been read (<see cref="ExitEditMode"/>).
    /// </summary>
    internal class DeserializedObjectMonitor
    {
        public bool ValuesPending
        {
            get { return m_pendingValueCount > 0; }
        }

        public Action AllValuesAdded { get; set; }

        public void IncrementPendingValueCount()
        {
            m_pendingValueCount++;
        }

        public void DecrementPendingValueCount()
        {
            m_pendingValueCount--;
            if (!m_editMode && m_pendingValueCount == 0)
                OnAllValuesAdded();
        }

        public void ExitEditMode()
        {
            m_editMode = false;
        }

        protected virtual void OnAllValuesAdded()
        {
            var handler = AllValuesAdded;
            if (handler != null)
                handler();
        }

        private int m_pendingValueCount;
        private bool m_editMode = true;
    }
}
