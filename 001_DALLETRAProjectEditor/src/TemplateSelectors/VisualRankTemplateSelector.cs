/*
 * Picks the data template for a VisualRank value from the container's resources:
 * "VisualRank_OthersAboveConnections" for OthersAboveConnections and
 * "VisualRank_ConnectionsAboveOthers" for every other value.
 */
namespace DALLETRA.ProjectEditor.TemplateSelectors
{
    using System.Windows;
    using System.Windows.Controls;
    using DALLETRA.ViewModel.Reference;

    public sealed class VisualRankTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            FrameworkElement element = container as FrameworkElement;

            if (element != null && item is VisualRank)
            {
                VisualRank rank = (VisualRank)item;

                if (rank == VisualRank.OthersAboveConnections)
                {
                    // FindResource throws when the key cannot be found from this element.
                    return (DataTemplate)element.FindResource("VisualRank_OthersAboveConnections");
                }
                else
                {
                    return (DataTemplate)element.FindResource("VisualRank_ConnectionsAboveOthers");
                }
            }

            // Items that are not a VisualRank, or containers that are not a FrameworkElement, get
            // null, and no template is chosen here.
            return null;
        }
    }
}
