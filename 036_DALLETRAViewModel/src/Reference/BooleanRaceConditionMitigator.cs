namespace DALLETRA.ViewModel.Reference
{
    /// <summary>
    /// Settles a boolean state that is reported by pairs of true and false notifications which may
    /// arrive out of order. Each true counts up and each false counts down; the value is true while
    /// more trues than falses have been seen, so a false that overtakes its true cancels it rather
    /// than being lost. Not synchronised; callers must serialise access.
    /// </summary>
    internal sealed class BooleanRaceConditionMitigator
    {
        private int m_count;

        /// <summary>
        /// Gets the settled value.
        /// </summary>
        public bool Value
        {
            get
            {
                return m_count > 0;
            }
        }

        /// <summary>
        /// Registers a notification and returns the settled value after it.
        /// </summary>
        public bool SetValue(bool value)
        {
            m_count += value ? 1 : -1;
            return Value;
        }

        /// <summary>
        /// Makes the value true, as one outstanding true notification, forgetting what came before.
        /// </summary>
        public void Set()
        {
            m_count = 1;
        }

        /// <summary>
        /// Makes the value false, forgetting every notification seen so far.
        /// </summary>
        public void Reset()
        {
            m_count = 0;
        }
    }
}
