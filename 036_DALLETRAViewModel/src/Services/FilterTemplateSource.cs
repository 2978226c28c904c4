/*
 * Builds filter template view models from reflected types for a shared, exported type source. For
 * each type given to AddItems, it keeps only public, concrete filter types that have a
 * parameterless constructor and a directly declared FilterAttribute. It then assigns a group name
 * based on the interfaces the type implements and adds the resulting view model to the base
 * collection. The single image source provider injected at construction is handed to every view
 * model it creates.
 */
using System;
using System.ComponentModel.Composition;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.Filters;
using DALLETRA.Resources;
using DALLETRA.ViewModel.Contracts;
using DALLETRA.Filters.Extensions;
using DALLETRA.Extensions;
using DALLETRA.ViewModel.Services.Contracts;
using System.Linq;

namespace DALLETRA.ViewModel.Services
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    [ExportService(ServiceType.Both, typeof(ITypeSource<FilterTemplateViewModel>))]
    sealed class FilterTemplateSource : TypeSource<FilterTemplateViewModel>
    {
        IImageSourceProvider m_provider;

        [ImportingConstructor]
        public FilterTemplateSource(
            IAssemblySource assemblySource,
            IImageSourceProvider provider)
            :
            base(assemblySource)
        {
            m_provider = provider;
        }

        protected override void AddItems(Type type)
        {
            if (type.IsFilter() &&
                type.IsPublic &&
                !type.IsAbstract &&
                type.HasDefaultConstructor())
            {
                // The lookup passes false, so an attribute declared only on a base class is not
                // found and the type is skipped.
                FilterAttribute attribute =
                    type.GetCustomAttributes<FilterAttribute>(false)
                    .FirstOrDefault();

                if (attribute != null)
                {
                    var groupName = GetTemplateGroupName(type);

                    FilterTemplateViewModel item =
                        new FilterTemplateViewModel(m_provider)
                        {
                            Type = type,
                            Attribute = attribute,
                            TemplateGroupName = groupName
                        };
                    base.Add(item);
                }
            }
        }

        private static string GetTemplateGroupName(
            Type filterType)
        {
            // Open generic definitions are compared, so a closed form such as IFilterGroup<T> for
            // any T counts as a group.
            var genericInterfaces = filterType.GetInterfaces()
                .Where(i => i.IsGenericType)
                .Select(i => i.GetGenericTypeDefinition());

            if (genericInterfaces.Contains(typeof(IFilterGroup<>)))
            {
                return TextResources.FilterTemplateSource_FilterGroupsName;
            }
            else
            {
                return TextResources.FilterTemplateSource_FilterElementsName;
            }
        }
    }
}
