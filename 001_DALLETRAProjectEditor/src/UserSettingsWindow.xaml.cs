/*
 * A WPF window that MEF exports as the view for the user settings view model, both normally and
 * for design-time use, with a new instance for each request.
 */
using System.Windows;
using System.Windows.Media.Animation;
using System.ComponentModel.Composition;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.ViewModel;
using DALLETRA.ProjectEditor.UserControls;
using DALLETRA.ProjectEditor.DesignTime;

namespace DALLETRA.ProjectEditor
{
    /// <summary>
    /// Interaction logic for UserSettingsWindow.xaml
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ExportViewFor(typeof(UserSettingsWindowViewModel))]
    [DesignExportViewFor(typeof(UserSettingsWindowViewModel))]
    [ExportAsWindow(WorkspaceWindowViews.UserSettingsWindow)]
    public partial class UserSettingsWindow : Window
    {
        public UserSettingsWindow()
        {
            // Builds the window's content from its XAML; the settings behaviour lives in the XAML
            // and the view model, not in this class.
            InitializeComponent();
        }
    }
}
