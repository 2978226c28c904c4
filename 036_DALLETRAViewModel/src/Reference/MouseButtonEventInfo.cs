/*
 * Copies the button-related part of a WPF mouse button event into a plain object, on top of the
 * general mouse state gathered by the base class.
 */
using System.Windows;
using System.Windows.Input;

namespace DALLETRA.ViewModel.Reference
{
    public class MouseButtonEventInfo : MouseEventInfo
    {
        public MouseButtonEventInfo(object target)
            : base(target)
        {
        }

        public MouseButtonState ButtonState { get; set; }

        public MouseButton ChangedButton { get; set; }

        public int ClickCount { get; set; }

        public static new MouseButtonEventInfo Create(
            object target, MouseButtonEventArgs args)
        {
            var info = new MouseButtonEventInfo(target);

            AppendState(info, args);

            return info;
        }

        protected static void AppendState(MouseButtonEventInfo info, MouseButtonEventArgs args)
        {
            // The base state is filled in first, then the three button fields are copied from the
            // event arguments.
            MouseEventInfo.AppendState(info, args);

            info.ButtonState = args.ButtonState;
            info.ChangedButton = args.ChangedButton;
            info.ClickCount = args.ClickCount;
        }
    }
}
