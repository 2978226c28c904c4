namespace DALLETRA.ViewModel.Services
{
    using DALLETRA.ViewModel.Services.Contracts;
    using System;
    using DALLETRA.ViewModel.Contracts;
    using System.Linq;
    using System.ComponentModel.Composition;
    using MEFedMVVM.ViewModelLocator;
    using DALLETRA.MvvmCore.Contracts;
    using DALLETRA.Resources;

    /// <summary>
    /// Type source that contains the most recently selected types.
    /// Doesn't fill from any assemblies.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [ExportService(ServiceType.Global, typeof(ICategorisedTypeSource))]
    internal sealed class RecentlySelectedTypeSource : CategorisedTypeSource
    {
        /// <summary>
        /// Filled only from "TypeBrowserTypeSelected" mediator messages, never by scanning
        /// assemblies.
        /// </summary>
        [ImportingConstructor]
        public RecentlySelectedTypeSource(IAssemblySource assemblySource, IMediator mediator, IMostRecentMessageCache cache) : base(assemblySource, mediator, cache)
        {
            mediator.RegisterHandler<Type>("TypeBrowserTypeSelected", AddType);
        }

        private void AddType(Type type)
        {
            if (type != null)
            {
                 // A type already listed is not added again, so each type appears at most once. A
                 // null type is ignored.
                 if (!Items.Select(vm => vm.Type).Contains(type))
                 {
                     CreateAndAddViewModel(type);
                 }
            }
        }

        /// <summary>
        /// Name of the category that this type source adds to.
        /// </summary>
        public override string CategoryName
        {
            get
            {
                return TextResources.RecentlySelectedTypeSourceCategoryName;
            }
        }

        /// <summary>
        /// This will force this type source to be at the end of the list.
        /// </summary>
        public override int SequenceNumber
        {
            get
            {
                return 250;
            }
        }

        /// <summary>
        /// Nothing to add. We will add the items to this type source dynamically.
        /// </summary>
        protected override void AddItems(Type type)
        {

        }
    }
}
