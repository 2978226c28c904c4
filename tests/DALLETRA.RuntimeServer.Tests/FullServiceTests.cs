using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Runtime.Serialization;
using System.ServiceModel;
using DALLETRA.FrameworkAdapter;
using DALLETRA.Resources;
using DALLETRA.Serialization;
using DALLETRA.TransformFramework.Features.Math;
using DALLETRA.TransformFramework.Features.Projects;
using DALLETRA.TransformFramework.InterruptBehaviours;
using DALLETRA.TransformFramework.Server;
using DALLETRA.TransformFramework.Server.Services;
using DALLETRA.TransformFramework.ServiceTypes;
using Xunit;

namespace DALLETRA.RuntimeServer.Tests
{
    // Behind the licence check, as HostTests: what reaches the clients of the server's host.
    public class FullServiceTests
    {
        /// <summary>
        /// Multiple lets callbacks arrive on several threads at once, including while Start or
        /// Resume is still waiting for its reply.
        /// </summary>
        [CallbackBehavior(ConcurrencyMode = ConcurrencyMode.Multiple)]
        private sealed class Callback : IFullProjectStatusServiceCallback
        {
            /// <summary>
            /// Events are queued in arrival order and taken one at a time, so the tests check the
            /// order of callbacks as well as their kind.
            /// </summary>
            public readonly BlockingCollection<string> Events = new BlockingCollection<string>();
            public byte[] Output;
            public Error Error;

            public void OnSignalReceived() { }
            public void OnDataReceived(byte[] outputData) { Output = outputData; Events.Add("data"); }
            public void OnError(Error error) { Error = error; Events.Add("error"); }
            public void OnWrite(string value) { }
            public void OnSessionEnded(SessionEndReason reason) { Events.Add("end " + reason); }
            public void Ping() { }
            public void OnInterruptBlocked(string[] name, int threadId) { Events.Add("blocked " + string.Join(".", name)); }
            public void OnInterruptReleased(string[] name, int threadId) { }
            public void OnEnabledChanged(string[] name, bool enabled) { }
            public void OnBusyChanged(string[] name, bool busy) { }
            public void OnLoadedChanged(string[] name, bool loaded) { }
        }

        /// <summary>
        /// This one formatter both writes the start arguments and reads Output back, so both ends
        /// of each round trip use the Remoting context and the same surrogates.
        /// </summary>
        private static readonly IGenericFormatter s_formatter = new GenericNormalisingBinaryFormatter
        {
            Context = new StreamingContext(StreamingContextStates.Remoting),
            SurrogateSelector = new CrossPlatformSurrogateSelector()
        };

        /// <summary>Opens the server's host for the contract and hands a client channel to the action.</summary>
        private static void WithHost(Type contract, Callback callback, Action<IBasicProjectService> action)
        {
            // A fresh port and a new GUID path keep every host on its own address.
            string address = string.Format("net.tcp://127.0.0.1:{0}/Controller/{1}", HostTests.GetFreePort(), Guid.NewGuid());
            using (ServiceHost host = HostTests.BuildHost(address, "TcpBinding", contract.FullName))
            {
                host.Open();
                // The contract is known only at run time, so the generic duplex factory is built
                // and its parameterless CreateChannel is called through reflection.
                var factory = (ChannelFactory)Activator.CreateInstance(typeof(DuplexChannelFactory<>).MakeGenericType(contract),
                    new InstanceContext(callback), BindingHelper.CreateBinding("TcpBinding"), new EndpointAddress(address));
                try
                {
                    // The cast means every contract passed in must derive from
                    // IBasicProjectService.
                    action((IBasicProjectService)factory.GetType().GetMethod("CreateChannel", Type.EmptyTypes).Invoke(factory, null));
                }
                finally
                {
                    // Abort drops the channel without a graceful close and runs before the host is
                    // disposed.
                    factory.Abort();
                }
            }
        }

        [Theory]
        [InlineData(typeof(IFullProjectService))]
        [InlineData(typeof(IFullProjectStatusService))]
        public void AFullClientHearsTheBreakpointThenTheDataAndEndOnceResumed(Type contract)
        {
            var project = new DataProject<int, string>("P");
            Assert.True(project.Input.Connect(project.Output));
            ((IInterruptible)project.Input).InterruptBehaviour = new PauseBehaviour();
            var callback = new Callback();
            string next;

            WithHost(contract, callback, channel =>
            {
                channel.Start(ClientMode.Interactive, SerializationUtil.SerializeToBytes(project, s_formatter),
                    SerializationUtil.SerializeToBytes(21, s_formatter));
                // The pause on Input blocks the run before any data flows. The callback joins the
                // name parts with '.', so the blocked item reads "P.Entry".
                Assert.True(callback.Events.TryTake(out next, 30000));
                Assert.Equal("blocked P.Entry", next);

                ((IFullProjectService)channel).Resume();

                // After Resume, the data callback must come before the session-end callback, and
                // each wait is capped at 30 s.
                Assert.True(callback.Events.TryTake(out next, 30000));
                Assert.Equal("data", next);
                Assert.True(callback.Events.TryTake(out next, 30000));
                Assert.Equal("end " + SessionEndReason.Completed, next);
                // Input is wired straight to Output of a DataProject<int, string>, so the int 21
                // comes back as the string "21".
                Assert.Equal("21", SerializationUtil.DeserializeFromBytes<object>(callback.Output, s_formatter));
            });
        }

        [Fact]
        public void AFeatureErrorReachesTheClientWithItsOwnMessageAndSource()
        {
            var project = new DataProject<double[], double>("P");
            var average = new Average("Average");
            project.Add(average);
            Assert.True(project.Input.Connect(average.GetPlug("Values")));
            Assert.True(average.GetSocket("Result").Connect(project.Output));
            var callback = new Callback();
            string next;

            WithHost(typeof(IBasicProjectService), callback, channel =>
            {
                // An empty array gives Average no values, which raises the feature error checked
                // below.
                channel.Start(ClientMode.Batch, SerializationUtil.SerializeToBytes(project, s_formatter),
                    SerializationUtil.SerializeToBytes(new double[0], s_formatter));
                Assert.True(callback.Events.TryTake(out next, 30000));
                Assert.Equal("error", next);
            });

            // Error is assigned before "error" is queued, so it is set once the take succeeds. The
            // source is the project name and the feature name joined with '.'.
            Assert.Equal("An error occurred. Source: P.Average. Description: " + TextResources.ErrMsg_NoValuesForCalculation,
                ServiceCallbackHelper.GetErrorDescription(callback.Error));
        }
    }
}
