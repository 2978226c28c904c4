/*
 * Code-behind for a WPF window whose content is defined in XAML; the class adds no behaviour
 * beyond construction.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;

namespace DALLETRA.ProjectEditor
{
    /// <summary>
    /// Interaction logic for ParametersEditorWindow.xaml
    /// </summary>
    public partial class ParametersEditorWindow : Window
    {
        public ParametersEditorWindow()
        {
            // Builds the window's content from its XAML before it is shown.
            this.InitializeComponent();

        
        }



    }

}
