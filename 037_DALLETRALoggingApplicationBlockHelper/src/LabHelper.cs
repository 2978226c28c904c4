using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;

namespace DALLETRA.LoggingApplicationBlockHelper
{
    /// <summary>
    /// The suite's single entry point for logging. Entries go to the "DALLETRA" trace source, whose
    /// listeners may be set in the application's system.diagnostics configuration; where none of them
    /// writes to a file, a log file in the per-user DALLETRA\Logs folder is used.
    /// </summary>
    public static class LabHelper
    {
        private static readonly string s_sourceName = "DALLETRA";
        private static readonly string s_defaultExtension = ".log";

        private static readonly TraceSource s_source = CreateSource();

        /// <summary>
        /// Writes a log entry. A lower priority number marks a more important entry.
        /// </summary>
        public static void Write(string message, string category, int priority = -1, int eventId = 0,
            TraceEventType eventType = TraceEventType.Information)
        {
            string text = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] (priority {2}) {3}",
                DateTime.Now, category, priority, message);

            lock (s_source)
            {
                s_source.TraceEvent(eventType, eventId, text);
                s_source.Flush();
            }
        }

        /// <summary>
        /// Lists each directory that the file listeners write to and that holds log files, with the
        /// log files found there (those with the extension of a listener's file).
        /// </summary>
        public static DirectoryListing[] GetLogFiles()
        {
            var patterns = new Dictionary<string, HashSet<string>>(StringComparer.OrdinalIgnoreCase);

            lock (s_source)
            {
                foreach (string fileName in GetListenerFileNames())
                {
                    string directory = Path.GetDirectoryName(fileName);
                    HashSet<string> extensions;
                    if (!patterns.TryGetValue(directory, out extensions))
                    {
                        extensions = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                        patterns[directory] = extensions;
                    }
                    extensions.Add(Path.GetExtension(fileName));
                }
            }

            var listings = new List<DirectoryListing>();
            foreach (var pair in patterns)
            {
                if (!Directory.Exists(pair.Key))
                {
                    continue;
                }

                string[] files = pair.Value
                    .SelectMany(ext => Directory.GetFiles(pair.Key, "*" + ext))
                    .Distinct(StringComparer.OrdinalIgnoreCase)
                    .OrderBy(f => f, StringComparer.OrdinalIgnoreCase)
                    .ToArray();

                if (files.Length > 0)
                {
                    listings.Add(new DirectoryListing(pair.Key, files));
                }
            }

            return listings.ToArray();
        }

        private static TraceSource CreateSource()
        {
            // Configured switch and listeners take precedence over these defaults.
            var source = new TraceSource(s_sourceName, SourceLevels.All);

            if (!source.Listeners.OfType<TextWriterTraceListener>().Any(l => !(l is ConsoleTraceListener)))
            {
                string folder = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DALLETRA", "Logs");
                Directory.CreateDirectory(folder);

                source.Listeners.Add(new TextWriterTraceListener(Path.Combine(folder, GetLogName() + s_defaultExtension)));
            }

            return source;
        }

        /// <summary>
        /// Names the log after the program, or after the AppDomain where no entry assembly exists
        /// (an AppDomain created by the server), so that domains of one process do not share a file.
        /// </summary>
        private static string GetLogName()
        {
            Assembly entry = Assembly.GetEntryAssembly();
            string name = entry != null ? entry.GetName().Name : AppDomain.CurrentDomain.FriendlyName;

            foreach (char c in Path.GetInvalidFileNameChars())
            {
                name = name.Replace(c, '_');
            }
            return name;
        }

        private static IEnumerable<string> GetListenerFileNames()
        {
            foreach (TextWriterTraceListener listener in s_source.Listeners.OfType<TextWriterTraceListener>())
            {
                // The listener opens its file on first use of Writer.
                var stream = (listener.Writer as StreamWriter)?.BaseStream as FileStream;
                if (stream != null)
                {
                    yield return Path.GetFullPath(stream.Name);
                }
            }
        }
    }
}
