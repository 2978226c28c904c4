/*
 * Builds a sorted view over the category view models held by an imported type source and exposes
 * it for binding. The view is built once, at construction, and each importing part gets its own
 * instance.
 */
using MEFedMVVM.ViewModelLocator;
using DALLETRA.Common;
using DALLETRA.MvvmCore;
using DALLETRA.ViewModel.Services.Contracts;

using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Windows.Data;

namespace DALLETRA.ViewModel
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ExportViewModel("DALLETRA.ViewModel.FeatureCategoriesTreeViewModel")]
    internal sealed class FeatureCategoriesTreeViewModel : ViewModelBase
    {
        [ImportingConstructor]
        public FeatureCategoriesTreeViewModel(ITypeSource<FeatureTemplateCategoryViewModel> source)
        {
            ArgumentValidator.CheckForNullReference(source, "source");

            CreateTemplateCategoriesView(source);
        }

        public ICollectionView FeatureTemplateCategories { get; private set; }

        private void CreateTemplateCategoriesView(ITypeSource<FeatureTemplateCategoryViewModel> source)
        {
            // The view wraps source.Items directly rather than a copy of it. Items are ordered by
            // PrimarySortOrder, and CategoryName breaks ties; both are property names resolved on
            // each item.
            var src = new CollectionViewSource();

            src.Source = source.Items;

            src.SortDescriptions.Add(
                new SortDescription("PrimarySortOrder", ListSortDirection.Ascending));

            src.SortDescriptions.Add(
                new SortDescription("CategoryName", ListSortDirection.Ascending));

            this.FeatureTemplateCategories = src.View;
        }
    }
}
