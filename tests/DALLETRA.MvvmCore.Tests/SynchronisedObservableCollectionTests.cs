using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using DALLETRA.MvvmCore;
using Xunit;

namespace DALLETRA.MvvmCore.Tests
{
    public class SynchronisedObservableCollectionTests
    {
        [Fact]
        public void RangeNoticesSuitCollectionViewsAndNameOnlyRemovedItems()
        {
            var collection = new SynchronisedObservableCollection<string>();
            var notices = new List<NotifyCollectionChangedEventArgs>();
            collection.CollectionChanged += (s, e) => notices.Add(e);

            // AddRange raises one Reset, since collection views accept no Add notice for several
            // items.
            collection.AddRange(new[] { "a", "b", "c" });
            // "x" is not in the collection, so the Remove notice lists only "b".
            collection.RemoveRange(new[] { "b", "x" });

            Assert.Equal(NotifyCollectionChangedAction.Reset, notices[0].Action);
            Assert.Equal(NotifyCollectionChangedAction.Remove, notices[1].Action);
            Assert.Equal(new[] { "b" }, notices[1].OldItems.Cast<string>());
            Assert.Equal(new[] { "a", "c" }, collection);
        }
    }
}
