/*
 * Chooses the data template for an operand node view model by its exact runtime type, looking each
 * template up by resource key from the container element. Five node types are mapped. A subclass
 * of one of them, any other type, a null item or a container that is not a FrameworkElement all
 * yield null.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using DALLETRA.ViewModel;

namespace DALLETRA.ProjectEditor.TemplateSelectors
{
    public sealed class OperandTypeTemplateSelector : DataTemplateSelector
    {
        #region DataTemplateSelector Members

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            DataTemplate template = null;
            var element = container as FrameworkElement;
            
            if (item != null && element != null)
            {
                Type type = item.GetType();

                if (type == typeof(OperandPlaceholderNodeViewModel))
                {
                    template = FindTemplate(element, "OperandPlaceholderNodeViewModelTemplate");
                }
                else if (type == typeof(ConstantNodeViewModel))
                {
                    template = FindTemplate(element, "ConstantNodeViewModelTemplate");
                }
                else if (type == typeof(LiteralNodeViewModel))
                {
                    template = FindTemplate(element, "LiteralNodeViewModelTemplate");
                }
                else if (type == typeof(OperatorNodeViewModel))
                {
                    template = FindTemplate(element, "OperatorNodeViewModelTemplate");
                }
                else if (type == typeof(ParameterNodeViewModel))
                {
                    template = FindTemplate(element, "ParameterNodeViewModelTemplate");
                }
            }

            return template;
        }

        #endregion DataTemplateSelector Members

        #region Utility Methods

        private static DataTemplate FindTemplate(FrameworkElement element, string resourceKey)
        {
            // FindResource searches from element up through its ancestors and the application
            // resources, and throws if the key is not found, unlike TryFindResource.
            return (DataTemplate)element.FindResource(resourceKey);
        }

        #endregion Utility Methods
    }
}
