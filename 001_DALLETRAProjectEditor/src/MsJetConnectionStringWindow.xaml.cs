/*
 * Constructs the window by loading its XAML-declared layout through InitializeComponent; no other
 * logic runs here.
 */
using System.Windows;

namespace DALLETRA.ProjectEditor
{
    /// <summary>
    /// Interaction logic for MsJetConnectionStringWindow.xaml
    /// </summary>
    public partial class MsJetConnectionStringWindow : Window
    {
        public MsJetConnectionStringWindow()
        {
            InitializeComponent();
        }
    }
}
