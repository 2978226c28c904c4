/*
 * Exports a view model for the runtime toolbar that takes all its behaviour from ToolbarViewModel
 * and differs only in the key string it returns from ToolbarKey.
 */
namespace DALLETRA.ViewModel
{
    using System.ComponentModel.Composition;
    using MEFedMVVM.ViewModelLocator;
    using DALLETRA.MvvmCore.Contracts;
    using DALLETRA.ViewModel.Services.Contracts;

    /// <summary>
    /// NonShared makes MEF build a new instance for each import instead of sharing one.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ExportViewModel("DALLETRA.ViewModel.RuntimeToolbarViewModel")]
    internal sealed class RuntimeToolbarViewModel : ToolbarViewModel
    {
        [ImportingConstructor]
        public RuntimeToolbarViewModel(IMediator mediator, IToolbarStatePersister persister) :
            base(mediator, persister)
        {
        }

        protected override string ToolbarKey
        {
            get { return "RuntimeToolbar"; }
        }
    }
}
