using System;
using System.Diagnostics;
using System.Text;
using System.Threading;

namespace DALLETRA.Common
{
    /// <summary>
    /// Manages a Shell (command-line) process.
    /// </summary>
    public abstract class Shell
    {
        /// <summary>
        /// Gets the name of the shell.
        /// </summary>
        protected abstract String ShellName { get; }

        /// <summary>
        /// Gets the exit command for shutting the shell down.
        /// </summary>
        protected abstract String ExitCommand { get; }

        /// <summary>
        /// Creates an instance of the shell.
        /// </summary>
        protected Shell()
        {
        }

        public String FetchOutput(String command, TimeSpan timeout)
        {
            // The process starts with output already being read asynchronously, so no data can be
            // missed before the handler is attached below.
            var startProcess = Start();

            using (startProcess)
            using (var mre = new ManualResetEvent(false))
            {
                String output = null;
                // SO question: http://stackoverflow.com/questions/139593/processstartinfo-hanging-on-waitforexit-why

                var outputStringWriter = new StringBuilder();
                // Reading output through events keeps a full output pipe from blocking the shell
                // while it waits to exit.
                startProcess.OutputDataReceived += (s, e) => outputStringWriter.AppendLine(e.Data);
                // Exited fires only because EnableRaisingEvents is set in Start.
                startProcess.Exited += (s, e) => mre.Set();

                var input = startProcess.StandardInput;
                input.WriteLine(command);
                // The exit command makes the shell finish on its own, which is what signals the
                // wait to end.
                input.WriteLine(ExitCommand);

                // On timeout the result is null, not partial output; the process is then killed
                // and disposed.
                if (mre.WaitOne(timeout))
                {
                    startProcess.WaitForExit();
                    output = outputStringWriter.ToString();
                }
                else
                {
                    try { startProcess.Kill(); } catch (InvalidOperationException) { } catch (System.ComponentModel.Win32Exception) { }
                }

                return output;
            }
        }

        private Process Start()
        {            
            var psi = new ProcessStartInfo
            {
                FileName = ShellName,
                CreateNoWindow = true,
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };

            var process = new Process();
            process.StartInfo = psi;
            process.EnableRaisingEvents = true;
            process.Start();
            // Must follow Start, since asynchronous reading can only begin on a running process
            // with redirected output.
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();

            return process;
        }                        
    }
}
