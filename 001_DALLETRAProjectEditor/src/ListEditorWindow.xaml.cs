using System.Windows;

namespace DALLETRA.ProjectEditor
{
    /// <summary>
    /// Interaction logic for ListEditorWindow.xaml
    /// </summary>
    public partial class ListEditorWindow : Window
    {
        /// <summary>
        /// InitializeComponent loads the XAML layout; named elements are null before it runs.
        /// </summary>
        public ListEditorWindow()
        {
            InitializeComponent();
        }
    }
}
