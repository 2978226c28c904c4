/*
 * Provides buttons that open a modal dialog, and one such button that lets the user pick and
 * configure a data access configuration provider. ShowDialog hands the value
 * SerializationUtil.Clone returns for SelectedProvider to the selector window's view model and
 * shows the window, owned by the main window. On acceptance it reuses that value when the chosen
 * template's ProviderType equals its type, or otherwise asks the template to create a new
 * provider. SetupProvider then runs the template's setup when the template requires it, and
 * SelectedProvider changes only when a provider comes back.
 */
namespace DALLETRA.ProjectEditor.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Input;
    using DALLETRA.DataAccess;
    using DALLETRA.Serialization;
    using DALLETRA.ViewModel;

    /// <summary>
    /// Base for buttons whose job is to open a dialog; subclasses supply ShowDialog.
    /// </summary>
    public abstract class DialogEditorOpener : System.Windows.Controls.Button
    {
        protected abstract void ShowDialog();

        protected DialogEditorOpener()
        {
        }

        protected override void OnClick()
        {
            base.OnClick();
            ShowDialog();
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);
            ShowDialog();
        }
    }

    public class DataAccessConfigurationProviderSelectorOpener : DialogEditorOpener
    {
        public static readonly DependencyProperty SelectedProviderProperty =
            DependencyProperty.Register(
                "SelectedProvider",
                typeof(IConfigurationProvider),
                typeof(DataAccessConfigurationProviderSelectorOpener)
            );

        public DataAccessConfigurationProviderSelectorOpener()
        {
        }

        public IConfigurationProvider SelectedProvider
        {
            get { return (IConfigurationProvider)GetValue(SelectedProviderProperty); }
            set { SetValue(SelectedProviderProperty, value); }
        }

        protected override void ShowDialog()
        {
            DataSourceConfigurationProviderSelectorWindow selector =
                new DataSourceConfigurationProviderSelectorWindow();
            selector.Owner = Application.Current.MainWindow;
            var viewModel =
                selector.DataContext as DataSourceConfigurationProviderSelectorWindowViewModel;

            IConfigurationProvider currentProvider = SelectedProvider;
            if (currentProvider != null)
            {
                currentProvider = SerializationUtil.Clone(currentProvider);
            }

            // Captured before the dialog runs; it is null when nothing was selected, so the
            // comparison below then leads to creating a new provider for any template with a
            // non-null ProviderType.
            Type requestedType = currentProvider == null ? null : currentProvider.GetType();
            viewModel.SelectProvider(currentProvider);

            // ShowDialog gives null or false when the dialog is not accepted; only an explicit
            // true counts as acceptance.
            bool? selection = selector.ShowDialog();
            if (selection == true)
            {
                DataSourceConfigurationProviderViewModel providerViewModel =
                    viewModel.SelectedViewModel;

                IConfigurationProviderTemplate template = providerViewModel == null ?
                    null : providerViewModel.Template;

                if (template != null)
                {
                    IConfigurationProvider provider;
                    // Example: a current provider of type A and a chosen template whose
                    // ProviderType is A keeps the current value with its settings; a template for
                    // type B starts from template.Create() instead.
                    if (template.ProviderType == requestedType)
                    {
                        provider = SetupProvider(template, currentProvider);
                    }
                    else
                    {
                        provider = SetupProvider(template, template.Create());
                    }

                    // Null here means setup was declined or no provider was available, and the
                    // previous selection stays.
                    if (provider != null)
                    {
                        SelectedProvider = provider;
                    }
                }
            }
        }

        /// <summary>
        /// Returns provider when no setup is required or when template.Setup returns true; returns
        /// null when either argument is null or setup returns false.
        /// </summary>
        private static IConfigurationProvider SetupProvider(
            IConfigurationProviderTemplate template,
            IConfigurationProvider provider)
        {
            IConfigurationProvider result = null;

            if (template != null &&
                provider != null)
            {
                if (template.ProvidersRequireSetup)
                {
                    if (template.Setup(provider))
                    {
                        result = provider;
                    }
                }
                else
                {
                    result = provider;
                }
            }

            return result;
        }
    }
}
