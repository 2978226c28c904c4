using System;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.ServiceModel;
using DALLETRA.FrameworkAdapter;
using DALLETRA.LicenceFacilitator;
using DALLETRA.Serialization;
using DALLETRA.TransformFramework;
using DALLETRA.TransformFramework.Features.Projects;
using DALLETRA.TransformFramework.Server.Services;
using Xunit;

namespace DALLETRA.FrameworkAdapter.Tests
{
    // The licensing stand-in refuses every key, so no licence is ever found: the adapters' own
    // work is reached past their licence check only where the adapter hands it on.
    public class FrameworkAdapterTests
    {
        /// <summary>A project whose entry point feeds its exit point, int in, string out.</summary>
        internal static DataProject<int, string> BuildPassThroughProject()
        {
            // Internal so that AdapterTests can build the same project.
            var project = new DataProject<int, string>("P");
            // Input feeds Output directly, so an int comes back as its string form: 21 gives "21".
            Assert.True(project.Input.Connect(project.Output));
            return project;
        }

        [Fact]
        public void ProjectAdapterRunsAProjectInProcess()
        {
            var project = BuildPassThroughProject();
            // The coordinator is started for the in-process run and stopped in finally so it does
            // not stay running after the test.
            ThreadCoordinator.GetCoordinator().Start();
            try
            {
                using (var adapter = new ProjectAdapter(project))
                {
                    // The second argument, 10000, bounds how long each run may take.
                    Assert.Equal("21", adapter.Invoke<int, string>(21, 10000));
                    // A second run reuses the exit handler after its reset.
                    Assert.Equal("5", adapter.Invoke<int, string>(5, 10000));
                    // The untyped call, which passes only a timeout, is refused on this project.
                    Assert.Throws<InvalidOperationException>(() => adapter.Invoke(10000));
                }
            }
            finally
            {
                ThreadCoordinator.GetCoordinator().Stop();
            }
        }

        [Fact]
        public void AdaptersRefuseWithoutALicence()
        {
            // The licence check comes before any file access, so the missing path gives a
            // LicenceException, not a file error.
            using (var direct = new DirectAdapter())
                Assert.Throws<LicenceException>(() => direct.Load("no-such-file"));

            string path = Path.GetTempFileName();
            try
            {
                // File context, as for a project saved to disk.
                var formatter = new GenericNormalisingBinaryFormatter { Context = new StreamingContext(StreamingContextStates.File) };
                FileSaver.Save<object>(BuildPassThroughProject(), path, formatter);
                // The licence check fails before the endpoint is used, so nothing needs to listen
                // on port 8019.
                var adapter = new OneTimeExecutionAdapter("net.tcp://127.0.0.1:8019/Controller/refused", new NetTcpBinding(SecurityMode.None));
                Assert.Throws<LicenceException>(() => adapter.Execute(path, (object)1));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void ClientRegistrarRefusesAnUnvalidatedKey()
        {
            var clientId = Guid.NewGuid();

            // The key is refused, so no record is made and GetStatus then finds nothing for it.
            Assert.Equal(RegistrationResult.KeyIsNotValid, ClientRegistrar.RegisterLicence("AAAAA-BBBBB-CCCCC-DDDDD-EEEEE", "Jo Smith", clientId));
            Assert.True(ClientRegistrar.GetStatus("AAAAA-BBBBB-CCCCC-DDDDD-EEEEE", clientId).NotFound);
        }

        /// <summary>
        /// Each way a session can end maps to exactly one run status.
        /// </summary>
        [Theory]
        [InlineData(SessionEndReason.Completed, OperationStatus.Ok)]
        [InlineData(SessionEndReason.Aborted, OperationStatus.Aborted)]
        [InlineData(SessionEndReason.ProjectTimedOut, OperationStatus.ServiceTimedOut)]
        [InlineData(SessionEndReason.RemoteGroupUnloaded, OperationStatus.ServiceEndUnknown)]
        public void SessionEndReasonsGiveTheRunsStatus(SessionEndReason reason, OperationStatus expected)
        {
            var adapter = new OneTimeExecutionAdapter("net.tcp://127.0.0.1:8019/Controller/ended", new NetTcpBinding(SecurityMode.None));
            Type baseType = typeof(ProjectRuntimeAdapterBase<IBasicProjectService>);
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;

            // OnSessionEnded is called directly, so no session or listener is needed.
            baseType.GetMethod("OnSessionEnded", flags).Invoke(adapter, new object[] { reason });

            Assert.Equal(expected, baseType.GetProperty("LastOperationStatus", flags).GetValue(adapter));
        }
    }
}
