namespace DALLETRA.TransformFramework.Features.FileManipulation
{
    using System;
    using System.IO;
    using Attributes;
    using Common.Attributes;
    using Resources;

    /// <summary>
    /// Checks if a file exists or not.
    /// </summary>
    [Serializable]
    [Feature(
        ResourceType = typeof(TextResources),
        UserFacing = true,
        TemplateNameKey = "Template_FileExists",
        DescriptionKey = "Description_FileExists"
        )]
    public class FileExists : ResourceExists
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FileExists"/> class.
        /// </summary>
        public FileExists()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FileExists"/> class with the given name.
        /// </summary>
        /// <param name="name">The name of the new feature.</param>
        public FileExists(string name)
            : base(name)
        {
        }

        protected override bool Exists(string path)
        {
            // File.Exists returns false rather than throwing for null, empty, invalid or
            // inaccessible paths, and false for a path that names a directory.
            return File.Exists(path);
        }
    }
}
