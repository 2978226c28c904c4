/*
 * Animates a pan and zoom of a GridlinedPanel inside the ScrollViewer this action is attached to.
 * When triggered with a PanAndZoomInfo, it builds three eased animations from the current zoom
 * factor and scroll offsets to the targets in the info. It starts them together in one storyboard
 * through AnimationHelper.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using DALLETRA.CustomControlLibrary;
using DALLETRA.ViewModel.Reference;
using DALLETRA.WpfCommon.Animations;

using DALLETRA.MvvmCore.AttachedBehaviors;

namespace DALLETRA.ProjectEditor.TriggerActions
{
    public class AnimatePanAndZoomAction : System.Windows.Interactivity.TargetedTriggerAction<ScrollViewer>
    {
        public static readonly DependencyProperty PanelProperty =
            DependencyProperty.Register("Panel", typeof(GridlinedPanel), typeof(AnimatePanAndZoomAction));

        #region Properties

        public GridlinedPanel Panel
        {
            get { return (GridlinedPanel)GetValue(PanelProperty); }
            set { base.SetValue(PanelProperty, value); }
        }

        #endregion Properties

        protected override void Invoke(object parameter)
        {
            var scrollViewer = (ScrollViewer)AssociatedObject;
            GridlinedPanel panel = Panel;
            // Does nothing until both the ScrollViewer and Panel are available.
            if (scrollViewer == null || panel == null)
            {
                return;
            }

            // The trigger's parameter must be a PanAndZoomInfo; any other type fails this cast.
            var info = (PanAndZoomInfo)parameter;
            // One shared 0.4 second duration keeps zoom and scrolling in step, so all three end
            // together.
            var duration = new Duration(TimeSpan.FromSeconds(0.4));
            var zoom = new ExpoEaseOutDoubleAnimation
            {
                From = Panel.ZoomFactor,
                To = info.TargetZoomFactor,
                Duration = duration
            };

            // The offsets are animated through ScrollViewerBehavior attached properties, also read
            // here as the starting point, because ScrollViewer's own HorizontalOffset and
            // VerticalOffset are read-only.
            var horizontalScroll = new ExpoEaseOutDoubleAnimation
            {
                From = ScrollViewerBehavior.GetHorizontalOffset(scrollViewer),
                To = info.TargetHorizontalScrollOffset,
                Duration = duration
            };
            ExpoEaseOutDoubleAnimation verticalScroll = new ExpoEaseOutDoubleAnimation
            {
                From = ScrollViewerBehavior.GetVerticalOffset(scrollViewer),
                To = info.TargetVerticalScrollOffset,
                Duration = duration
            };

            var zoomInfo = new StoryboardInfo { Object = panel, Property = GridlinedPanel.ZoomFactorProperty, Timeline = zoom };
            var horizontalInfo = new StoryboardInfo { Object = scrollViewer, Property = ScrollViewerBehavior.HorizontalOffsetProperty, Timeline = horizontalScroll };
            var verticalInfo = new StoryboardInfo { Object = scrollViewer, Property = ScrollViewerBehavior.VerticalOffsetProperty, Timeline = verticalScroll };
            AnimationHelper.ApplyAndStartStoryboard(scrollViewer, new[] { zoomInfo, horizontalInfo, verticalInfo });
        }
    }
}
