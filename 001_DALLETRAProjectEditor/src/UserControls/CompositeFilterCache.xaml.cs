/*
 * A user control that MEF exports as the view for the composite filter cache view model, with an
 * unshared instance for each use.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel.Composition;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.ViewModel;

namespace DALLETRA.ProjectEditor.UserControls
{
    /// <summary>
    /// Interaction logic for CompositeFilterCache.xaml
    /// </summary>
    [ExportViewFor(typeof(CompositeFilterCacheViewModel))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class CompositeFilterCache : UserControl
    {
        public CompositeFilterCache()
        {
            // Builds the control's content from its XAML; the class holds no further logic.
            InitializeComponent();
        }
    }
}
