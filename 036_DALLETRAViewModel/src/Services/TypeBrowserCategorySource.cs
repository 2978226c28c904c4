/*
 * Groups types for a type browser into category sources taken from their CategorisedTypeAttribute
 * markings. Imported categorised sources are added at construction. For each type passed to
 * AddItems, one type entry goes into the source of each distinct category the type is marked with.
 * That source is created and registered on first use and is reused by name afterwards.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reflection;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.Common;
using DALLETRA.ViewModel.Contracts;
using DALLETRA.TypeBrowser;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.Extensions;

namespace DALLETRA.ViewModel.Services
{
    [ExportService(ServiceType.Both, typeof(ITypeSource<ICategorisedTypeSource>))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    sealed class TypeBrowserCategorySource : TypeSource<ICategorisedTypeSource>
    {
        private IMediator m_mediator;
        private IMostRecentMessageCache m_cache;
        private Dictionary<string, AttributedTypeSource> m_attributedTypeSources = new Dictionary<string, AttributedTypeSource>();

        [ImportingConstructor]
        public TypeBrowserCategorySource(IAssemblySource assemblySource, IMediator mediator, IMostRecentMessageCache cache,
            [ImportMany] ICategorisedTypeSource[] typeSources)
            : base(assemblySource)
        {
            ArgumentValidator.CheckForNullReference(mediator, "mediator");
            ArgumentValidator.CheckForNullReference(cache, "cache");

            this.m_mediator = mediator;
            this.m_cache = cache;

            // Every ICategorisedTypeSource exported to the container is added as a child before
            // any category source is created.
            AddCategorisedTypeSources(typeSources);
        }

        private void AddCategorisedTypeSources(ICategorisedTypeSource[] typeSources)
        {
            foreach (var typeSource in typeSources)
            {
                Add(typeSource);
            }
        }

        protected override void AddItems(Type type)
        {
            var comparer = new CategorisedTypeAttributeEqualityComparer();
            // Inherited attributes are included, and duplicates by category are dropped. For
            // example, a type marked twice with "X" and once with "Y" yields one entry under X and
            // one under Y.
            var categoryAttributes = type.GetCustomAttributes<CategorisedTypeAttribute>(true).Distinct(comparer);

            foreach (var categoryAttribute in categoryAttributes)
            {
                AttributedTypeSource typeSource = GetAttributedTypeSource(categoryAttribute.Category);
                typeSource.Add(new TypeBrowserTypeViewModel(type, m_mediator));
            }
        }

        private AttributedTypeSource GetAttributedTypeSource(string categoryName)
        {
            AttributedTypeSource typeSource;
            if (!m_attributedTypeSources.TryGetValue(categoryName, out typeSource))
            {
                // The new source is constructed through PerformOnDispatcherThread, then cached and
                // added as a child. Later calls with the same name return it without adding it
                // again.
                PerformOnDispatcherThread(() => typeSource = new AttributedTypeSource(categoryName, base.AssemblySource, m_mediator, m_cache));
                m_attributedTypeSources[categoryName] = typeSource;
                Add(typeSource);
            }

            return typeSource;
        }

        #region CategorisedTypeAttributeEqualityComparer

        private sealed class CategorisedTypeAttributeEqualityComparer : EqualityComparer<CategorisedTypeAttribute>
        {
            /// <summary>
            /// Two nulls are equal and one null is unequal; otherwise only Category decides.
            /// GetHashCode matches this by hashing Category and using 0 for null.
            /// </summary>
            public override bool Equals(CategorisedTypeAttribute x, CategorisedTypeAttribute y)
            {
                if (x == null && y == null) { return true; }
                if (x == null || y == null) { return false; }
                return x.Category == y.Category;
            }

            public override int GetHashCode(CategorisedTypeAttribute obj)
            {
                if (obj != null)
                {
                    return obj.Category.GetHashCode();
                }
                return default(int); 
            }
        }
        #endregion
    }
}
