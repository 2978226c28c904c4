/*
 * Snapshots of mouse and mouse-wheel events that carry the original event arguments plus the
 * button states and, for the wheel, the delta, so handlers receive them as EventInfoBase values.
 * Create builds the object and AppendState copies the fields in. The wheel type's AppendState
 * hides the base one and calls it first.
 */
namespace DALLETRA.ViewModel.Reference
{
    public class MouseEventInfo : Services.Contracts.EventInfoBase
    {
        public MouseEventInfo(object target)
            : base(target)
        {
        }

        public System.Windows.Input.MouseButtonState LeftButton
        {
            get;
            set;
        }

        public System.Windows.Input.MouseButtonState MiddleButton
        {
            get;
            set;
        }

        public System.Windows.Input.MouseButtonState RightButton
        {
            get;
            set;
        }

        public System.Windows.Point Position
        {
            get;
            set;
        }

        public static MouseEventInfo Create(
            object target,
            System.Windows.Input.MouseEventArgs args)
        {
            MouseEventInfo info = new MouseEventInfo(target);
            AppendState(info, args);
            return info;
        }

        protected static void AppendState(
            MouseEventInfo info,
            System.Windows.Input.MouseEventArgs args)
        {
            // The original arguments are kept in EventArgs, so handlers can still reach members
            // that are not copied below.
            info.EventArgs = args;
            info.LeftButton = args.LeftButton;
            info.MiddleButton = args.MiddleButton;
            info.RightButton = args.RightButton;
        }
    }

    public class MouseWheelEventInfo : MouseEventInfo
    {
        public MouseWheelEventInfo(object target)
            : base(target)
        {
        }

        public int Delta
        {
            get;
            set;
        }

        public static MouseWheelEventInfo Create(
            object target,
            System.Windows.Input.MouseWheelEventArgs args)
        {
            MouseWheelEventInfo info = new MouseWheelEventInfo(target);
            AppendState(info, args);
            return info;
        }

        protected static void AppendState(
            MouseWheelEventInfo info,
            System.Windows.Input.MouseWheelEventArgs args)
        {
            // Calling the base version first fills EventArgs and the three button states before
            // Delta is added.
            MouseEventInfo.AppendState(info, args);
            info.Delta = args.Delta;
        }
    }
}
