/*
 * Supplies one shared, MEF-exported category of types: it creates view models only for types whose
 * assembly passes IsMicrosoftAssembly. The base class receives all three constructor dependencies
 * unchanged, and the category name is read from a text resource.
 */
using System.ComponentModel.Composition;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.Extensions;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.ViewModel.Contracts;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel.Services
{
    [ExportService(ServiceType.Both, typeof(ICategorisedTypeSource))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal class MicrosoftTypeSource : CategorisedTypeSource
    {
        /// <summary>
        /// MEF builds the single shared instance through this constructor.
        /// </summary>
        [ImportingConstructor]
        public MicrosoftTypeSource(IAssemblySource assemblySource, IMediator mediator, IMostRecentMessageCache cache)
            : base(assemblySource, mediator, cache)
        {
        }

        public override string CategoryName
        {
            get
            {
                    return Resources.TextResources.MicrosoftTypeSourceCategoryName;
            }
        }
        public override int SequenceNumber
        {
            get
            {
                return 5000;
            }
        }
        protected override void AddItems(System.Type type)
        {
            // Types from any other assembly produce no view model in this source.
            if (type.Assembly.IsMicrosoftAssembly())
            {
                CreateAndAddViewModel(type);
            }
        }
    }
}
