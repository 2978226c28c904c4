using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Reflection;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.ViewModel.Contracts;

namespace DALLETRA.ViewModel.Services
{
    /// <summary>
    /// Loads the program's own assemblies -- the DALLETRA.*.dll files beside the executable, among
    /// them the feature, filter and add-in libraries -- so that the assembly monitor hands their
    /// types to the type sources (feature tray, filters, type browser and the rest).
    /// </summary>
    [ExportService(ServiceType.Both, typeof(IAssemblySource))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class AssemblySource : IAssemblySource
    {
        private const string s_searchPattern = "DALLETRA.*.dll";

        /// <summary>
        /// Loads every matching file of the application's base directory and returns the
        /// assemblies; a file that is not a loadable assembly is skipped.
        /// </summary>
        public Assembly[] Load()
        {
            var result = new List<Assembly>();
            string directory = AppDomain.CurrentDomain.BaseDirectory;
            foreach (string file in Directory.GetFiles(directory, s_searchPattern).OrderBy(f => f, StringComparer.OrdinalIgnoreCase))
            {
                try
                {
                    result.Add(Assembly.Load(AssemblyName.GetAssemblyName(file)));
                }
                catch (BadImageFormatException)
                {
                }
                catch (FileLoadException)
                {
                }
            }
            return result.ToArray();
        }
    }
}
