/*
 * Defines the input actions a tool can handle and the tool contract itself: a default cursor name,
 * nested modifier tools, and one Execute entry point given the action and its event info.
 */
namespace DALLETRA.ViewModel.Services.Contracts
{
    //the order of the enum determines the order of the handler execution
    public enum ToolAction
    {
        /// <summary>
        /// The values run from 0 to 20, so every preview mouse action sorts before every plain
        /// mouse action, and the key actions come last, with each Up before its Down.
        /// </summary>
        None,
        PreviewMouseLeftButtonDown,
        PreviewMouseLeftButtonUp,
        PreviewMouseLeftButtonDoubleClick,
        PreviewMouseRightButtonDown,
        PreviewMouseRightButtonUp,
        PreviewMouseRightButtonDoubleClick,
        PreviewMouseWheel,
        PreviewMouseMove,
        MouseLeftButtonDown,
        MouseLeftButtonUp,
        MouseLeftButtonDoubleClick,
        MouseRightButtonDown,
        MouseRightButtonUp,
        MouseRightButtonDoubleClick,
        MouseWheel,
        MouseMove,
        PreviewKeyUp,
        PreviewKeyDown,
        KeyUp,
        KeyDown,
    }

    public interface ITool
    {
        string DefaultCursorName { get; }
        ITool[] ToolModifiers { get; }

        void Execute(ToolAction action, EventInfoBase eventInfo);
    }
}
