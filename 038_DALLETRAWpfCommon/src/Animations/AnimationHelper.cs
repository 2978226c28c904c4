using System;
using System.Linq;
using System.Windows;
using System.Windows.Media.Animation;

namespace DALLETRA.WpfCommon.Animations
{
    /// <summary>
    /// Runs several animations together as one storyboard.
    /// </summary>
    public static class AnimationHelper
    {
        /// <summary>
        /// Builds a storyboard of the given timelines and begins it on the owner, replacing any
        /// animation already running on those properties. When it completes, each property keeps
        /// its end value as its current value and the animations are removed, so the properties
        /// can be set again afterwards.
        /// </summary>
        public static void ApplyAndStartStoryboard(FrameworkElement owner, StoryboardInfo[] infos)
        {
            var storyboard = new Storyboard();
            foreach (StoryboardInfo info in infos)
            {
                Storyboard.SetTarget(info.Timeline, info.Object);
                Storyboard.SetTargetProperty(info.Timeline, new PropertyPath(info.Property));
                storyboard.Children.Add(info.Timeline);
            }

            storyboard.Completed += (sender, e) =>
            {
                object[] endValues = infos.Select(i => i.Object.GetValue(i.Property)).ToArray();
                storyboard.Remove(owner);
                for (int i = 0; i < infos.Length; i++)
                {
                    infos[i].Object.SetCurrentValue(infos[i].Property, endValues[i]);
                }
            };
            storyboard.Begin(owner, HandoffBehavior.SnapshotAndReplace, true);
        }
    }
}
