using DALLETRA.MvvmCore;
using DALLETRA.ViewModel.MenuItems;
using DALLETRA.ViewModel.Services.Contracts;
using Xunit;

namespace DALLETRA.ViewModel.Tests
{
    public class ToolbarMenuItemTests
    {
        private sealed class AllVisible : IToolbarStatePersister
        {
            public bool IsVisible(string toolbarKey) { return true; }
        }

        /// <summary>
        /// View > Toolbars binds the item's IsChecked both ways: the checked state the menu writes
        /// back hides and shows the toolbar of the same key.
        /// </summary>
        [Fact]
        public void CheckedStateWrittenBackHidesAndShowsItsToolbar()
        {
            var mediator = new Mediator();
            var toolbar = new StandardToolbarViewModel(mediator, new AllVisible());
            var item = new StandardToolbarMenuItemViewModel(mediator, new AllVisible());

            item.IsChecked = false;
            Assert.False(toolbar.IsVisible);
            item.IsChecked = true;
            Assert.True(toolbar.IsVisible);
        }
    }
}
