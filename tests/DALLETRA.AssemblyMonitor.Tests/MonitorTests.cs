using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Threading;
using DALLETRA.AssemblyMonitor;
using DALLETRA.Events;
using Xunit;

namespace DALLETRA.AssemblyMonitor.Tests
{
    public class MonitorTests
    {
        /// <summary>
        /// Writes a one-type assembly to disk, optionally marked [MonitorIgnore], for loading later.
        /// </summary>
        static string WriteAssembly(string name, bool ignore)
        {
            // Each assembly gets its own temporary folder, so repeated runs and the two assemblies
            // written here never collide on a file name.
            var dir = Path.Combine(Path.GetTempPath(), "amtest_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // Save access with a directory is what lets the assembly be written to disk and loaded
            // later through LoadFrom.
            var builder = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName(name), AssemblyBuilderAccess.Save, dir);
            if (ignore)
                builder.SetCustomAttribute(new CustomAttributeBuilder(typeof(MonitorIgnoreAttribute).GetConstructor(Type.EmptyTypes), new object[0]));
            var module = builder.DefineDynamicModule(name, name + ".dll");
            module.DefineType(name + ".Marker", TypeAttributes.Public).CreateType();
            builder.Save(name + ".dll");
            return Path.Combine(dir, name + ".dll");
        }

        [Fact]
        public void TypesOfAnAssemblyLoadedAfterRegistrationAreReportedUnlessIgnored()
        {
            string reportedPath = WriteAssembly("MonitorTestReported", false);
            string ignoredPath = WriteAssembly("MonitorTestIgnored", true);
            var seen = new List<string>();
            var reported = new ManualResetEvent(false);
            GenericEventHandler<object, EventArgs<Type>> callback = (sender, e) =>
            {
                lock (seen) seen.Add(e.Data.FullName);
                if (e.Data.FullName == "MonitorTestReported.Marker") reported.Set();
            };

            // Registering before either load means both assemblies are loaded after registration,
            // so only the attribute separates them.
            Monitor.Register(callback);
            Assembly.LoadFrom(ignoredPath);
            Assembly.LoadFrom(reportedPath);

            Assert.True(Monitor.AppDomainSecurityPermissionGranted);
            Assert.True(reported.WaitOne(10000), "type of the newly loaded assembly was not reported");
            // This gives any late report of the ignored type time to arrive before the test checks
            // that it is absent.
            Thread.Sleep(500);
            lock (seen)
            {
                Assert.DoesNotContain("MonitorTestIgnored.Marker", seen);
                Assert.Contains(typeof(MonitorTests).FullName, seen);   // already loaded at registration
            }
            Monitor.Deregister(callback);
            // This keeps the delegate reachable until it has been deregistered.
            GC.KeepAlive(callback);
        }
    }
}
