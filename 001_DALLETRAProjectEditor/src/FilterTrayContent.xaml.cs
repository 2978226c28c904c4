/*
 * Code-behind for a WorkspaceDockableContent panel whose content is all defined in its paired
 * XAML.
 */
using System.Windows.Controls;
using System.Windows;

using DALLETRA.Filters;
using System.Windows.Interactivity;

namespace DALLETRA.ProjectEditor
{
    public partial class FilterTrayContent : WorkspaceDockableContent
    {


        public FilterTrayContent()
        {
            // Builds the markup-defined element tree.
            this.InitializeComponent();
        }




    }


}
