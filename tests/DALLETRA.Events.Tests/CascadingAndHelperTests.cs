using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using DALLETRA.Events;
using Xunit;

namespace DALLETRA.Events.Tests
{
    /// <summary>
    /// The delegates target this object, so it must be serializable for them to round-trip.
    /// </summary>
    [Serializable]
    public class Chain
    {
        public List<string> Log = new List<string>();
        public bool Allow = true;

        // Generic, like the intercepts of the engine, so the method instantiation must round-trip too.
        public void Receive<T>(T value) { Log.Add("receive " + value); }

        public void Intercept(CascadingAction<int> next, int value)
        {
            Log.Add("intercept " + value);
            // Passing value + 1 makes the hand-off visible in the log. With Allow false, the chain
            // stops here.
            if (Allow) next.Invoke(value + 1);
        }
    }

    public class CascadingAndHelperTests
    {
        [Fact]
        public void CascadingChainStillRunsAfterSerializationRoundTrip()
        {
            var chain = new Chain();
            var action = new CascadingAction<int>(chain.Intercept, new CascadingAction<int>(chain.Receive<int>));

            var formatter = new BinaryFormatter();
            var stream = new MemoryStream();
            // The action and its target go in one graph, so the copied action calls the copied
            // Chain, whose log is checked below.
            formatter.Serialize(stream, new object[] { action, chain });
            stream.Position = 0;
            var copy = (object[])formatter.Deserialize(stream);

            // Serializing must not consume or detach the original chain.
            action.Invoke(1);      // the original keeps working once written
            Assert.Equal(new[] { "intercept 1", "receive 2" }, chain.Log);
            ((CascadingAction<int>)copy[0]).Invoke(5);
            Assert.Equal(new[] { "intercept 5", "receive 6" }, ((Chain)copy[1]).Log);
        }

        [Fact]
        public void FireIsolatesAThrowingHandlerButUnsafeFireDoesNot()
        {
            var log = new List<string>();
            GenericEventHandler<object, EventArgs<int>> handlers = (s, e) => { throw new InvalidOperationException("boom"); };
            handlers += (s, e) => log.Add("second " + e.Data);

            // Fire runs the second handler despite the first throwing. UnsafeFire propagates the
            // exception before the second handler runs, so only "second 1" is logged.
            EventHelper.Fire(handlers, this, new EventArgs<int>(1));
            var ex = Assert.Throws<InvalidOperationException>(() => EventHelper.UnsafeFire(handlers, this, new EventArgs<int>(2)));

            Assert.Equal("boom", ex.Message);
            Assert.Equal(new[] { "second 1" }, log);
        }
    }
}
