using Xceed.Wpf.AvalonDock.Layout;
using System.Windows;
using System.Windows.Controls;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.Plugin;
using DALLETRA.CommandsCore;
using DALLETRA.Common;
using DALLETRA.Rendering;
using PropertyTools.DataAnnotations;

namespace DALLETRA.ProjectEditor
{
    public partial class ConnectorTrayContent : WorkspaceDockableContent
    {
        public ConnectorTrayContent()
        {
            // Loads the tray layout from the matching XAML; named elements are null until this
            // runs.
            InitializeComponent();
        }
    }
}
