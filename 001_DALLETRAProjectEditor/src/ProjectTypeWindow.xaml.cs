using System.Windows;
using System.Windows.Controls;

namespace DALLETRA.ProjectEditor
{
    /// <summary>
    /// Interaction logic for ProjectTypeWindow.xaml
    /// </summary>
    public partial class ProjectTypeWindow
    {
        #region Constructors

        /// <summary>
        /// Initializes the <see cref="ProjectTypeWindow"/> class.
        /// </summary>
        public ProjectTypeWindow()
        {
            // Builds the window from its XAML. The base type comes from the XAML root, and any
            // setup goes after this call.
            this.InitializeComponent();
        }

        #endregion
    }
}
