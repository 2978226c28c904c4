using System;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Threading;
using DALLETRA.ViewModel.Contracts;
using DALLETRA.ViewModel.Services;
using Xunit;

namespace DALLETRA.ViewModel.Tests
{
    public class TypeSourceTests
    {
        /// <summary>
        /// The monitor holds a type source's callback weakly; a collection must not end what the
        /// source hears of assemblies loaded later.
        /// </summary>
        [Fact]
        public void TypeSourceHearsOfAnAssemblyLoadedAfterACollection()
        {
            var source = new MarkerSource();
            Assert.Empty(source.Items);   // first use registers the source with the monitor
            Thread.Sleep(1000);           // lets the monitor finish reporting the loaded assemblies
            GC.Collect();
            GC.WaitForPendingFinalizers();

            Assembly.LoadFrom(WriteAssembly("TypeSourceTestLoaded"));

            Assert.True(source.Heard.WaitOne(10000), "the type source did not hear of the new assembly");
            source.Discard();
        }

        private static string WriteAssembly(string name)
        {
            var dir = Path.Combine(Path.GetTempPath(), "tstest_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            var builder = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName(name), AssemblyBuilderAccess.Save, dir);
            builder.DefineDynamicModule(name, name + ".dll").DefineType(name + ".Marker", TypeAttributes.Public).CreateType();
            builder.Save(name + ".dll");
            return Path.Combine(dir, name + ".dll");
        }

        /// <summary>
        /// A type source over no assemblies of its own that signals the written assembly's type.
        /// </summary>
        private sealed class MarkerSource : TypeSource<Type>
        {
            public readonly ManualResetEvent Heard = new ManualResetEvent(false);
            public MarkerSource() : base(new NoAssemblies()) { }
            protected override void AddItems(Type type)
            {
                if (type.FullName == "TypeSourceTestLoaded.Marker")
                    Heard.Set();
            }
        }

        private sealed class NoAssemblies : IAssemblySource
        {
            public Assembly[] Load() { return new Assembly[0]; }
        }
    }
}
