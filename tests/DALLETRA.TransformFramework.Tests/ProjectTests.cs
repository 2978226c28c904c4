using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.Serialization;
using DALLETRA.Common;
using DALLETRA.Serialization;
using DALLETRA.TransformFramework.Connections;
using DALLETRA.TransformFramework.Features;
using DALLETRA.TransformFramework.Features.Projects;
using DALLETRA.TransformFramework.Features.Utilities;
using DALLETRA.TransformFramework.ResourceProviders;
using DALLETRA.TransformFramework.Server;
using Xunit;

namespace DALLETRA.TransformFramework.Tests
{
    public class ProjectTests
    {
        /// <summary>
        /// Project In -> group gateway plug -> (inside) Doubler -> group gateway socket -> project Out,
        /// with the int result converted to the string exit point.
        /// </summary>
        internal static DataProject<int, string> BuildDoublingProject()
        {
            var project = new DataProject<int, string>("P");
            var group = new ConcreteConfigurableFeatureGroup("G");
            var doubler = new Doubler("D");
            project.Add(group);
            group.Add(doubler);
            // Each gateway adds exactly one inner partner, so the Single calls below rely on there
            // being just these two.
            Assert.True(group.AddGatewayPlug<int>("GIn"));
            Assert.True(group.AddGatewaySocket<int>("GOut"));

            Assert.True(project.Input.Connect(group.GetPlug("GIn")));
            // The inner socket carries data from GIn into the group. The inner plug takes the
            // doubler's output out through GOut.
            Assert.True(group.InnerSockets.Single().Connect(doubler.GetPlug("I")));
            Assert.True(doubler.GetSocket("O").Connect(group.InnerPlugs.Single()));
            Assert.True(group.GetSocket("GOut").Connect(project.Output));
            return project;
        }

        internal static string Run(IProject project, int input)
        {
            string received = null;
            // The handler is attached before the input is sent. The result is read after Receive
            // returns, so delivery must finish within that call.
            using (var handler = new SocketDataHandler<string>(project.ExitPoint, s => received = s))
            {
                Assert.True(handler.IsOperable);
                ((IDataPlug<int>)project.EntryPoint).Receive(input);
            }
            return received;
        }

        [Fact]
        public void DataEnteredAtTheEntryPointLeavesTheExitPointTransformedAndConverted()
        {
            Assert.Equal("42", Run(BuildDoublingProject(), 21));
        }

        [Fact]
        public void ProjectSavedToAFileIsLoadedByTheFileProviderAndRuns()
        {
            var project = BuildDoublingProject();
            // A unique name keeps parallel or repeated runs from sharing a file. The finally block
            // deletes it.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + "." + ProjectExtensions.ProjectFileExtension);
            try
            {
                // The project is serialised with the File streaming context, as for a saved
                // project file.
                var formatter = new GenericNormalisingBinaryFormatter { Context = new StreamingContext(StreamingContextStates.File) };
                FileSaver.Save<IProject>(project, path, formatter);

                var provider = new FileBasedProjectProvider { FilePath = new FilePath { Path = path } };
                var result = provider.GetResource();

                Assert.False(result.Failed, result.FailureReason);
                // The loaded project must match the saved one by signature, and it must still
                // double 21 to "42".
                Assert.Equal(project.GetSignature(), result.Resource.GetSignature());
                Assert.Equal("42", Run(result.Resource, 21));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void ProjectEmbeddedInAnAssemblyIsLoadedByTheAssemblyProviderAndRuns()
        {
            var formatter = new GenericNormalisingBinaryFormatter { Context = new StreamingContext(StreamingContextStates.File) };
            byte[] bytes = BuildDoublingProject().SerializeToBytes<IProject>(formatter);

            // An assembly holding nothing but the project as its manifest resource "<name>.Doubling".
            string directory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(directory);
            string name = "Projects" + Guid.NewGuid().ToString("N");
            // Save access lets the dynamic assembly be written to disk, so the provider can load
            // it from a path.
            var assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName(name), AssemblyBuilderAccess.Save, directory);
            var module = assembly.DefineDynamicModule(name, name + ".dll");
            module.DefineManifestResource(name + ".Doubling", new MemoryStream(bytes), ResourceAttributes.Public);
            assembly.Save(name + ".dll");

            // The provider is given only "Doubling", the part of the resource name after the
            // assembly name.
            var provider = new AssemblyBasedProjectProvider { FilePath = new FilePath { Path = Path.Combine(directory, name + ".dll") }, ResourceName = "Doubling" };
            var result = provider.GetResource();

            Assert.False(result.Failed, result.FailureReason);
            Assert.Equal("42", Run(result.Resource, 21));
        }
    }
}
