/*
 * Code-behind for a view deriving from WorkspaceDockableContent; it adds no logic of its own
 * beyond loading its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.Common;
using DALLETRA.Rendering;

namespace DALLETRA.ProjectEditor
{
    public partial class BirdsEyeViewContent : WorkspaceDockableContent
    {
        public BirdsEyeViewContent()
        {
            // Builds the elements declared in the XAML.
            InitializeComponent();
        }
    }
}
