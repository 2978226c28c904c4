/*
 * Menu item view model that runs auto-layout on the message held by its arbiter decorator.
 * GetArbiter wraps the base arbiter in an ActiveAutoLayoutArbiterDecorator, and ExecuteCommand
 * reads that decorator's Message and calls AutoLayout on it.
 */
using System.ComponentModel.Composition;

using MEFedMVVM.ViewModelLocator;

using DALLETRA.Common;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.Resources;
using DALLETRA.ViewModel.OperationExecutionArbiters;
using DALLETRA.ViewModel.Services.Contracts;
namespace DALLETRA.ViewModel.MenuItems
{
  [PartCreationPolicy(CreationPolicy.NonShared)]
  [ExportViewModel("DALLETRA.ViewModel.AutoLayoutMenuItemViewModel")]
  internal sealed class AutoLayoutMenuItemViewModel : MessageCacheMenuItemViewModel
  {
    [ImportingConstructor]
    public AutoLayoutMenuItemViewModel(IMediator mediator, IMostRecentMessageCache cache)
      : base(mediator, cache)
    {
      this.Header = TextResources.MenuItem_AutoLayout_Name;
    }

    protected override OperationExecutionArbiter GetArbiter(OperationExecutionArbiter baseArbiter)
    {
      return new ActiveAutoLayoutArbiterDecorator(baseArbiter, base.Mediator, this.Cache);
    }

    protected override void ExecuteCommand(object parameter)
    {
      var arbiter = this.CanExecuteCommandArbiter as ActiveAutoLayoutArbiterDecorator;
      var provider = arbiter.Message;
      // Nothing happens when no message is currently available.
      if (provider != null)
      {
        provider.AutoLayout();
      }
    }
  }
}
