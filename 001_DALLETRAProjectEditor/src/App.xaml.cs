using System.Windows;
using Cinch;
using MEFedMVVM.ViewModelLocator;
using System.Windows.Controls;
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
    }
}
