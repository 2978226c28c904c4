/*
 * Partial class whose other half is generated from its XAML, so construction does nothing but load
 * that markup.
 */
using System.Windows;
using System.Windows.Controls;
using DALLETRA.Common;
using MEFedMVVM.ViewModelLocator;

namespace DALLETRA.ProjectEditor
{
    /// <summary>
    /// Interaction logic for CompositeFilterCacheContent.xaml
    /// </summary>
    public partial class CompositeFilterCacheContent : WorkspaceDockableContent
    {
        public CompositeFilterCacheContent()
        {
            // Must run before any named element of the view is used.
            InitializeComponent();
        }
    }
}
