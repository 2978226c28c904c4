using System.Windows;
using System.Windows.Controls;

namespace DALLETRA.ProjectEditor
{
    /// <summary>
    /// Interaction logic for DataSourceConfigurationProviderSelectorWindow.xaml
    /// </summary>
    public partial class DataSourceConfigurationProviderSelectorWindow
    {
        #region Constructors

        /// <summary>
        /// Initializes the <see cref="DataSourceConfigurationProviderSelectorWindow"/> class.
        /// </summary>
        public DataSourceConfigurationProviderSelectorWindow()
        {
            // Builds the window from its XAML. Named elements and bindings exist only after this
            // call, so any extra setup must follow it.
            this.InitializeComponent();           
        }

        #endregion
    }
}
