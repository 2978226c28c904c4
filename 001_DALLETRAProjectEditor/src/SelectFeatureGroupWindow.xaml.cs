using System.Windows;

namespace DALLETRA.ProjectEditor
{
    /// <summary>
    /// Interaction logic for SelectFeatureGroupWindow.xaml
    /// </summary>
    public partial class SelectFeatureGroupWindow : Window
    {
        /// <summary>
        /// InitializeComponent loads the XAML layout; named elements are null before it runs.
        /// </summary>
        public SelectFeatureGroupWindow()
        {
            InitializeComponent();
        }
    }
}
