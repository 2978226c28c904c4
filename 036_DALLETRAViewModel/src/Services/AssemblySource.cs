using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Reflection;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.TransformFramework.ServiceTypes;
using DALLETRA.ViewModel.Contracts;

namespace DALLETRA.ViewModel.Services
{
    /// <summary>
    /// Loads the program's own assemblies -- the DALLETRA.*.dll files beside the executable, among
    /// them the feature and filter libraries, and those of its add-in sub-folder -- so that the
    /// assembly monitor hands their types to the type sources (feature tray, filters, type browser
    /// and the rest).
    /// </summary>
    [ExportService(ServiceType.Both, typeof(IAssemblySource))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class AssemblySource : IAssemblySource
    {
        private const string s_searchPattern = "DALLETRA.*.dll";

        /// <summary>
        /// Loads every matching file of the application's base directory and of its add-in
        /// sub-folder and returns the assemblies; a file that is not a loadable assembly is skipped.
        /// </summary>
        public Assembly[] Load()
        {
            var result = new List<Assembly>();
            string directory = AppDomain.CurrentDomain.BaseDirectory;
            Load(result, directory, file => Assembly.Load(AssemblyName.GetAssemblyName(file)));

            // The add-in folder is not probed by name, so its libraries load from their files.
            string addInFolder = ControllerFacade.AddInSubFolderName;
            if (addInFolder.Length > 0 && Directory.Exists(Path.Combine(directory, addInFolder)))
            {
                Load(result, Path.Combine(directory, addInFolder), Assembly.LoadFrom);
            }
            return result.ToArray();
        }

        private static void Load(List<Assembly> result, string directory, Func<string, Assembly> load)
        {
            foreach (string file in Directory.GetFiles(directory, s_searchPattern).OrderBy(f => f, StringComparer.OrdinalIgnoreCase))
            {
                try
                {
                    result.Add(load(file));
                }
                catch (BadImageFormatException)
                {
                }
                catch (FileLoadException)
                {
                }
            }
        }
    }
}
