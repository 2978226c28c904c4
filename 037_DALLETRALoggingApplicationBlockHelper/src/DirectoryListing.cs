using System;
using System.Collections.Generic;

namespace DALLETRA.LoggingApplicationBlockHelper
{
    /// <summary>
    /// A directory that holds log files, with the full paths of those files.
    /// </summary>
    public sealed class DirectoryListing
    {
        private readonly string m_directoryPath;
        private readonly string[] m_filePaths;

        public DirectoryListing(string directoryPath, string[] filePaths)
        {
            m_directoryPath = directoryPath;
            m_filePaths = filePaths;
        }

        public string DirectoryPath
        {
            get { return m_directoryPath; }
        }

        public IList<string> FilePaths
        {
            get { return Array.AsReadOnly(m_filePaths); }
        }
    }
}
