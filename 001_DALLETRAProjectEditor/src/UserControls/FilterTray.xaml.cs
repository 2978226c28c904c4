/*
 * A user control that MEF exports as the view for the filter tray view model, with an unshared
 * instance for each use.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel.Composition;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.ViewModel;

namespace DALLETRA.ProjectEditor.UserControls
{
    /// <summary>
    /// Interaction logic for FilterTray.xaml
    /// </summary>
    [ExportViewFor(typeof(FilterTrayViewModel))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class FilterTray : UserControl
    {
        public FilterTray()
        {
            // Builds the control's content from its XAML; nothing else happens here.
            InitializeComponent();
        }
    }
}
