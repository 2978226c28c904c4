/*
 * Code-behind for a WorkspaceDockableContent view; all of its layout and behaviour come from the
 * XAML loaded in the constructor.
 */
using System.Windows;
using System.Windows.Controls;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.Common;
using DALLETRA.Rendering;

namespace DALLETRA.ProjectEditor
{
    public partial class ConnectorTrayContent : WorkspaceDockableContent
    {
        public ConnectorTrayContent()
        {
            InitializeComponent();
        }
    }
}
