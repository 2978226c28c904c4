/*
 * Read-only value that pairs a file path with its text content, both set once through the
 * constructor.
 */
using System;

namespace DALLETRA.ViewModel.Reference
{
	internal struct FilePathAndContent
	{
		private String m_path;
		private String m_content;

		public FilePathAndContent(String path, String content)
		{
			m_path = path;
			m_content = content;
		}

		public String Path
		{
			get { return m_path; }
		}

		public String Content
		{
			get { return m_content; }
		}
	}
}
