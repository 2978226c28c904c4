using DALLETRA.ViewModel;
using System.Windows;

namespace DALLETRA.ProjectEditor
{
    /// <summary>
    /// Interaction logic for TypeCollectionEditorWindow.xaml
    /// </summary>
    public partial class TypeCollectionEditorWindow
    {
        /// <summary>
        /// Initializes a new instance of the TypeCollectionEditorWindow class.
        /// </summary>
        public TypeCollectionEditorWindow()
        {
            // Builds the window from its XAML. No base class is named here, so it comes from the
            // XAML root element.
            this.InitializeComponent();
        }
    }
}
