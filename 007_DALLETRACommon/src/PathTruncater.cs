/*
 * Shortens a backslash-separated path to fit a character limit by replacing leading inner
 * directories with "\...\", keeping the first and last segments.
 */
using System.Collections.Generic;
using System.Text;

namespace DALLETRA.Common
{
    public sealed class PathTruncater
    {
        private static readonly char s_backslash = '\\';
        private static readonly string s_gap = "\\...\\";

        public PathTruncater()
        {
        }

        /// <summary>
        /// For "C:\a\b\c\file.txt" (17 chars) with a limit of 16, removing a gives 19 chars and
        /// removing b gives 17. Removing c gives "C:\...\file.txt" at 15, which is returned. If
        /// only two tokens remain and the result is still too long, it is returned anyway.
        /// </summary>
        public string Truncate(string path, int maxChars)
        {
            if (path == null)
            {
                return null;
            }
            if (path.Length <= maxChars)
            {
                return path;
            }
            var tokens = new List<string>(path.Split(s_backslash));
            while (tokens.Count > 2)
            {
                tokens.RemoveAt(1);
                path = BuildCandidate(tokens);
                if (path.Length <= maxChars)
                {
                    return path;
                }
            }
            return path;
        }

        private string BuildCandidate(List<string> tokens)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(tokens[0]);
            builder.Append(s_gap);
            for (int index = 1; index < tokens.Count; index++)
            {
                builder.Append(tokens[index]);
                builder.Append(s_backslash);
            }
            // Drops the backslash appended after the last token.
            builder.Remove(builder.Length - 1, 1);
            return builder.ToString();
        }
    }
}
