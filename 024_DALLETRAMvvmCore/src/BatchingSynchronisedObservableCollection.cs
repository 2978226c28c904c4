using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Threading;

namespace DALLETRA.MvvmCore
{
    /// <summary>
    /// Holds back change notices between StartBatch and the matching EndBatch. When the outermost
    /// batch ends after any change, one Count notice and one Reset notice are raised.
    /// </summary>
    [Serializable]
    public class BatchingSynchronisedObservableCollection<T> : SynchronisedObservableCollection<T>
    {
        public BatchingSynchronisedObservableCollection()
        {
        }

        public void StartBatch()
        {
            Interlocked.Increment(ref m_batchDepth);
        }

        public void EndBatch()
        {
            if (Interlocked.Decrement(ref m_batchDepth) == 0 && m_changedInBatch)
            {
                m_changedInBatch = false;
                base.OnPropertyChanged(new PropertyChangedEventArgs("Count"));
                base.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }

        /// <summary>
        /// Runs the operation with the state inside one batch, ending the batch even if it throws.
        /// </summary>
        public void PerformBatchOperation(Action<object> operation, object state)
        {
            StartBatch();
            try
            {
                operation(state);
            }
            finally
            {
                EndBatch();
            }
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (m_batchDepth > 0)
            {
                m_changedInBatch = true;
                return;
            }
            base.OnPropertyChanged(e);
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (m_batchDepth > 0)
            {
                m_changedInBatch = true;
                return;
            }
            base.OnCollectionChanged(e);
        }

        private int m_batchDepth;
        private volatile bool m_changedInBatch;
    }
}
