using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using DALLETRA.Resources;
using Xunit;

namespace DALLETRA.RuntimeServer.Tests
{
    // The licensing stand-in refuses every key, so the server never finds a licence.
    public class RuntimeServerTests
    {
        private static readonly Assembly s_server = Assembly.Load("DALLETRA.RuntimeServer");

        /// <summary>The exe in the build output, beside the assemblies it needs.</summary>
        private static readonly string s_serverPath = new Uri(s_server.CodeBase).LocalPath;

        /// <summary>Runs the server with the arguments, presses ENTER and returns what it printed.</summary>
        private static string RunServer(params string[] args)
        {
            // Under Mono the exe is started through the mono launcher.
            bool onMono = Type.GetType("Mono.Runtime") != null;
            // Arguments are joined without quoting, so none may contain a space.
            string arguments = string.Join(" ", args);
            var startInfo = new ProcessStartInfo(
                onMono ? "mono" : s_serverPath,
                onMono ? "\"" + s_serverPath + "\" " + arguments : arguments)
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };
            using (var process = Process.Start(startInfo))
            {
                // ENTER is written before reading, because ReadToEnd returns only when the server
                // closes its output, and the server waits for ENTER before it exits.
                process.StandardInput.WriteLine();
                string output = process.StandardOutput.ReadToEnd();
                Assert.True(process.WaitForExit(30000), "the server waits for ENTER only");
                return output;
            }
        }

        [Fact]
        public void WithoutALicenceTheServerSaysSoAndWaitsForEnter()
        {
            string output = RunServer();

            Assert.Contains(TextResources.Message_NoServerLicenceFound, output);
            Assert.Contains("Press ENTER to quit", output);
        }

        [Fact]
        public void EndpointArgumentsOutsideTriplesGiveTheUsage()
        {
            // Once /clid is taken out, two endpoint values remain, which is not a multiple of
            // three. The usage text is printed and the licence message never appears.
            string output = RunServer("/clid=0123456789abcdef0123456789abcdef", "net.tcp://127.0.0.1:8021/Controller/a", "TcpBinding");

            Assert.Contains("Expected either no arguments or a multiple of three arguments", output);
            Assert.DoesNotContain(TextResources.Message_NoServerLicenceFound, output);
        }

        /// <summary>
        /// 32 hex digits without hyphens parse into the usual grouped Guid form; a value that
        /// cannot be parsed gives Guid.Empty instead of an exception.
        /// </summary>
        [Theory]
        [InlineData("/clid=0123456789abcdef0123456789abcdef", "01234567-89ab-cdef-0123-456789abcdef")]
        [InlineData("/clid=not-a-guid", "00000000-0000-0000-0000-000000000000")]
        public void TheClientIdArgumentIsParsedAndRemoved(string argument, string expected)
        {
            MethodInfo extract = s_server.GetType("DALLETRA.RuntimeServer.Program")
                .GetMethod("ExtractClientId", BindingFlags.Static | BindingFlags.NonPublic);
            // The /clid argument sits between others. It is removed from wherever it is, and the
            // rest keep their order.
            object[] parameters = { new[] { "address", argument, "binding", "contract" } };

            // Invoke writes the shortened array back into parameters[0].
            object clientId = extract.Invoke(null, parameters);

            Assert.Equal(new Guid(expected), clientId);
            Assert.Equal(new[] { "address", "binding", "contract" }, (string[])parameters[0]);
        }
    }
}
