using System;
using System.ComponentModel.Composition;
using System.Windows;

using MEFedMVVM.ViewModelLocator;
using DALLETRA.ViewModel;
using DALLETRA.ViewModel.Reference;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ProjectEditor.Services
{
    /// <summary>
    /// Lets the user pick a type in a modal TypeBrowserWindow owned by the main window. A
    /// cancelled browser gives null. The asynchronous forms return at once and show the browser
    /// when the main window's dispatcher next gets to it, then hand the result to the callback.
    /// </summary>
    [ExportService(ServiceType.Both, typeof(ITypeSelector))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class TypeSelector : ITypeSelector
    {
        public Type SelectType(params Type[] implementedTypes)
        {
            return Select(vm => vm.InitialiseForSelection(implementedTypes));
        }

        public void SelectTypeAsync<T>(Action<Type, T> callback, T callbackState, params Type[] implementedTypes)
        {
            Action select = () => callback(SelectType(implementedTypes), callbackState);
            Application.Current.Dispatcher.BeginInvoke(select);
        }

        public Type SelectType(Type genericTypeDefinition, params FixedGenericParameterInfo[] infos)
        {
            return Select(vm => vm.InitialiseForGenericTypeResolution(genericTypeDefinition, infos));
        }

        public void SelectTypeAsync<T>(Type genericTypeDefinition, Action<Type, T> callback, T callbackState, params FixedGenericParameterInfo[] infos)
        {
            Action select = () => callback(SelectType(genericTypeDefinition, infos), callbackState);
            Application.Current.Dispatcher.BeginInvoke(select);
        }

        private static Type Select(Action<TypeBrowserViewModel> initialise)
        {
            var window = new TypeBrowserWindow { Owner = Application.Current.MainWindow };
            var viewModel = (TypeBrowserViewModel)window.DataContext;
            initialise(viewModel);
            if (window.ShowDialog() != true)
                return null;
            return viewModel.ResolvedType;
        }
    }
}
