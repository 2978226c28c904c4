using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.Common;
using DALLETRA.Extensions;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;
using DALLETRA.ViewModel.Contracts;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel.Services
{
    /// <summary>
    /// The categories of the feature tray: every public, concrete, user-facing feature type is a
    /// template in each category its <see cref="FeatureCategoryAttribute"/>s name (or in the
    /// default category), and a most-recently-used category comes first.
    /// </summary>
    [ExportService(ServiceType.Both, typeof(ITypeSource<FeatureTemplateCategoryViewModel>))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class FeatureTemplateSource : TypeSource<FeatureTemplateCategoryViewModel>
    {
        private IImageSourceProvider m_provider;
        private IMediator m_mediator;

        [ImportingConstructor]
        public FeatureTemplateSource(IAssemblySource assemblySource, IImageSourceProvider provider, IMediator mediator)
            : base(assemblySource)
        {
            ArgumentValidator.CheckForNullReference(provider, "provider");
            ArgumentValidator.CheckForNullReference(mediator, "mediator");

            m_provider = provider;
            m_mediator = mediator;
            ItemsSource.Add(new MostRecentlyUsedFeatureTemplateCategoryViewModel(mediator));
        }

        protected override void AddItems(Type type)
        {
            // Only types that can be created from a template are offered: public, concrete
            // features with a parameterless constructor, or open generic ones that are closed
            // when created.
            if (typeof(IFeature).IsAssignableFrom(type) &&
                type.IsPublic &&
                !type.IsAbstract &&
                type.HasDefaultConstructor())
            {
                FeatureAttribute attribute = type.GetCustomAttributes<FeatureAttribute>(false).FirstOrDefault();
                if (attribute != null && attribute.UserFacing)
                {
                    string[] categoryNames = type.GetCustomAttributes<FeatureCategoryAttribute>(true)
                        .Select(a => a.CategoryName)
                        .Distinct()
                        .ToArray();
                    if (categoryNames.Length == 0)
                    {
                        categoryNames = new[] { FeatureCategoryAttribute.DefaultCategoryName };
                    }
                    PerformOnDispatcherThread(() =>
                    {
                        foreach (string categoryName in categoryNames)
                        {
                            GetCategory(categoryName).AddFeatureTemplate(new FeatureTemplateViewModel(type, attribute, m_provider, m_mediator));
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Finds the category of that name, creating it on first use.
        /// </summary>
        private FeatureTemplateCategoryViewModel GetCategory(string categoryName)
        {
            ICollection<FeatureTemplateCategoryViewModel> categories = ItemsSource;
            var category = categories.FirstOrDefault(c => !(c is MostRecentlyUsedFeatureTemplateCategoryViewModel) && c.CategoryName == categoryName);
            if (category == null)
            {
                category = new FeatureTemplateCategoryViewModel(categoryName, m_mediator);
                categories.Add(category);
            }
            return category;
        }
    }
}
