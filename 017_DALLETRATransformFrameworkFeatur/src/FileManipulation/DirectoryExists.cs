using System;

using DALLETRA.Common;
using DALLETRA.Common.Attributes;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.TransformFramework.Features.FileManipulation
{
	/// <summary>
	/// Represents a directory existence test.
	/// </summary>
	[Feature(UserFacing = true, TemplateNameKey = "Template_DirectoryExists", DescriptionKey = "Description_DirectoryExists", ResourceType=typeof(TextResources))]
	[Serializable]
	public class DirectoryExists : ResourceExists
	{
		#region Exists()

		/// <summary>
		/// Returns a bool indicating whether the directory exists.
		/// </summary>
		/// <param name="path">The directory path to test.</param>
		/// <returns>
		/// <c>true</c> if the directory exists;
		/// otherwise <c>false</c>.
		/// </returns>
		protected override bool Exists(string path)
		{
			// Directory.Exists returns false for null, invalid or inaccessible paths instead of
			// throwing, so those paths go to "DoesNotExist". A path to a file also returns false.
			return System.IO.Directory.Exists(path);
		}

		#endregion

		#region DirectoryExists() (constructor)

		/// <summary>
		/// Initializes an instance of this class.
		/// </summary>
		public DirectoryExists() { }

		#endregion

		#region DirectoryExists() (constructor)

		/// <summary>
		/// Initializes an instance of this class.
		/// </summary>
		/// <param name="name">Optional; the name of the feature.</param>
		public DirectoryExists(string name) : base(name) { }

		#endregion
	}
}
