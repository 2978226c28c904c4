/*
 * Constructs the user control by loading its XAML-declared layout through InitializeComponent; no
 * other setup runs here.
 */
using System.Windows;
using System.Windows.Controls;

namespace DALLETRA.ProjectEditor.UserControls
{
    /// <summary>
    /// Interaction logic for TypeBrowser.xaml
    /// </summary>
    public partial class TypeBrowser : UserControl
    {
        public TypeBrowser()
        {
            InitializeComponent();
        }
    }
}
