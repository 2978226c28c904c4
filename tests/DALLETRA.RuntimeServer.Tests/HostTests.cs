using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Threading;
using DALLETRA.FrameworkAdapter;
using DALLETRA.Serialization;
using DALLETRA.TransformFramework.Features.Projects;
using DALLETRA.TransformFramework.Server.Services;
using Xunit;

namespace DALLETRA.RuntimeServer.Tests
{
    // Behind the licence check: the host the server builds from endpoint arguments, reached by a
    // duplex client the way the adapters reach it.
    public class HostTests
    {
        /// <summary>
        /// Multiple lets the session-end callback arrive while Start may still be waiting for its
        /// reply.
        /// </summary>
        [CallbackBehavior(ConcurrencyMode = ConcurrencyMode.Multiple)]
        private sealed class Callback : IBasicProjectServiceCallback
        {
            public readonly ManualResetEvent Ended = new ManualResetEvent(false);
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
            // Port 0 makes the OS pick any free loopback port; stopping the listener releases it
            // so the host can bind it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Arguments come in triples of address, binding name and contract full name, the same
        /// shape the server's command line takes.
        /// </summary>
        internal static ServiceHost BuildHost(params string[] args)
        {
            Type program = Assembly.Load("DALLETRA.RuntimeServer").GetType("DALLETRA.RuntimeServer.Program");
            const BindingFlags flags = BindingFlags.Static | BindingFlags.NonPublic;
            // The second slot is the out parameter; Invoke writes ExtractArguments' result back
            // into it, and that result is what is passed to GetSelfDescribingServiceHost.
            object[] parameters = { args, null };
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
            var project = new DataProject<int, string>("P");
            Assert.True(project.Input.Connect(project.Output));
            // GetTempFileName creates the file; the finally block deletes it even if saving or
            // loading fails.
            string path = Path.GetTempFileName();
            byte[] projectBytes;
            try
            {
                FileSaver.Save<object>(project, path, fileFormatter);
                // The project is saved with the File context and then re-serialised with the
                // Remoting context and surrogates, the form the host is sent.
                projectBytes = SerializationUtil.SerializeToBytes(FileSaver.Load<object>(path, fileFormatter), remotingFormatter);
            }
            finally
            {
                File.Delete(path);
            }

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
                    channel.Start(ClientMode.Batch, projectBytes, SerializationUtil.SerializeToBytes(21, remotingFormatter));

                    // The session ends on a service thread; the wait gives up after 30 s rather
                    // than hanging the test.
                    Assert.True(callback.Ended.WaitOne(30000), "session end");
                    Assert.Equal(SessionEndReason.Completed, callback.Reason);
                    Assert.Equal("21", SerializationUtil.DeserializeFromBytes<object>(callback.Output, remotingFormatter));
                }
                finally
                {
                    // Abort drops the channel without a graceful close and runs before the host is
                    // disposed.
                    factory.Abort();
                }
            }
        }
    }
}
