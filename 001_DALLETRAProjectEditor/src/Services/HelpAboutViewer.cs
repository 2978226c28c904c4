using System.ComponentModel.Composition;
using System.Windows;

using MEFedMVVM.ViewModelLocator;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ProjectEditor.Services
{
    /// <summary>
    /// Shows the about box as a modal window owned by the main window.
    /// </summary>
    [ExportService(ServiceType.Both, typeof(IHelpAboutViewer))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class HelpAboutViewer : IHelpAboutViewer
    {
        public void Show()
        {
            var about = new About { Owner = Application.Current.MainWindow };
            about.ShowDialog();
        }
    }
}
