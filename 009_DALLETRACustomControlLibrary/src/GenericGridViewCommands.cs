using System.Windows.Input;

namespace DALLETRA.CustomControlLibrary
{
    /// <summary>
    /// Class containing the commands for the <see cref="GenericGridView"/> control.
    /// </summary>
    public static class GenericGridViewCommands
    {
        // Had to hard code in the names of the commands just to satisfy CodeAnalysis
        public static readonly RoutedUICommand GoToCurrent = CreateRoutedUICommand("Go To Current", "GoToCurrent");
        public static readonly RoutedUICommand GoToPrevious = CreateRoutedUICommand("Go To Previous", "GoToPrevious");
        public static readonly RoutedUICommand GoToNext = CreateRoutedUICommand("Go To Next", "GoToNext");

        /// <summary>
        /// Commands are owned by GenericGridViewCommands. A null gesture collection gives a command
        /// with no default key gestures, so callers must bind keys themselves.
        /// </summary>
        private static RoutedUICommand CreateRoutedUICommand(string text, string name, InputGestureCollection gestureCollection = null)
        {
            // The display text is shown in menus. The name identifies the command.
            return new RoutedUICommand(text, name, typeof(GenericGridViewCommands), gestureCollection);
        }
    }
}
