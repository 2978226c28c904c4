/*
 * Code-behind for the main window: loads its XAML-defined layout, then switches AvalonDock to the
 * aero.normalcolor theme.
 */
using System.Windows;

namespace DALLETRA.ProjectEditor
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            AvalonDock.ThemeFactory.ChangeTheme("aero.normalcolor");
        }
    }
}
