/*
 * Code-behind for a WPF window defined in XAML, holding only the generated initialization.
 */
using System.Windows;
using System.Windows.Controls;

namespace DALLETRA.ProjectEditor
{
    /// <summary>
    /// Interaction logic for SqlConnectionStringWindow.xaml
    /// </summary>
    public partial class SqlConnectionStringWindow : Window
    {
        public SqlConnectionStringWindow()
        {
            // Loads the controls declared in the markup.
            InitializeComponent();
        }
    }
}
