// Stand-in for MEFedMVVM, written from DALLETRA's callers: the one MEF container over the program's
// assemblies, from which the locator composes view models and their services.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.ComponentModel.Composition.ReflectionModel;
using System.IO;
using System.Linq;
using System.Reflection;

namespace MEFedMVVM.ViewModelLocator
{
    public sealed class ViewModelRepository
    {
        private static readonly Lazy<ViewModelRepository> s_instance =
            new Lazy<ViewModelRepository>(() => new ViewModelRepository());

        private ViewModelRepository()
        {
            Resolver = new MEFedMVVMResolver(LoadProgramCatalog());
        }

        public static ViewModelRepository Instance
        {
            get { return s_instance.Value; }
        }

        public MEFedMVVMResolver Resolver { get; private set; }

        // Every assembly of the program: those already loaded from its folder and every .dll/.exe
        // lying in it. Types that cannot be loaded are skipped.
        private static ComposablePartCatalog LoadProgramCatalog()
        {
            string baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            var assemblies = new Dictionary<string, Assembly>(StringComparer.OrdinalIgnoreCase);
            Assembly entry = Assembly.GetEntryAssembly();
            if (entry != null)
                assemblies[entry.GetName().Name] = entry;
            foreach (string file in Directory.GetFiles(baseDirectory, "*.dll").Concat(Directory.GetFiles(baseDirectory, "*.exe")))
            {
                try
                {
                    AssemblyName name = AssemblyName.GetAssemblyName(file);
                    if (!assemblies.ContainsKey(name.Name))
                        assemblies[name.Name] = Assembly.Load(name);
                }
                catch (BadImageFormatException)
                {
                }
                catch (FileLoadException)
                {
                }
            }

            var catalog = new AggregateCatalog();
            foreach (Assembly assembly in assemblies.Values)
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(t => t != null).ToArray();
                }
                catalog.Catalogs.Add(new TypeCatalog(types));
            }
            return catalog;
        }
    }

    public sealed class MEFedMVVMResolver
    {
        private readonly ComposablePartDefinition[] m_contextAwareParts;
        private readonly Dictionary<ComposablePartDefinition, object> m_sharedViewModels =
            new Dictionary<ComposablePartDefinition, object>();

        public MEFedMVVMResolver(ComposablePartCatalog programCatalog)
        {
            // Context-aware services are made per view model, so the shared container never holds them.
            m_contextAwareParts = programCatalog.Parts.Where(IsContextAware).ToArray();
            Container = new CompositionContainer(new FilteredCatalog(programCatalog, part => !IsContextAware(part)), true);
        }

        public CompositionContainer Container { get; private set; }

        private static bool IsContextAware(ComposablePartDefinition part)
        {
            return typeof(IContextAware).IsAssignableFrom(ReflectionModelServices.GetPartType(part).Value);
        }

        /// <summary>
        /// Creates (or, for a Shared view model, returns) the view model exported under the name,
        /// composed from the container, with fresh context-aware services given the view.
        /// </summary>
        public object ResolveViewModel(string name, object view)
        {
            foreach (ComposablePartDefinition definition in Container.Catalog.Parts)
            {
                ExportDefinition export = definition.ExportDefinitions.FirstOrDefault(e =>
                    e.ContractName == ExportViewModelAttribute.ViewModelContractName &&
                    e.Metadata.ContainsKey("Name") && Equals(e.Metadata["Name"], name));
                if (export == null)
                    continue;

                object viewModel;
                bool shared = IsShared(definition);
                if (shared && m_sharedViewModels.TryGetValue(definition, out viewModel))
                    return viewModel;
                viewModel = Compose(definition, export, view);
                if (shared)
                    m_sharedViewModels[definition] = viewModel;
                return viewModel;
            }
            throw new InvalidOperationException(string.Format("No view model is exported under the name '{0}'.", name));
        }

        private static bool IsShared(ComposablePartDefinition definition)
        {
            object policy;
            return definition.Metadata.TryGetValue(CompositionConstants.PartCreationPolicyMetadataName, out policy)
                && policy is CreationPolicy && (CreationPolicy)policy == CreationPolicy.Shared;
        }

        private object Compose(ComposablePartDefinition definition, ExportDefinition export, object view)
        {
            ComposablePart part = definition.CreatePart();
            foreach (ImportDefinition import in part.ImportDefinitions)
            {
                List<Export> exports = ContextAwareExports(import, view);
                part.SetImport(import, exports.Count > 0 ? exports : Container.GetExports(import));
            }
            part.Activate();
            return part.GetExportedValue(export);
        }

        private List<Export> ContextAwareExports(ImportDefinition import, object view)
        {
            var exports = new List<Export>();
            foreach (ComposablePartDefinition definition in m_contextAwareParts)
            {
                ExportDefinition export = definition.ExportDefinitions.FirstOrDefault(import.IsConstraintSatisfiedBy);
                if (export == null)
                    continue;
                ComposablePart part = definition.CreatePart();
                Container.SatisfyImportsOnce(part);
                object service = part.GetExportedValue(export);
                ((IContextAware)service).InjectContext(view);
                exports.Add(new Export(export, () => service));
            }
            return exports;
        }
    }
}
