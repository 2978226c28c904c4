/*
 * Provides the INewProjectSelector service, exported through MEFedMVVM as one shared instance, by
 * showing ProjectTypeWindow modally over the application's main window.
 */
namespace DALLETRA.ProjectEditor.Services
{
    using System.ComponentModel.Composition;
    using System.Windows;
    using System.Windows.Controls;
    using MEFedMVVM.ViewModelLocator;
    using DALLETRA.ViewModel.Services.Contracts;

    [PartCreationPolicy(CreationPolicy.Shared)]
    [ExportService(ServiceType.Both, typeof(INewProjectSelector))]
    sealed class NewProjectSelector : INewProjectSelector
    {
        public object SelectNewProjectDetails()
        {
            ProjectTypeWindow typeWindow = new ProjectTypeWindow { Owner = Application.Current.MainWindow };
            bool? result = typeWindow.ShowDialog();
            // The window's DataContext is returned as the chosen details only when the dialog
            // result is true. A cancelled or closed window gives null.
            if (result == true)
                return typeWindow.DataContext;
            else
                return null;
        }

        public object SelectNewProjectDetails(string defaultLocation)
        {
            ProjectTypeWindow typeWindow = new ProjectTypeWindow { Owner = Application.Current.MainWindow };
            // This overload follows the same steps and returns the same result as the
            // parameterless one.
            bool? result = typeWindow.ShowDialog();
            if (result == true)
                return typeWindow.DataContext;
            else
                return null;
        }
    }
}
