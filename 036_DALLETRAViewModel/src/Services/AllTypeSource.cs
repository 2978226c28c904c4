/*
 * Supplies the catch-all category of types for the view model. It is exported as a shared
 * ICategorisedTypeSource, so every importer gets one instance. Each type passed to AddItems is
 * wrapped in a view model.
 */
using System;
using System.ComponentModel.Composition;

using MEFedMVVM.ViewModelLocator;

using DALLETRA.MvvmCore.Contracts;
using DALLETRA.ViewModel.Contracts;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel.Services
{
    [PartCreationPolicy( CreationPolicy.Shared )]
    [ExportService( ServiceType.Both, typeof( ICategorisedTypeSource ) )]
    internal sealed class AllTypeSource : CategorisedTypeSource 
    {
        #region construction 

        /// <summary>
        /// MEF creates the instance through this constructor and supplies the three imported
        /// services.
        /// </summary>
        [ImportingConstructor]
        public AllTypeSource( IAssemblySource assemblySource, IMediator mediator, IMostRecentMessageCache cache ) 
            : base( assemblySource, mediator, cache )
        { }

        #endregion
        #region ICategorisedTypeSource properties

        public override string CategoryName 
        {
            get { return Resources.TextResources.AllTypeSourceCategoryName; }
        }

        public override int SequenceNumber 
        {
            get { return 10000; }
        }

        #endregion
        #region overridden methods

        protected override void AddItems( Type type ) 
        {
            // No condition is checked, so every type that reaches here gets a view model.
            CreateAndAddViewModel( type );
        }

        #endregion
}

}
