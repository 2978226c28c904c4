using System.Windows;
using Cinch;
using MEFedMVVM.ViewModelLocator;
using System.Windows.Controls;
using System.Windows.Input;
using DALLETRA.Serialization;

namespace DALLETRA.ProjectEditor
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>

    public partial class App
    {
        /// <summary>
        /// Kept empty: the generated entry point runs InitializeComponent only after this
        /// constructor, so nothing App.xaml declares exists yet here.
        /// </summary>
        public App()
        {

        }

        /// <summary>
        /// A right click on a lookup table entry selects and focuses it first, so that its context
        /// menu acts on that entry. Handled, so the entries it is nested in do not select
        /// themselves after it.
        /// </summary>
        private void LookupEntry_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            TreeViewItem item = (TreeViewItem)sender;
            item.IsSelected = true;
            item.Focus();
            e.Handled = true;
        }
    }
}
