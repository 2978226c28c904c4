using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using DALLETRA.WpfCommon;

namespace DALLETRA.ProjectEditor.TriggerActions
{
    /// <summary>
    /// Provides the rectangle hit test action.
    /// </summary>
    public class RectangleHitTestAction : HitTestAction
    {
        /// <summary>
        /// Initializes a new instance of <see cref="RectangleHitTestAction"/>.
        /// </summary>
        public RectangleHitTestAction()
        { }

        /// <summary>
        /// This is the method that does the real work in an action.
        /// </summary>
        /// <param name="parameter">The value of this parameter is determined by the caller.</param>
        protected override void Invoke(object parameter)
        {
            Rect? rect = parameter as Rect?;
            // Any missing input makes the action a silent no-op; a parameter that is not a Rect
            // counts as missing.
            if (this.FrameworkElement == null || this.VisualMappingFilter == null || this.Command == null || rect == null)
                return;

            Rect rectangle = rect.Value;
            GeometryHitTestParameters parameters = new GeometryHitTestParameters(new RectangleGeometry(rectangle));

            //performing a hit test
            m_hits.Clear();
            VisualTreeHelper.HitTest(this.FrameworkElement, FilterCallback, ResultCallback, parameters);
            OutputResult(m_hits);
        }

        private HitTestFilterBehavior FilterCallback(DependencyObject d)
        {
            object mappedValue;

            Visual visual = d as Visual;
            // Both branches continue, so the filter never prunes the tree; every visual is
            // visited.
            if (visual != null && this.VisualMappingFilter.Map(visual, out mappedValue))
                return HitTestFilterBehavior.Continue; 

            return HitTestFilterBehavior.Continue;
        }

        private HitTestResultBehavior ResultCallback(HitTestResult result)
        {
            object mappedValue;
            
            GeometryHitTestResult geometryResult = result as GeometryHitTestResult;
            Visual visualHit = result.VisualHit as Visual;
            // Only visuals lying wholly inside the rectangle count; partly covered ones are
            // ignored, and so are those the mapping filter rejects.
            if (visualHit != null && geometryResult.IntersectionDetail == IntersectionDetail.FullyInside
                && this.VisualMappingFilter.Map(visualHit, out mappedValue))
            {
                m_hits.Add(mappedValue);
            }
            
            return HitTestResultBehavior.Continue;
        }

        private List<object> m_hits = new List<object>();
    }
}
