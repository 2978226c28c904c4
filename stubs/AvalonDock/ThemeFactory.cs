// Stand-in for AvalonDock 1.3, written from DALLETRA's callers. The stand-in's panes are plain tab
// controls drawn with the system theme and it ships no themes, so there is nothing to switch.
namespace AvalonDock
{
    public static class ThemeFactory
    {
        public static void ChangeTheme(string themeName)
        {
        }
    }
}
