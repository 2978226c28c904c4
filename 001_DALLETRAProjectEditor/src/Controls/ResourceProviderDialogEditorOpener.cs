/*
 * Edits a ProviderAndType through a modal resource-provider selector window. ShowDialog hands the
 * window's view model a copy of the current provider together with the resource type, and writes a
 * new ProviderAndType back to Value only when the dialog returns true.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DALLETRA.ResourceProvision;
using DALLETRA.ViewModel;

namespace DALLETRA.ProjectEditor.Controls
{
    // Pairs ResourceProviderSelectorWindow and ResourceProviderSelectorViewModel for use by a PropertyTools editor.
    public class ResourceProviderDialogEditorOpener : DialogEditorOpener
    {
        public ResourceProviderDialogEditorOpener()
        {
        }

        public ProviderAndType Value
        {
            get { return (ProviderAndType)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        protected override void ShowDialog()
        {
            ProviderAndType selectedProviderAndType = Value;
            if (selectedProviderAndType == null)
            {
                // Value must be set before the editor opens; the resource type is read from it.
                throw new NullReferenceException("Value has not been set.");
            }

            ResourceProviderSelectorWindow wnd = new ResourceProviderSelectorWindow()
            {
                Owner = Application.Current.MainWindow
            };
            // The window creates its own view model as its DataContext; the cast requires it to be
            // a ResourceProviderSelectorViewModel.
            ResourceProviderSelectorViewModel viewModel = (ResourceProviderSelectorViewModel)wnd.DataContext;
            IResourceProviderDescriptor selectedProvider = selectedProviderAndType.Provider;
            if (selectedProvider != null)
            {
                // The dialog works on a clone, so edits made and then cancelled never reach the
                // provider held in Value; the provider must implement ICloneable.
                selectedProvider = ((ICloneable)selectedProvider).Clone() as IResourceProviderDescriptor;
            }
            viewModel.SetProvider(selectedProviderAndType.ResourceType, selectedProvider);
            bool? result = wnd.ShowDialog();
            if (result == true)
            {
                selectedProvider = viewModel.SelectedProvider;
                // A dialog closed without a selected provider keeps only the resource type;
                // otherwise the chosen provider is wrapped. Cancelling leaves Value unchanged.
                Value = selectedProvider == null ? new ProviderAndType(selectedProviderAndType.ResourceType) : new ProviderAndType(selectedProvider);
            }
        }

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(ProviderAndType), typeof(ResourceProviderDialogEditorOpener));
    }
}
