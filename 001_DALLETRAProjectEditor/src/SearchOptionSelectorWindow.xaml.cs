/*
 * Window whose content is defined entirely in XAML; the constructor only loads it.
 */
using System.Windows;
using System.Windows.Controls;

namespace DALLETRA.ProjectEditor
{
    /// <summary>
    /// Interaction logic for SearchOptionSelectorWindow.xaml
    /// </summary>
    public partial class SearchOptionSelectorWindow : Window
    {
        public SearchOptionSelectorWindow()
        {
            // Without this call the window would show no content.
            this.InitializeComponent();
        }
    }
}
