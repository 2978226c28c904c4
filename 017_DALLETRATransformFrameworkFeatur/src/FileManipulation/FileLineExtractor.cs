using System;
using System.IO;
using DALLETRA.Common.Attributes;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;
using DALLETRA.Resources;

namespace DALLETRA.TransformFramework.Features.FileManipulation {
    /// <summary>Extracts the lines of a file and outputs them as an array of strings.</summary>
    [Serializable]
    [Feature(ResourceType = typeof (TextResources), UserFacing = true, TemplateNameKey = "Template_FileLineExtractor",
        DescriptionKey = "Description_FileLineExtractor")]
    public class FileLineExtractor : FileExtractor<string[]> {
        /// <summary>Initializes a new instance of the <see cref="FileLineExtractor"/> class.</summary>
        public FileLineExtractor() {}

        /// <summary>Initializes a new instance of the <see cref="FileLineExtractor" /> class.</summary>
        /// <param name="name">The least qualified name of the object.</param>
        public FileLineExtractor(string name) : base(name) {}


        /// <summary>
        ///     Gets the file data. This method is called when the <see cref="FileExtractor{T}.In"/> plug is
        ///     connected.
        /// </summary>
        /// <returns>The data associated with the file.</returns>
        protected override string[] GetFileData(string path) {
            // The whole file is read into memory; line breaks are stripped, and an empty file
            // yields an empty array.
            return File.ReadAllLines(path);
        }

    }
}
