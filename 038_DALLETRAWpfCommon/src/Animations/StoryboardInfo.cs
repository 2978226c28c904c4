using System.Windows;
using System.Windows.Media.Animation;

namespace DALLETRA.WpfCommon.Animations
{
    /// <summary>
    /// One animation of a storyboard: the timeline and the object and property it animates.
    /// </summary>
    public class StoryboardInfo
    {
        public DependencyObject Object { get; set; }

        public DependencyProperty Property { get; set; }

        public Timeline Timeline { get; set; }
    }
}
