/*
 * A Shell subclass that supplies "bash" as the shell name and "exit" as the exit command; the rest
 * of its behaviour comes from Shell.
 */
namespace DALLETRA.Common
{
    public class UnixShell : Shell
    {
        #region Construction

        public UnixShell()
        {
        }

        #endregion

        protected override string ShellName
        {
            get { return "bash"; }
        }

        protected override string ExitCommand
        {
            get { return "exit"; }
        }
    }
}
