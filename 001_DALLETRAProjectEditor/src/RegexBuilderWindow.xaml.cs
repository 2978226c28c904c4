using System.Windows;
using System.Windows.Controls;
using DALLETRA.ViewModel;

namespace DALLETRA.ProjectEditor
{
    /// <summary>
    /// Interaction logic for RegexBuilderWindow.xaml
    /// </summary>
    public partial class RegexBuilderWindow
    {
        #region Constructors

        /// <summary>
        /// Initializes the <see cref="RegexBuilderWindow"/> class.
        /// </summary>
        public RegexBuilderWindow()
        {
            // Builds the window from its XAML. The base class comes from the XAML root, and any
            // setup goes after this call.
            this.InitializeComponent();
        }

        #endregion
    }
}
