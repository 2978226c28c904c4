using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using DALLETRA.Serialization;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.TransformFramework.Features.Utilities
{
    /// <summary>
    /// Defines the project file format and extension methods which are applicable to an
    /// <see cref="IProject"/>.
    /// </summary>
    public static class ProjectExtensions
    {
        /// <summary>
        /// The extension, without the dot, of the files projects are saved in.
        /// </summary>
        public static readonly string ProjectFileExtension = "mi2proj";

        /// <summary>
        /// Loads a project from the specified file. Files written by the normalising formatter with
        /// the cross-platform surrogates, as the editor saves them, are read first; older files
        /// written by the plain binary formatter are read otherwise.
        /// </summary>
        public static IProject Load(string path)
        {
            var context = new StreamingContext(StreamingContextStates.File);
            try
            {
                return FileSaver.Load<IProject>(path, new GenericNormalisingBinaryFormatter()
                {
                    Context = context,
                    SurrogateSelector = new CrossPlatformSurrogateSelector()
                });
            }
            catch (Exception)
            {
                return FileSaver.Load<IProject>(path, new GenericBinaryFormatter() { Context = context });
            }
        }

        /// <summary>
        /// Gets the signature of the project's state.
        /// </summary>
        public static string GetSignature(this IProject project)
        {
            return project.GetSignature(new SignatureProvider());
        }

        /// <summary>
        /// Gets the signature of the project's state, as calculated by the specified provider.
        /// </summary>
        public static string GetSignature<TProvider>(this IProject project, TProvider provider)
            where TProvider : ISignatureProvider
        {
            return provider.GetSignature(project);
        }

        /// <summary>
        /// Gets the project parameters of the project: its features that are
        /// <see cref="IProjectParameter"/>s, in its own groups but not in nested projects.
        /// </summary>
        public static IProjectParameter[] GetProjectParameters(this IProject project)
        {
            var parameters = new List<IProjectParameter>();
            AddProjectParameters(project, parameters);
            return parameters.ToArray();
        }

        private static void AddProjectParameters(IFeatureGroup group, List<IProjectParameter> parameters)
        {
            foreach (IFeature feature in group.GetFeatures())
            {
                var parameter = feature as IProjectParameter;
                if (parameter != null)
                {
                    parameters.Add(parameter);
                }

                var childGroup = feature as IFeatureGroup;
                if (childGroup != null && !(childGroup is IProject))
                {
                    AddProjectParameters(childGroup, parameters);
                }
            }
        }

        /// <summary>
        /// Gets the project and every project nested in it.
        /// </summary>
        public static IProject[] IdentifyProjects(this IProject project)
        {
            return new[] { project }
                .Concat(GetComponents(project).OfType<IProject>())
                .Distinct()
                .ToArray();
        }

        /// <summary>
        /// Gets the interruptibles, at any depth within the project, that have an interrupt
        /// behaviour (a breakpoint) set.
        /// </summary>
        public static IInterruptible[] GetNestedInterruptiblesWithInterrupts(this IProject project)
        {
            return GetComponents(project)
                .OfType<IInterruptible>()
                .Where(i => i.InterruptBehaviour != null)
                .Distinct()
                .ToArray();
        }

        /// <summary>
        /// Gets every component within the project, at any depth.
        /// </summary>
        private static IEnumerable<IHierarchicalComponent> GetComponents(IProject project)
        {
            // The empty pattern matches every component, and a negative depth is unlimited.
            return project.Find(new Regex(String.Empty), true, true, -1).Select(m => m.Item);
        }
    }
}
