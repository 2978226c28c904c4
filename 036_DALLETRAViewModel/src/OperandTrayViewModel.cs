/*
 * Supplies the operand template tray. It builds a sorted and grouped view over the template source
 * and broadcasts the user's selection on the mediator. Templates are sorted by
 * TemplateGroupSortOrder and then DisplayName, and grouped by TemplateGroupName. Other view models
 * learn of the selection only through the "SelectedOperandTemplateChanged" message.
 */
namespace DALLETRA.ViewModel
{
    using System.ComponentModel;
    using System.ComponentModel.Composition;
    using System.Windows.Data;
    using MEFedMVVM.ViewModelLocator;
    using DALLETRA.Common;
    using DALLETRA.MvvmCore;
    using DALLETRA.MvvmCore.Contracts;
    using DALLETRA.ViewModel.Services.Contracts;

    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ExportViewModel("DALLETRA.ViewModel.OperandTrayViewModel")]
    internal sealed class OperandTrayViewModel : MediatorViewModel
    {
        private OperandTemplateViewModel m_selectedItem;

        [ImportingConstructor]
        public OperandTrayViewModel(ITypeSource<OperandTemplateViewModel> templateSource, IMediator mediator)
            : base(mediator)
        {
            ArgumentValidator.CheckForNullReference(templateSource, "templateSource");

            CreateTemplatesView(templateSource);
        }

        private void CreateTemplatesView(ITypeSource<OperandTemplateViewModel> source)
        {
            CollectionViewSource cvss = new CollectionViewSource();
            cvss.Source = source.Items;
            // The sort order matters: group order first, then name within a group, so groups
            // appear in their set order with names alphabetical inside each.
            cvss.SortDescriptions.Add(new SortDescription("TemplateGroupSortOrder", ListSortDirection.Ascending));
            cvss.SortDescriptions.Add(new SortDescription("DisplayName", ListSortDirection.Ascending));
            // These property names are resolved at run time; renaming a template property without
            // updating these strings breaks the sorting or grouping.
            cvss.GroupDescriptions.Add(new PropertyGroupDescription("TemplateGroupName"));
            ICollectionView cv = cvss.View;

            OperandTemplates = cv;
        }

        public ICollectionView OperandTemplates { get; private set; }

        public OperandTemplateViewModel SelectedItem
        {
            get
            {
                return m_selectedItem;
            }
            set
            {
                // The message is sent only when the selection really changes, and the new value,
                // possibly null, is the payload.
                if (this.SetProperty(ref m_selectedItem, value, () => this.SelectedItem))
                {
                    this.Mediator.NotifyColleagues("SelectedOperandTemplateChanged", value);
                }
            }
        }
    }
}
