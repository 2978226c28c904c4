using System.Windows;
using System.Windows.Controls;
using DALLETRA.ProjectEditor.UserControls;

namespace DALLETRA.ProjectEditor
{
    /// <summary>
    /// Interaction logic for TypeBrowserWindow.xaml
    /// </summary>
    public partial class TypeBrowserWindow : Window
    {
        #region Constructors

        /// <summary>
        /// Initializes the <see cref="TypeBrowserWindow"/> class.
        /// </summary>
        public TypeBrowserWindow()
        {
            // Builds the window from its XAML. Named elements are null until this returns, so any
            // setup goes after it.
            this.InitializeComponent();
        }

        #endregion
    }
}
