using DALLETRA.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace DALLETRA.ProjectEditor.TemplateSelectors
{
    /// <summary>
    /// Provides support for selecting the template to use to represent <see cref="FeatureChainLinkViewModel"/>
    /// and <see cref="FeatureChainConnectionViewModel"/>.
    /// </summary>
    public sealed class FeatureChainItemTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Initializes a new instance of <see cref="FeatureChainItemTemplateSelector"/>.
        /// </summary>
        public FeatureChainItemTemplateSelector()
        { }

        /// <summary>
        /// When overridden in a derived class, returns a <see cref="T:System.Windows.DataTemplate"/> based on custom logic.
        /// </summary>
        /// <param name="item">The data object for which to select the template.</param>
        /// <param name="container">The data-bound object.</param>
        /// <returns>
        /// Returns a <see cref="T:System.Windows.DataTemplate"/> or null. The default value is null.
        /// </returns>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Resources are looked up from the container, so the templates must be reachable from
            // its resource scope.
            FrameworkElement ui = container as FrameworkElement;
            if (ui != null)
            {
                FeatureChainLinkViewModel link = item as FeatureChainLinkViewModel;
                // A missing resource yields null rather than an exception, and WPF then falls back
                // to its default template.
                if (link != null)
                    return ui.TryFindResource("FeatureChainLinkTemplate") as DataTemplate;

                FeatureChainConnectionViewModel connection = item as FeatureChainConnectionViewModel;
                if (connection != null)
                    return ui.TryFindResource("FeatureChainConnectionTemplate") as DataTemplate;
            }

            // Items of any other type, or a container that is not a FrameworkElement, get no
            // template.
            return null;
        }
    }
}
