/*
 * Fills the shared project template list from types reported by the assembly monitor. For each
 * type it keeps only public, non-abstract implementations of IProject that have a default
 * constructor and a user-facing FeatureAttribute. It wraps each such type in a
 * ProjectTemplateViewModel and assigns one of two localized group names.
 */
using System;
using System.Linq;
using System.ComponentModel.Composition;
using DALLETRA.Extensions;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;
using DALLETRA.ViewModel.Contracts;
using MEFedMVVM.ViewModelLocator;

namespace DALLETRA.ViewModel.Services
{
    [ExportServiceAttribute(ServiceType.Both, typeof(DALLETRA.ViewModel.Services.Contracts.ITypeSource<ProjectTemplateViewModel>))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class ProjectTemplateSource : TypeSource<ProjectTemplateViewModel>
    {
        /// <summary>
        /// Index 0 holds the native group name and index 1 the plug-in group name, and
        /// GetTemplateGroupName depends on that order.
        /// </summary>
        private static readonly string[] s_templateGroupNames = 
                    new string[]{ 
                            TextResources.ProjectTemplateSource_NativeTemplatesName, 
                            TextResources.ProjectTemplateSource_PlugInTemplatesName };

        private DALLETRA.ViewModel.Services.Contracts.IImageSourceProvider m_provider;

        [ImportingConstructor]
        public ProjectTemplateSource(IAssemblySource assemblySource, DALLETRA.ViewModel.Services.Contracts.IImageSourceProvider provider)
            : base(assemblySource)
        {
            m_provider = provider;
        }

        protected override void AddItems(Type type)
        {
            if (typeof(IProject).IsAssignableFrom(type) &&
                                           type.IsPublic &&
                                         !type.IsAbstract &&
                                         type.HasDefaultConstructor())
            {
                // Only directly declared attributes are read, since inherit is false, and only the
                // first one is used.
                FeatureAttribute attribute = type.GetCustomAttributes<FeatureAttribute>(false).FirstOrDefault();
                if (attribute != null && attribute.UserFacing)
                {
                    Add(
                        new ProjectTemplateViewModel(type, m_provider)
                        {
                            Attribute = attribute,
                            TemplateGroupName = GetTemplateGroupName(type)
                        });
                }
            }
        }

        private static string GetTemplateGroupName(System.Type type)
        {
            string groupName;
            // Types for which IsMI2Type returns true go to the first group, and all other types go
            // to the second.
            if (type.IsMI2Type())
            {
                groupName = s_templateGroupNames[0];
            }
            else
            {
                groupName = s_templateGroupNames[1];
            }
            return groupName;
        }
    }
}
