using System.Windows;
using System.Windows.Controls;
using DALLETRA.Filters;


namespace DALLETRA.ProjectEditor
{
    /// <summary>
    /// Interaction logic for Project Parameter Editor
    /// </summary>
    public partial class ProjectParameterEditorContent : WorkspaceDockableContent
    {
        public ProjectParameterEditorContent()
        {
            // The XAML names the root element DC; this call assigns that field.
            this.InitializeComponent();
        }

    }


}
