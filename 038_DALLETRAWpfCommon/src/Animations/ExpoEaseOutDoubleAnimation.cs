using System.Windows;
using System.Windows.Media.Animation;

namespace DALLETRA.WpfCommon.Animations
{
    /// <summary>
    /// A double animation that starts fast and slows exponentially towards its end value.
    /// </summary>
    public class ExpoEaseOutDoubleAnimation : DoubleAnimation
    {
        public ExpoEaseOutDoubleAnimation()
        {
            EasingFunction = new ExponentialEase { EasingMode = EasingMode.EaseOut };
        }

        protected override Freezable CreateInstanceCore()
        {
            return new ExpoEaseOutDoubleAnimation();
        }
    }
}
