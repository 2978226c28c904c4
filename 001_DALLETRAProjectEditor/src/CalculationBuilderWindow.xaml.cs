using System.Windows;
using System.Windows.Controls;
using DALLETRA.ViewModel;

namespace DALLETRA.ProjectEditor
{
    /// <summary>
    /// Interaction logic for CalculationBuilderWindow.xaml
    /// </summary>
    public partial class CalculationBuilderWindow
    {
        #region Constructors

        /// <summary>
        /// Initializes the <see cref="CalculationBuilderWindow"/> class.
        /// </summary>
        public CalculationBuilderWindow()
        {
            // Builds the window from its XAML. Named elements are null until this returns, and the
            // base type comes from the XAML root.
            this.InitializeComponent();
            // The builder publishes its selections for this window, which owns the dialog's grid.
            ((PropertyGridViewModel)PropertyGrid.DataContext).Owner = ((CalculationBuilderWindowViewModel)DataContext).Owner = this;
        }

        #endregion
    }
}
