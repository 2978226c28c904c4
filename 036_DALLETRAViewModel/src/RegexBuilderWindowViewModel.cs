/*
 * View model for the regex builder dialog that adds nothing to DialogViewModelBase; it is exported
 * to the view model locator under its full type name, and each import gets its own instance.
 */
using System.ComponentModel.Composition;
using Cinch;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.Filters;
using DALLETRA.MathExpressions;
using DALLETRA.MvvmCore.Contracts;

namespace DALLETRA.ViewModel
{
    /// <summary>
    /// View model for the regular expression builder dialog.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ExportViewModel("DALLETRA.ViewModel.RegexBuilderWindowViewModel")]
    internal sealed class RegexBuilderWindowViewModel : DialogViewModelBase
    {
        [ImportingConstructor]
        public RegexBuilderWindowViewModel(IViewAwareStatus status, IMediator mediator)
          : base(status, mediator)
        {
        }
    }
}
