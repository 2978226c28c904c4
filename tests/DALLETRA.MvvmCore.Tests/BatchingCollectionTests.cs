using System.Collections.Generic;
using System.Collections.Specialized;
using Xunit;

namespace DALLETRA.MvvmCore.Tests
{
    public class BatchingCollectionTests
    {
        [Fact]
        public void NoticesWaitForOutermostEndBatchAndBecomeOneReset()
        {
            var collection = new BatchingSynchronisedObservableCollection<int>();
            var actions = new List<NotifyCollectionChangedAction>();
            collection.CollectionChanged += (s, e) => actions.Add(e.Action);

            collection.StartBatch();
            collection.PerformBatchOperation(o => { collection.Add(1); collection.Add(2); }, null);
            Assert.Empty(actions);
            collection.EndBatch();
            collection.Add(3);

            Assert.Equal(new[] { NotifyCollectionChangedAction.Reset, NotifyCollectionChangedAction.Add }, actions.ToArray());
        }
    }
}
