/*
 * Hit-tests the mouse or drag position against its FrameworkElement's visual tree, maps each hit
 * visual through VisualMappingFilter and passes the mapped objects to OutputResult. Hits are
 * gathered into one reused list in the order the hit test reports them, topmost first. TopMostOnly
 * ends the search after the first mapped hit.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace DALLETRA.ProjectEditor.TriggerActions
{
    /// <summary>
    /// Determines if a point is included in the rendering content of a Visual.
    /// </summary>
    public class PointHitTestAction : HitTestAction
    {
        /// <summary>
        /// Defaults to false, so every mapped visual under the point is collected.
        /// </summary>
        public static readonly DependencyProperty TopMostOnlyProperty;

        static PointHitTestAction()
        {
            TopMostOnlyProperty =
                DependencyProperty.Register(
                "TopMostOnly",
                typeof(Boolean),
                typeof(HitTestAction),
                new PropertyMetadata(false));
        }

        /// <summary>
        ///     Used to prevent lots of object instantiation.
        /// </summary>
        private List<Object> m_hits = new List<Object>();
        
        public PointHitTestAction() : base()
        {
            
        }

        public Boolean TopMostOnly
        {
            get { return (Boolean)base.GetValue(TopMostOnlyProperty); }
            set { base.SetValue(TopMostOnlyProperty, value); }
        }
        

        /// <summary>
        /// Does nothing unless the element, filter and Command are all set and the parameter is
        /// mouse or drag event args. The point is taken relative to FrameworkElement.
        /// </summary>
        protected override void Invoke(Object parameter)
        {
            if (this.FrameworkElement == null ||
                this.VisualMappingFilter == null ||
                this.Command == null)
            {
                return;
            }
            var ea = parameter as System.Windows.Input.MouseEventArgs;
            var da = parameter as System.Windows.DragEventArgs;
            if (ea == null && da == null)
            {
                return;
            }

            var point = da == null ?
                    ea.GetPosition(this.FrameworkElement) :
                    da.GetPosition(this.FrameworkElement);

            var phtp = new PointHitTestParameters(point);
            // The list is cleared before each hit test, and the same instance goes to
            // OutputResult, so its contents hold only until the next Invoke.
            this.m_hits.Clear();
            VisualTreeHelper.HitTest(this.FrameworkElement, null, this.ResultCallback, phtp);

            this.OutputResult(this.m_hits);
        }

        private HitTestResultBehavior ResultCallback(HitTestResult result)
        {
            Object mapped;
            var hitVisual = result.VisualHit as Visual;
            // A hit that is not a Visual, such as a Visual3D, or one the filter does not map is
            // skipped and the search continues; only a mapped hit can stop it.
            if (hitVisual != null && this.VisualMappingFilter.Map(hitVisual, out mapped))
            {
                this.m_hits.Add(mapped);
                return this.TopMostOnly ?
                    HitTestResultBehavior.Stop : HitTestResultBehavior.Continue;
            }
            return HitTestResultBehavior.Continue;
        }

    }
}
