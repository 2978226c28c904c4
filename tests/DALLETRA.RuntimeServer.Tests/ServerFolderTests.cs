using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Text.RegularExpressions;
using System.Threading;
using DALLETRA.AddIns.Tests;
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
        /// The server's domain, based at a copy of the server's folder, with the server's own
        /// configuration, each port it names moved to a free one and GeoPlanet answered here. The
        /// domain stays to the end of the process: Mono crashes unloading it.
        /// </summary>
        public sealed class Server : IDisposable
        {
            public readonly string Folder = Path.Combine(Path.GetTempPath(), "DALLETRA.ServerFolderTests." + Guid.NewGuid().ToString("N"));
            public readonly string[] Endpoints;
            private readonly ConfiguredHost m_host;
            private readonly LocalServer m_geoPlanet = new LocalServer(request => Tuple.Create(200,
                "<places xmlns=\"http://where.yahooapis.com/v1/schema.rng\"><place><woeid>44418</woeid><placeTypeName code=\"7\">Town</placeTypeName>" +
                "<name>London</name><country code=\"GB\">United Kingdom</country><locality1 type=\"Town\">London</locality1>" +
                "<centroid><latitude>51.5</latitude><longitude>-0.12</longitude></centroid></place></places>"));

            public Server()
            {
                string server = Path.Combine(Folder, "Server");
                foreach (string file in Directory.GetFiles(s_serverFolder, "*", SearchOption.AllDirectories))
                {
                    string copy = Path.Combine(server, file.Substring(s_serverFolder.Length + 1));
                    Directory.CreateDirectory(Path.GetDirectoryName(copy));
                    File.Copy(file, copy);
                }
                // This assembly alone in a folder, so that its references bind to the server's files.
                string helper = Path.Combine(Folder, Path.GetFileName(typeof(ConfiguredHost).Assembly.Location));
                File.Copy(typeof(ConfiguredHost).Assembly.Location, helper);

                // Its configuration goes where the domain, and under Mono each transform domain, reads
                // it: the file named after the process's program (DALLETRA.RuntimeServer.exe.config
                // when the server runs as itself).
                AppDomain domain = AppDomain.CreateDomain("Server", null, new AppDomainSetup { ApplicationBase = server });
                var ports = new Dictionary<string, int>();
                File.WriteAllText(domain.SetupInformation.ConfigurationFile, Regex.Replace(File.ReadAllText(Path.Combine(server, "DALLETRA.RuntimeServer.exe.config")),
                    @"(?<=localhost:)\d+", m => (ports.ContainsKey(m.Value) ? ports[m.Value] : ports[m.Value] = HostTests.GetFreePort()).ToString())
                    .Replace("</configuration>", "<appSettings><add key=\"GeoPlanetBaseAddress\" value=\"" + m_geoPlanet.BaseAddress + "\" /></appSettings></configuration>"));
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
                m_geoPlanet.Dispose();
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

        /// <summary>
        /// A palette feature counts the input, in the project or in a remote group; an add-in looks
        /// the input up on GeoPlanet and sends the place it finds.
        /// </summary>
        private IProject CreateProject(string kind, out string expected)
        {
            if (kind != "add-in")
            {
                var counter = new DataProject<string, int>("P");
                IFeature feature = new Counter("Counter");
                IPlug input = feature.GetPlug("Increment");
                ISocket output = feature.GetSocket("Count");
                if (kind == "remote group")
                {
                    // The transform domain sends the count on to the server's own remote group endpoint.
                    var group = new RemoteFeatureGroup("Remote") { Uri = m_server.GetAddress("IRemoteFeatureGroupService") };
                    group.Add(feature);
                    Assert.True(group.AddGatewayPlug<string>("In") && group.AddGatewaySocket<int>("Out"));
                    Assert.True(group.InnerSockets.Single().Connect(input) && output.Connect(group.InnerPlugs.Single()));
                    feature = group;
                    input = group.GetPlug("In");
                    output = group.GetSocket("Out");
                }
                counter.Add(feature);
                Assert.True(counter.Input.Connect(input));
                Assert.True(output.Connect(counter.Output));
                expected = "1";
                return counter;
            }

            // As the editor does, from the files of an AddIns folder: 003's own, as the server runs
            // from a copy, since Mono binds the references of one file alike in every domain of the process.
            Assembly assembly = Assembly.LoadFrom(Path.Combine(s_serverFolder, "AddIns", "DALLETRA.AddIns.dll"));
            var geoPlanet = (ConnectorHost)Activator.CreateInstance(assembly.GetType("DALLETRA.AddIns.WebApis.GeoPlanet"));
            geoPlanet.GetType().GetMethod("SetValue").Invoke(geoPlanet, new object[] { "ApplicationId", "app" });
            var project = new DataProject<string, object>("P");
            project.Add(geoPlanet);
            Assert.True(project.Input.Connect(geoPlanet.GetPlug("Find")));
            Assert.True(geoPlanet.GetSocket("Result").Connect(project.Output));
            expected = "44418 London";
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
        [InlineData("remote group")]
        public void TheConfiguredHostRunsASavedProjectOfFeaturesAddInsOrARemoteGroup(string kind)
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
                object output = SerializationUtil.DeserializeFromBytes<object>(callback.Output.Single(), remotingFormatter);
                PropertyInfo woeId = output.GetType().GetProperty("WoeId");
                Assert.Equal(expected, woeId == null ? output.ToString() : woeId.GetValue(output) + " " + output.GetType().GetProperty("PlaceName").GetValue(output));
            }
            finally
            {
                factory.Abort();
            }
        }
    }
}
