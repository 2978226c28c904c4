using System.Windows;
using System.Windows.Controls;
using DALLETRA.ViewModel;

namespace DALLETRA.ProjectEditor
{
    /// <summary>
    /// Interaction logic for UnitBuilderWindow.xaml
    /// </summary>
    public partial class UnitBuilderWindow
    {
        #region Constructors

        /// <summary>
        /// Initializes the <see cref="UnitBuilderWindow"/> class.
        /// </summary>
        public UnitBuilderWindow()
        {
            // Builds the window from its XAML. Named elements are null until this returns, and the
            // base type comes from the XAML root.
            this.InitializeComponent();
        }

        #endregion
    }
}
