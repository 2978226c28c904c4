/*
 * Shows a modal filter-testing window owned by the main window and hands it the filter through the
 * window's data context.
 */
using MEFedMVVM.ViewModelLocator;
using DALLETRA.ViewModel.Services.Contracts;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Data;

namespace DALLETRA.ProjectEditor.Services
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    [ExportService(ServiceType.Both, typeof(IFilterTester))]
    internal sealed class FilterTester : IFilterTester
    {
        public FilterTester()
        { }

        public void TestFilter(object filter)
        {
            FilterTesterWindow window = new FilterTesterWindow();
            window.Owner = Application.Current.MainWindow;

            // With no source set, the path "Filter" resolves against the window's data context.
            Binding binding = new Binding("Filter");
            binding.Mode = BindingMode.OneWayToSource;
            window.SetBinding(FilterTesterWindow.FilterProperty, binding);

            // The binding is attached first, so this assignment is written through to the data
            // context's Filter.
            window.Filter = filter;
            // Blocks until the window closes; its result is ignored.
            window.ShowDialog();
        }
    }
}
