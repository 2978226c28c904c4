/*
 * A non-shared, exported workspace that lists filter templates sorted and grouped by template
 * group, narrowed to those usable with the current filter builder's data type. The target type
 * arrives in the "SetFilterBuilderDataType" mediator message and is accepted only from a builder
 * with the same Owner. After it changes, the view is refreshed so that its filter predicate runs
 * again. Until such a message arrives the target is null and every filter template is shown.
 */
namespace DALLETRA.ViewModel
{
    using System;
    using System.ComponentModel;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Windows.Data;
    using MEFedMVVM.ViewModelLocator;
    using DALLETRA.Common;
    using DALLETRA.Extensions;
    using DALLETRA.Filters.Extensions;
    using DALLETRA.Resources;
    using DALLETRA.ViewModel.Reference;
    using DALLETRA.ViewModel.Services.Contracts;

    /// <summary>Represents a workspace view-model used to select filters to drag onto the filter builder view.</summary>
    [ExportViewModel("DALLETRA.ViewModel.FilterTrayViewModel")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal sealed class FilterTrayViewModel : WorkspaceViewModelBase
    {
        /// <summary>
        /// Null until a matching message arrives; null means no narrowing by data type.
        /// </summary>
        private Type m_targetDataType;

        /// <summary>Initialises a new instance of the <see cref="FilterTrayViewModel"/> class.</summary>
        /// <param name="mediator">The <see cref="DALLETRA.MvvmCore.Contracts.IMediator"/> implementation to use.</param>
        /// <param name="filterTemplateSource">The <see cref="ITypeSource{FilterTemplateViewModel}"/> implementation to use.</param>
        /// <exception cref="ArgumentNullException">Either argument is null.</exception>
        [ImportingConstructor]
        public FilterTrayViewModel(DALLETRA.MvvmCore.Contracts.IMediator mediator, ITypeSource<FilterTemplateViewModel> filterTemplateSource)
            : base(mediator)
        {
            ArgumentValidator.CheckForNullReference(filterTemplateSource, "filterTemplateSource");

            Title = TextResources.Title_FilterTray;
            CreateFilterTemplatesView(filterTemplateSource);
        }

        /// <summary>Acquires the mediator message handler info.</summary>
        /// <param name="registrar">The <see cref="DALLETRA.MvvmCore.MediatorRegistrar"/> implementation to use.</param>
        protected override void AcquireMediatorMessageHandlerInfo(DALLETRA.MvvmCore.MediatorRegistrar registrar)
        {
            base.AcquireMediatorMessageHandlerInfo(registrar);
            registrar.Add<object>("ShowFilterTray", Show);
            registrar.Add<FilterBuilderInfo>("SetFilterBuilderDataType", SetFilterBuilderDataType);
        }

        private void SetFilterBuilderDataType(FilterBuilderInfo info)
        {
            // Messages from builders with a different owner are ignored, so another workspace's
            // builder cannot change this tray's list.
            if (info.Owner == Owner)
            {
                m_targetDataType = info.TargetDataType;
                // The view applies its Filter predicate only when it is re-evaluated, so changing
                // the field without Refresh would leave the displayed templates stale.
                FilterTemplates.Refresh();
            }
        }

        private void CreateFilterTemplatesView(ITypeSource<FilterTemplateViewModel> source)
        {
            var cvs = new CollectionViewSource();
            cvs.Source = source.Items;
            // Sorting by group name and then by display name makes the groups appear
            // alphabetically, with items sorted inside each group.
            cvs.SortDescriptions.Add(new SortDescription("TemplateGroupName", ListSortDirection.Ascending));
            cvs.SortDescriptions.Add(new SortDescription("DisplayName", ListSortDirection.Ascending));
            cvs.GroupDescriptions.Add(new PropertyGroupDescription("TemplateGroupName"));

            ICollectionView result = cvs.View;
            // The predicate narrows only the view; the source items collection is left unchanged.
            result.Filter = FilterByDataType;

            FilterTemplates = result;
        }

        private bool FilterByDataType(object item)
        {
            // Every item in the source is expected to be a FilterTemplateViewModel; any other item
            // makes the cast throw.
            var template = (FilterTemplateViewModel)item;

            Type dataType;
            Type type = template.Type;
            bool result = false;
            // Types that are not filters are always hidden; a filter is shown when there is no
            // target or its data type equals the target.
            if (type.IsFilter(out dataType))
            {
                Type targetDataType = m_targetDataType;
                if (targetDataType == null || dataType == targetDataType)
                {
                    result = true;
                }
                else if (type.IsGenericTypeDefinition)
                {
                    // An open generic filter whose data type differs from the target gets a second
                    // chance: it is shown when its generic parameter constraints accept the target
                    // type.
                    result = ConstraintsSatisfied(type, targetDataType);
                }
            }

            return result;
        }

        private static bool ConstraintsSatisfied(Type filterType, Type targetDataType)
        {
            var typeVM = new ResolvedTypeViewModel();
            typeVM.Type = filterType;
            // Only the first resolved generic parameter is checked; with no generic parameter the
            // constraints count as satisfied.
            ResolvedGenericParameterTypeViewModel parameter = typeVM.Children.FirstOrDefault();
            return parameter == null || parameter.ConstraintsSatisfied(targetDataType);
        }

        /// <summary>Gets the filter templates view.</summary>
        public ICollectionView FilterTemplates { get; private set; }
    }
}
