using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Text.RegularExpressions;
using System.Threading;
using DALLETRA.FrameworkAdapter;
using DALLETRA.Serialization;
using DALLETRA.TransformFramework.Connections;
using DALLETRA.TransformFramework.Features;
using DALLETRA.TransformFramework.Features.Counters;
using DALLETRA.TransformFramework.Features.Projects;
using DALLETRA.TransformFramework.Features.Specialist;
using DALLETRA.TransformFramework.Server;
using DALLETRA.TransformFramework.Server.Services;
using Xunit;

namespace DALLETRA.RuntimeServer.Tests
{
    /// <summary>
    /// Opens the program's configured host in the server's domain; a type of its own, so that it
    /// loads there without the test framework.
    /// </summary>
    public sealed class ConfiguredHost : MarshalByRefObject
    {
        private ServiceHost m_host;

        public string[] Open()
        {
            Type program = Assembly.Load("DALLETRA.RuntimeServer").GetType("DALLETRA.RuntimeServer.Program");
            m_host = (ServiceHost)program.GetMethod("GetConfiguredServiceHost", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
            m_host.Open();
            return m_host.Description.Endpoints.Select(e => e.Contract.ContractType.Name + " " + e.Address.Uri).ToArray();
        }

        public void Close()
        {
            m_host.Abort();
        }
    }

    // Behind the licence check: the host the server builds from its own configuration, in a domain
    // based at 003's build folder as the program is, so that its transform domains find features and
    // add-ins only where the program's would.
    public class ServerFolderTests : IClassFixture<ServerFolderTests.Server>
    {
        private static readonly string s_serverFolder = GetServerFolder();
        private readonly Server m_server;

        public ServerFolderTests(Server server)
        {
            m_server = server;
        }

        /// <summary>003's build output, beside this project's: tests/X/bin/Config/net48.</summary>
        private static string GetServerFolder()
        {
            var bin = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
            string root = bin.Parent.Parent.Parent.Parent.Parent.FullName;
            return Path.Combine(root, "003_DALLETRARuntimeServer", "bin", bin.Parent.Name, bin.Name);
        }

        /// <summary>
        /// The server's domain, with the server's own configuration, each port it names moved to a
        /// free one. The domain stays to the end of the process: Mono crashes unloading it.
        /// </summary>
        public sealed class Server : IDisposable
        {
            public readonly string Folder = Path.Combine(Path.GetTempPath(), "DALLETRA.ServerFolderTests." + Guid.NewGuid().ToString("N"));
            public readonly string[] Endpoints;
            private readonly ConfiguredHost m_host;

            public Server()
            {
                Directory.CreateDirectory(Folder);
                var ports = new Dictionary<string, int>();
                string config = Path.Combine(Folder, "server.config");
                File.WriteAllText(config, Regex.Replace(File.ReadAllText(Path.Combine(s_serverFolder, "DALLETRA.RuntimeServer.exe.config")),
                    @"(?<=localhost:)\d+", m => (ports.ContainsKey(m.Value) ? ports[m.Value] : ports[m.Value] = GetFreePort()).ToString()));
                // This assembly alone in a folder, so that its references bind to the server's files.
                string helper = Path.Combine(Folder, Path.GetFileName(typeof(ConfiguredHost).Assembly.Location));
                File.Copy(typeof(ConfiguredHost).Assembly.Location, helper);

                AppDomain domain = AppDomain.CreateDomain("Server", null, new AppDomainSetup { ApplicationBase = s_serverFolder, ConfigurationFile = config });
                m_host = (ConfiguredHost)domain.CreateInstanceFromAndUnwrap(helper, typeof(ConfiguredHost).FullName);
                Endpoints = m_host.Open();
            }

            public string GetAddress(string contractName)
            {
                return Endpoints.Single(e => e.StartsWith(contractName + " ")).Split(' ')[1];
            }

            public void Dispose()
            {
                m_host.Close();
                Directory.Delete(Folder, true);
            }
        }

        [CallbackBehavior(ConcurrencyMode = ConcurrencyMode.Multiple)]
        private sealed class Callback : IBasicProjectServiceCallback
        {
            public readonly ManualResetEvent Ended = new ManualResetEvent(false);
            public readonly List<byte[]> Output = new List<byte[]>();

            public void OnSignalReceived() { }
            public void OnDataReceived(byte[] outputData) { Output.Add(outputData); }
            public void OnError(Error error) { }
            public void OnWrite(string value) { }
            public void OnSessionEnded(SessionEndReason reason) { Ended.Set(); }
            public void Ping() { }
        }

        private static int GetFreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// A palette feature counts the input; an add-in, not configured, sends its own error and
        /// calls no web API.
        /// </summary>
        private IProject CreateProject(string kind, out string expected)
        {
            if (kind == "feature")
            {
                var counter = new DataProject<string, int>("P");
                var feature = new Counter("Counter");
                counter.Add(feature);
                Assert.True(counter.Input.Connect(feature.GetPlug("Increment")));
                Assert.True(feature.GetSocket("Count").Connect(counter.Output));
                expected = "1";
                return counter;
            }

            // As the editor does, from the files of an AddIns folder: a copy of the server's, since
            // Mono binds the references of one file alike in every domain of the process.
            string addIns = Directory.CreateDirectory(Path.Combine(m_server.Folder, "AddIns")).FullName;
            foreach (string file in Directory.GetFiles(Path.Combine(s_serverFolder, "AddIns")))
                File.Copy(file, Path.Combine(addIns, Path.GetFileName(file)), true);
            Assembly assembly = Assembly.LoadFrom(Path.Combine(addIns, "DALLETRA.AddIns.dll"));
            var geoPlanet = (ConnectorHost)Activator.CreateInstance(assembly.GetType("DALLETRA.AddIns.WebApis.GeoPlanet"));
            geoPlanet.IncludeErrorSocket = true;
            var project = new DataProject<string, IError>("P");
            project.Add(geoPlanet);
            Assert.True(project.Input.Connect(geoPlanet.GetPlug("Find")));
            Assert.True(geoPlanet.GetSocket("Error").Connect(project.Output));
            expected = (string)assembly.GetType("DALLETRA.AddIns.Properties.Resources").GetProperty("ErrMsg_NoApplicationSettings").GetValue(null);
            return project;
        }

        [Fact]
        public void TheConfiguredHostOpensItsEndpointsEachOnAPortOfItsOwn()
        {
            Assert.Equal(new[] { "IBasicProjectService", "IFullProjectService", "IFullProjectStatusService", "IRemoteFeatureGroupService" },
                m_server.Endpoints.Select(e => e.Split(' ')[0]).OrderBy(e => e));
            Assert.Equal(4, m_server.Endpoints.Select(e => new Uri(e.Split(' ')[1]).Port).Distinct().Count());
        }

        [Theory]
        [InlineData("feature")]
        [InlineData("add-in")]
        public void TheConfiguredHostRunsASavedProjectOfFeaturesOrAddIns(string kind)
        {
            var fileFormatter = new GenericNormalisingBinaryFormatter
            {
                Context = new StreamingContext(StreamingContextStates.File),
                SurrogateSelector = new CrossPlatformSurrogateSelector()
            };
            var remotingFormatter = new GenericNormalisingBinaryFormatter
            {
                Context = new StreamingContext(StreamingContextStates.Remoting),
                SurrogateSelector = new CrossPlatformSurrogateSelector()
            };
            string expected;
            string path = Path.Combine(m_server.Folder, kind + ".mi2proj");
            FileSaver.Save<object>(CreateProject(kind, out expected), path, fileFormatter);
            byte[] projectBytes = SerializationUtil.SerializeToBytes(FileSaver.Load<object>(path, fileFormatter), remotingFormatter);

            var callback = new Callback();
            var factory = new DuplexChannelFactory<IBasicProjectService>(new InstanceContext(callback), BindingHelper.CreateBinding("TcpBinding"),
                new EndpointAddress(m_server.GetAddress("IBasicProjectService")));
            try
            {
                factory.CreateChannel().Start(ClientMode.Batch, projectBytes, SerializationUtil.SerializeToBytes("London", remotingFormatter));

                Assert.True(callback.Ended.WaitOne(30000), "session end");
                Assert.Equal(expected, SerializationUtil.DeserializeFromBytes<object>(callback.Output.Single(), remotingFormatter).ToString());
            }
            finally
            {
                factory.Abort();
            }
        }

        /// <summary>A remote feature group reaches the server's endpoint over the binding it names.</summary>
        [Fact]
        public void ARemoteFeatureGroupLoadsOnTheServer()
        {
            var project = new DataProject<string, string>("P");
            var group = new RemoteFeatureGroup("Remote") { Uri = m_server.GetAddress("IRemoteFeatureGroupService") };
            project.Add(group);
            var loaded = new ManualResetEvent(false);
            Assert.True(group.GetSocket("Loaded").Connect(new SignalPlug("Catch", () => loaded.Set())));
            project.PrepareForExecution();
            project.Enabled = true;

            ((ISignalPlug)group.GetPlug("Load")).Receive();

            Assert.True(loaded.WaitOne(30000), "loaded");
        }
    }
}
