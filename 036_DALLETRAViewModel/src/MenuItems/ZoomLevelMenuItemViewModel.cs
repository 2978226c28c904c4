/*
 * A checkable menu entry that holds one zoom factor, shows it as a percentage header and, when
 * run, sends that factor to the mediator as a "ZoomTo" message.
 */
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;

namespace DALLETRA.ViewModel.MenuItems
{
    public sealed class ZoomLevelMenuItemViewModel : MenuItemViewModelBase
    {
        public ZoomLevelMenuItemViewModel( double zoomFactor, IMediator mediator )
            : base( mediator )
        {
            IsCheckable = true;
            ZoomFactor = zoomFactor;
            // The factor is scaled to a percentage for display, so 0.5 shows as "50%" and 2 shows
            // as "200%".
            Header = string.Format( "{0}%", zoomFactor * 100 );
        }

        public double ZoomFactor { get; private set; }

        protected override void ExecuteCommand( object parameter )
        {
            Mediator.NotifyColleagues( "ZoomTo", ZoomFactor );
        }
    }
}
