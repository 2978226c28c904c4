/*
 * Code-behind for a WorkspaceDockableContent view that only loads its XAML markup when it is
 * constructed.
 */
using System.Windows;
using System.Windows.Controls;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.WpfCommon;

namespace DALLETRA.ProjectEditor
{
    /// <summary>
    /// Interaction logic for LogFileListingContent.xaml
    /// </summary>
    public partial class LogFileListingContent : WorkspaceDockableContent
    {
        public LogFileListingContent()
        {
            // Generated method that parses the markup and assigns the named elements to their
            // fields.
            InitializeComponent();
        }
    }
}
