using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using DALLETRA.Events;
using Xunit;

namespace DALLETRA.Events.Tests
{
    /// <summary>
    /// Unused is never given to a publisher constructor, so it is always an unsupported key.
    /// </summary>
    public enum TestEvent { Opened, Closed, Unused }

    /// <summary>
    /// Serializable so the recorders can travel in the serialized test graphs below.
    /// </summary>
    [Serializable]
    public class Recorder : IKeyedEventSubscriber<TestEvent>
    {
        public readonly string Name;
        public readonly List<string> Log;
        public Recorder(string name, List<string> log) { Name = name; Log = log; }

        public void OnEvent(object sender, KeyedEventArgs<TestEvent> args)
        {
            // Log is locked because asynchronous firing may call OnEvent from another thread.
            lock (Log) Log.Add(Name + ":" + args.Key + ":" + ((EventArgs<int>)args.InnerEventArgs).Data);
        }
    }

    public class KeyedEventPublisherTests
    {
        [Fact]
        public void SubscribersGetOnlyTheirKeyUntilTheyUnsubscribe()
        {
            var log = new List<string>();
            // The constructor fixes the supported keys. Subscribe and Fire ignore any other key.
            var publisher = new KeyedEventPublisher<TestEvent>(TestEvent.Opened, TestEvent.Closed);
            var a = new Recorder("a", log);

            publisher.Subscribe(TestEvent.Opened, a);
            publisher.Subscribe(TestEvent.Unused, a);          // unknown key: ignored
            publisher.Fire(TestEvent.Opened, this, new EventArgs<int>(1));
            // Closed is supported but has no subscriber, so it logs nothing.
            publisher.Fire(TestEvent.Closed, this, new EventArgs<int>(2));
            publisher.Fire(TestEvent.Unused, this, new EventArgs<int>(3));
            ((KeyedEventPublisherBase<TestEvent>)publisher).Unsubscribe(TestEvent.Opened, a);
            publisher.Fire(TestEvent.Opened, this, new EventArgs<int>(4));

            Assert.Equal(new[] { "a:Opened:1" }, log);
            Assert.False(publisher.SupportsEvent(TestEvent.Unused));
        }

        [Fact]
        public void AsynchronousFireNotifiesOnAnotherThread()
        {
            var publisher = new KeyedEventPublisher<TestEvent>(TestEvent.Opened);
            var done = new ManualResetEvent(false);
            int thread = -1;
            publisher.Subscribe(TestEvent.Opened, new Callback(() => { thread = Thread.CurrentThread.ManagedThreadId; done.Set(); }));

            // The trailing true requests asynchronous notification.
            publisher.Fire(TestEvent.Opened, this, EventArgs.Empty, true);

            // The wait is bounded at five seconds so a missing notification fails instead of
            // hanging.
            Assert.True(done.WaitOne(5000));
            Assert.NotEqual(Thread.CurrentThread.ManagedThreadId, thread);
        }

        [Fact]
        public void PrioritisedSubscribersRunInPriorityOrderAndAreNotSerialized()
        {
            var log = new List<string>();
            var publisher = new PrioritisedKeyedEventPublisher<TestEvent, EventPriority>(TestEvent.Opened);
            publisher.Subscribe(TestEvent.Opened, EventPriority.Lowest, new Recorder("low", log));
            // Without a priority, the expected order places this subscriber between Highest and
            // Lowest.
            publisher.Subscribe(TestEvent.Opened, new Recorder("default", log));
            publisher.Subscribe(TestEvent.Opened, EventPriority.Highest, new Recorder("high", log));
            var removed = new Recorder("removed", log);
            publisher.Subscribe(TestEvent.Opened, EventPriority.Higher, removed);
            // Unsubscribing names the same priority that was used to subscribe.
            publisher.Unsubscribe(TestEvent.Opened, EventPriority.Higher, removed);

            publisher.Fire(TestEvent.Opened, this, new EventArgs<int>(1));
            Assert.Equal(new[] { "high:Opened:1", "default:Opened:1", "low:Opened:1" }, log);

            // Features hold these publishers; their subscribers resubscribe once deserialized, so
            // the subscriptions themselves do not travel.
            var formatter = new BinaryFormatter();
            var stream = new MemoryStream();
            formatter.Serialize(stream, new object[] { publisher, log });
            stream.Position = 0;
            var copy = (object[])formatter.Deserialize(stream);
            var copiedLog = (List<string>)copy[1];
            // The log came across with the publisher still holding the first run's entries. It is
            // cleared so that only notifications after deserialization count; had the old
            // subscribers travelled, they would write into this same copy.
            copiedLog.Clear();
            var copiedPublisher = (PrioritisedKeyedEventPublisher<TestEvent, EventPriority>)copy[0];
            copiedPublisher.Subscribe(TestEvent.Opened, new Recorder("again", copiedLog));
            copiedPublisher.Fire(TestEvent.Opened, this, new EventArgs<int>(2));
            Assert.Equal(new[] { "again:Opened:2" }, copiedLog);
        }

        [Fact]
        public void DataSubscriberMayUnsubscribeItselfWhileNotified()
        {
            var publisher = new KeyedDataEventPublisher<TestEvent>(TestEvent.Opened);
            var log = new List<string>();
            // The subscriber removes itself during Fire. The other subscriber is still notified
            // that time, and "once" does not run on the next Fire.
            var once = new DataCallback(s => { log.Add("once"); publisher.Unsubscribe(TestEvent.Opened, s); });
            publisher.Subscribe(TestEvent.Opened, once);
            publisher.Subscribe(TestEvent.Opened, new DataCallback(s => log.Add("always")));

            publisher.Fire(TestEvent.Opened, this, new EventArgs<int>(1));
            publisher.Fire(TestEvent.Opened, this, new EventArgs<int>(2));

            Assert.Equal(new[] { "once", "always", "always" }, log);
        }

        class DataCallback : IKeyedDataEventSubscriber<TestEvent>
        {
            readonly Action<DataCallback> m_action;
            public DataCallback(Action<DataCallback> action) { m_action = action; }
            public void OnEvent<TData>(object sender, KeyedEventArgs<TestEvent, TData> args) { m_action(this); }
        }

        class Callback : IKeyedEventSubscriber<TestEvent>
        {
            readonly Action m_action;
            public Callback(Action action) { m_action = action; }
            public void OnEvent(object sender, KeyedEventArgs<TestEvent> args) { m_action(); }
        }
    }
}
