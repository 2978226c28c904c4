/*
 * Feature template category that keeps the most recently used templates first. It listens on the
 * mediator for selection changes and remembers the latest selection. When a
 * "SelectedFeatureTemplateUsed" message arrives, that template is moved to the front of the
 * category's collection.
 */
namespace DALLETRA.ViewModel
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using DALLETRA.MvvmCore;
    using DALLETRA.MvvmCore.Contracts;

    public sealed class MostRecentlyUsedFeatureTemplateCategoryViewModel : FeatureTemplateCategoryViewModel
    {
        private FeatureTemplateViewModel m_selectedFeatureTemplate;

        public MostRecentlyUsedFeatureTemplateCategoryViewModel(IMediator mediator)
            : base(DALLETRA.Resources.TextResources.Category_MostRecentlyUsed, mediator)
        {
        }

        protected override void AcquireMediatorMessageHandlerInfo(MediatorRegistrar registrar)
        {
            base.AcquireMediatorMessageHandlerInfo(registrar);
            // The selection is only recorded here; order changes happen only when the separate
            // "used" message arrives.
            registrar.Add<FeatureTemplateViewModel>("SelectedFeatureTemplateChanged", SetSelectedFeatureTemplate);
            registrar.Add<object>("SelectedFeatureTemplateUsed", AddSelectedFeatureTemplate);
        }

        protected override IEnumerable<SortDescription> GetSortDescriptions()
        {
            // Yields no sort descriptions, so this category adds no sort; its order comes from the
            // front-insertion in AddSelectedFeatureTemplate.
            yield break;
        }

        private void SetSelectedFeatureTemplate(FeatureTemplateViewModel viewModel)
        {
            m_selectedFeatureTemplate = viewModel;
        }

        private void AddSelectedFeatureTemplate(object param)
        {
            FeatureTemplateViewModel spvm = m_selectedFeatureTemplate;
            // Without a recorded selection the "used" message is ignored.
            if (spvm != null)
            {
                // Remove then Insert at 0 moves the template to the front. For example, [A, B, C]
                // with B used becomes [B, A, C].
                Collection.Remove(spvm);
                Collection.Insert(0, spvm);
            }
        }

        public override int PrimarySortOrder
        {
            get
            {
                // Fixed rank of this category against other categories.
                return 2;
            }
        }
    }
}
