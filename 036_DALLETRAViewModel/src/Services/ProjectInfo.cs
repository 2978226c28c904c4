/*
 * Immutable pair of a project's file name and full path. Equality and the hash code both use those
 * two values, so equal instances also hash alike, as dictionaries and sets require.
 */
using System;
using System.ComponentModel.Composition;
using DALLETRA.Extensions;

namespace DALLETRA.ViewModel.Services
{
	/// <summary>
	/// Holds information about a particular project.
	/// </summary>
	[Serializable]
	public sealed class ProjectInfo
	{
		public ProjectInfo(string fileName, string fullPath)
		{
			this.FileName = fileName;
			this.FullPath = fullPath;
		}

		public string FileName { get; private set; }
		public string FullPath { get; private set; }

		public override bool Equals(object obj)
		{
			ProjectInfo other = obj as ProjectInfo;
			return other != null && other.FileName == this.FileName && other.FullPath == this.FullPath;
		}

		public override int GetHashCode()
		{
			return HashCodeHelper.GetHashCode(this.FileName, this.FullPath);
		}
	}
}
