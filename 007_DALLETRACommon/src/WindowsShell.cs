namespace DALLETRA.Common
{
    /// <summary>
    /// Provides access to the windows command-line shell.
    /// </summary>
    public class WindowsShell : Shell
    {
        /// <summary>
        /// Creates an instance of the windows shell.
        /// </summary>
        public WindowsShell()
        {            
        }

        /// <inheritdoc />
        protected override string ShellName
        {
            // Started by name, so it is resolved through the normal executable search path.
            get { return "cmd"; }
        }

        /// <inheritdoc />
        protected override string ExitCommand
        {
            get { return "exit"; }
        }
    }
}
