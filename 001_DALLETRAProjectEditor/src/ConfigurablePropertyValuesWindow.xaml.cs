/*
 * Plain Window whose constructor only loads the XAML that defines all of its content.
 */
using System.Windows;
using System.Windows.Controls;

namespace DALLETRA.ProjectEditor
{
    public partial class ConfigurablePropertyValuesWindow : Window
    {
        public ConfigurablePropertyValuesWindow()
        {
            this.InitializeComponent();
        }
    }
}
