/*
 * Runs the runtime server's own host-building code through reflection and drives the resulting
 * host over a net.tcp duplex channel. BuildHost passes endpoint arguments to the program's
 * ExtractArguments and hands what it produced to GetSelfDescribingServiceHost. GetFreePort and a
 * fresh Guid give each host its own address. One test sends a saved project and an input, then
 * waits for the callback to report the session's end. The other runs a counter in a remote group
 * on the host, aborts the host, and expects the next input to fail.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Threading;
using DALLETRA.FrameworkAdapter;
using DALLETRA.Resources;
using DALLETRA.Serialization;
using DALLETRA.TransformFramework;
using DALLETRA.TransformFramework.Connections;
using DALLETRA.TransformFramework.Features.Counters;
using DALLETRA.TransformFramework.Features.Projects;
using DALLETRA.TransformFramework.Features.Specialist;
using DALLETRA.TransformFramework.Server;
using DALLETRA.TransformFramework.Server.Services;
using Xunit;

namespace DALLETRA.RuntimeServer.Tests
{
    // Behind the licence check: the host the server builds from endpoint arguments, reached by a
    // duplex client the way the adapters reach it.
    public class HostTests
    {
        /// <summary>
        /// Multiple concurrency lets WCF dispatch callbacks to this instance without serialising
        /// them one at a time.
        /// </summary>
        [CallbackBehavior(ConcurrencyMode = ConcurrencyMode.Multiple)]
        private sealed class Callback : IBasicProjectServiceCallback
        {
            /// <summary>
            /// Set by OnSessionEnded; the test waits on it before reading Output and Reason, so it
            /// sees the values written before the set.
            /// </summary>
            public readonly ManualResetEvent Ended = new ManualResetEvent(false);
            /// <summary>
            /// Keeps only the latest data callback, because each OnDataReceived overwrites the
            /// previous one.
            /// </summary>
            public byte[] Output;
            public SessionEndReason Reason;

            public void OnSignalReceived() { }
            public void OnDataReceived(byte[] outputData) { Output = outputData; }
            public void OnError(Error error) { }
            public void OnWrite(string value) { }
            public void OnSessionEnded(SessionEndReason reason) { Reason = reason; Ended.Set(); }
            public void Ping() { }
        }

        internal static int GetFreePort()
        {
            // Port 0 asks the OS for a free loopback port. The listener stops at once so the host
            // can bind that number later.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        internal static ServiceHost BuildHost(params string[] args)
        {
            // Reflection reaches the program's non-public static methods, so the host comes from
            // the same code the server uses on its arguments.
            Type program = Assembly.Load("DALLETRA.RuntimeServer").GetType("DALLETRA.RuntimeServer.Program");
            const BindingFlags flags = BindingFlags.Static | BindingFlags.NonPublic;
            // The second element is null on entry, is filled by ExtractArguments through its
            // by-ref parameter, and is then passed on to build the host.
            object[] parameters = { args, null };
            // A false return means the arguments were rejected, which fails the test before any
            // host is built.
            Assert.True((bool)program.GetMethod("ExtractArguments", flags).Invoke(null, parameters));
            return (ServiceHost)program.GetMethod("GetSelfDescribingServiceHost", flags).Invoke(null, new[] { parameters[1] });
        }

        [Fact]
        public void AClientRunsASavedProjectOnTheHostAndHearsItsOutputAndEnd()
        {
            var fileFormatter = new GenericNormalisingBinaryFormatter { Context = new StreamingContext(StreamingContextStates.File) };
            var remotingFormatter = new GenericNormalisingBinaryFormatter
            {
                Context = new StreamingContext(StreamingContextStates.Remoting),
                SurrogateSelector = new CrossPlatformSurrogateSelector()
            };
            // Input is wired straight to output, so the 21 sent below is expected back as "21".
            var project = new DataProject<int, string>("P");
            Assert.True(project.Input.Connect(project.Output));
            string path = Path.GetTempFileName();
            byte[] projectBytes;
            try
            {
                // The project makes a round trip through a file before being reserialised for
                // remoting, so the host receives a project as it comes from a saved file.
                FileSaver.Save<object>(project, path, fileFormatter);
                projectBytes = SerializationUtil.SerializeToBytes(FileSaver.Load<object>(path, fileFormatter), remotingFormatter);
            }
            finally
            {
                File.Delete(path);
            }

            // A fresh port plus a Guid path gives this run a distinct address.
            string address = string.Format("net.tcp://127.0.0.1:{0}/Controller/{1}", GetFreePort(), Guid.NewGuid());
            using (ServiceHost host = BuildHost(address, "TcpBinding", typeof(IBasicProjectService).FullName))
            {
                host.Open();
                var callback = new Callback();
                var factory = new DuplexChannelFactory<IBasicProjectService>(new InstanceContext(callback),
                    BindingHelper.CreateBinding("TcpBinding"), new EndpointAddress(address));
                IBasicProjectService channel = factory.CreateChannel();
                try
                {
                    // Sends the serialised project and input 21 in batch mode; results arrive only
                    // through the callback.
                    channel.Start(ClientMode.Batch, projectBytes, SerializationUtil.SerializeToBytes(21, remotingFormatter));

                    // Waits at most 30 seconds, so a lost session-end fails the test with "session
                    // end" instead of hanging it.
                    Assert.True(callback.Ended.WaitOne(30000), "session end");
                    Assert.Equal(SessionEndReason.Completed, callback.Reason);
                    Assert.Equal("21", SerializationUtil.DeserializeFromBytes<object>(callback.Output, remotingFormatter));
                }
                finally
                {
                    // Abort drops the factory without a graceful close, so a failed assertion
                    // doesn't wait on close timeouts.
                    factory.Abort();
                }
            }
        }

        /// <summary>
        /// A counter in a remote group on the host, the group in a project run where it was built;
        /// once the host is gone, the next input fails to reach the group, as the binding's send
        /// timeout (the test configuration's) ends the call.
        /// </summary>
        [Fact]
        public void ASendToARemoteGroupWhoseHostIsGoneUnloadsTheGroupAndRaisesTheError()
        {
            string address = string.Format("net.tcp://127.0.0.1:{0}/Controller/{1}", GetFreePort(), Guid.NewGuid());
            var project = new DataProject<string, int>("P");
            // IncludeErrorSocket adds the Error socket that a handler listens on below. Uri aims
            // the group at the host that is built later.
            var group = new RemoteFeatureGroup("Remote") { Uri = address, IncludeErrorSocket = true };
            var counter = new Counter("Counter");
            group.Add(counter);
            Assert.True(group.AddGatewayPlug<string>("In") && group.AddGatewaySocket<int>("Out"));
            // The inner gateway socket feeds Increment, and Count feeds the inner plug that leaves
            // the group as Out.
            Assert.True(group.InnerSockets.Single().Connect(counter.GetPlug("Increment")) && counter.GetSocket("Count").Connect(group.InnerPlugs.Single()));
            project.Add(group);
            Assert.True(project.Input.Connect(group.GetPlug("In")) && group.GetSocket("Out").Connect(project.Output));
            // Prepared, enabled and coordinator started before any input, in the same order
            // ProjectRunner.Load uses.
            project.PrepareForExecution();
            project.Enabled = true;
            ThreadCoordinator.GetCoordinator().Start();
            var entry = (IDataPlug<string>)project.EntryPoint;
            var counts = new BlockingCollection<int>();
            var errors = new BlockingCollection<string>();

            using (ServiceHost host = BuildHost(address, "TcpBinding", typeof(IRemoteFeatureGroupService).FullName))
            using (new SocketDataHandler<int>(project.ExitPoint, counts.Add))
            using (new SocketDataHandler<IError>(group.GetSocket("Error"), e => errors.Add(e.Description)))
            {
                host.Open();
                // Marked running before the first Receive, so the features see the project running
                // when data arrives.
                project.IsRunning = true;
                try
                {
                    entry.Receive("a");
                    int count;
                    Assert.True(counts.TryTake(out count, 30000), "the remote group's count");
                    Assert.True(group.IsRemoteLoaded);

                    // Abort removes the host without closing its sessions, so the group's next
                    // send finds no listener.
                    host.Abort();

                    // The second send ends at the binding's send timeout and throws. The group
                    // then reports itself unloaded and sends the same text on Error.
                    var error = Assert.Throws<TransformException>(() => entry.Receive("b"));
                    Assert.Equal(TextResources.ErrMsg_RemoteGroupStoppedRunning, error.Message);
                    Assert.False(group.IsRemoteLoaded);
                    Assert.Contains(TextResources.ErrMsg_RemoteGroupStoppedRunning, errors.ToArray());
                }
                finally
                {
                    // Cleared in finally, so a failed assertion doesn't leave the project running.
                    project.IsRunning = false;
                }
            }
        }
    }
}
