using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Serialization;
using DALLETRA.Resources;
using DALLETRA.Serialization;
using DALLETRA.TransformFramework.Features.Math;
using DALLETRA.TransformFramework.Features.Projects;
using DALLETRA.TransformFramework.Features.Security;
using DALLETRA.TransformFramework.Features.Utilities;
using DALLETRA.TransformFramework.Server.Services;
using Xunit;

namespace DALLETRA.FrameworkAdapter.Tests
{
    // Behind the licence check: the adapters' work from the method each calls once the check has
    // passed. The test project's App.config names TcpBinding as the host binding.
    public class AdapterTests
    {
        /// <summary>The default adapter, on a free port rather than the one the process manager picks.</summary>
        private sealed class FreePortAdapter : OneTimeExecutionAdapter
        {
            /// <summary>
            /// Port 0 makes the system pick an unused port; the listener is stopped again so the
            /// adapter's host can bind that port itself.
            /// </summary>
            protected override string CreateDefaultEndpointUri()
            {
                var listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                int port = ((IPEndPoint)listener.LocalEndpoint).Port;
                listener.Stop();
                // A new Guid in the path keeps the endpoint of each run distinct.
                return string.Format("net.tcp://127.0.0.1:{0}/Controller/{1}", port, Guid.NewGuid());
            }
        }

        [Fact]
        public void TheDefaultAdapterRunsOnTheConfiguredBindingAndReportsMissingStartupDataAtOnce()
        {
            // CallService and LastOperationStatus are non-public members declared on the generic
            // base, so they are looked up there rather than on the adapter's own type.
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;
            Type baseType = typeof(ProjectRuntimeAdapterBase<IBasicProjectService>);
            // The project is serialized with the Remoting context and the cross-platform surrogate
            // selector, not the File context used for saved projects.
            var formatter = new GenericNormalisingBinaryFormatter
            {
                Context = new StreamingContext(StreamingContextStates.Remoting),
                SurrogateSelector = new CrossPlatformSurrogateSelector()
            };
            byte[] project = SerializationUtil.SerializeToBytes(FrameworkAdapterTests.BuildPassThroughProject(), formatter);
            var adapter = new FreePortAdapter();
            var watch = Stopwatch.StartNew();
            try
            {
                // As Execute without data: the session ends while Start still waits for its reply.
                baseType.GetMethod("CallService", flags).Invoke(adapter,
                    new object[] { (Action<IBasicProjectService>)(s => s.Start(ClientMode.Interactive, project)) });
            }
            finally
            {
                // Disposed in finally so the host is shut down even when the call throws.
                adapter.Dispose();
            }

            // Without startup data, Start gets no reply. The call must still come back soon after
            // the session ends, inside ten seconds.
            Assert.InRange(watch.Elapsed.TotalSeconds, 0, 10);
            // The status is read after Dispose, so it must outlive disposal.
            Assert.Equal(OperationStatus.StartupDataMissing, baseType.GetProperty("LastOperationStatus", flags).GetValue(adapter));
        }

        [Fact]
        public void TheDirectAdapterReadiesItsProjectAsTheControllerDoes()
        {
            var project = new DataProject<int, string>("P");
            var signature = new ProjectSignature("Signature");
            project.Add(signature);
            // Connect reports failure by returning false, so asserting it keeps a wiring error
            // from showing up as a wrong result later.
            Assert.True(project.Input.Connect(signature.GetPlug("Get")));
            Assert.True(signature.GetSocket("Out").Connect(project.Output));

            using (var adapter = new DirectAdapter())
            {
                // Attach is non-public and is called directly, so the project is readied without
                // going through Load.
                typeof(DirectAdapter).GetMethod("Attach", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(adapter, new object[] { project });

                // The Signature feature puts out a value that matches the project's own signature
                // only if the adapter readied the project first.
                Assert.Equal(project.GetSignature(), adapter.Invoke<int, string>(0));
            }
        }

        [Fact]
        public void TheDirectAdapterWritesTheErrorOfAFeatureOnAWorkerThread()
        {
            var project = new Project("P");
            // The factorial of 2.5 fails, and the log must hold the error text for that failure.
            var calculator = new Calculator("C") { A = 2.5, Operator = MathOperator.Factorial };
            project.Add(calculator);
            Assert.True(project.Input.Connect(calculator.GetPlug("Calculate")));
            var log = new StringWriter();

            // OperationTimeout bounds the wait for an exit point that is never reached, so Invoke
            // ends in a TimeoutException rather than hanging.
            using (var adapter = new DirectAdapter { Log = log, OperationTimeout = 2000 })
            {
                typeof(DirectAdapter).GetMethod("Attach", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(adapter, new object[] { project });

                // The failed calculation never reaches the exit point.
                Assert.Throws<TimeoutException>(() => adapter.Invoke());
            }

            // The source names the feature by project and feature name, "P.C".
            Assert.Contains("Source: P.C.", log.ToString());
            Assert.Contains(string.Format(TextResources.ErrMsg_MathOperationFailed, MathOperator.Factorial, 2.5, 0d), log.ToString());
        }
    }
}
