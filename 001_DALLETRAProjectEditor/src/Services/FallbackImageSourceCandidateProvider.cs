using System.Diagnostics.CodeAnalysis;
using System.ComponentModel.Composition;
using System.Linq;

using MEFedMVVM.ViewModelLocator;
using DALLETRA.ImageSourceMetadata;

namespace DALLETRA.ProjectEditor.Services
{    
    /// <summary>
    /// Fallback icon provider. Whatever was requested, it returns a generic MiscIcon resource at
    /// one of the fixed sizes, with MatchCriterion None.
    /// </summary>
    [ExportService(ServiceType.Both, typeof(IImageSourceCandidateProvider))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class FallbackImageSourceCandidateProvider : ResourceImageSourceCandidateProvider
    {
        /// <summary>
        /// Must stay ascending and free of zeros. FirstOrDefault then finds the smallest fit, and 0
        /// can mean no fit.
        /// </summary>
        private static int[] s_fixedImageSizes = new int[] {16, 24, 32, 48, 64, 72, 96, 128, 256};

        #region Methods

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "GetNameOfBestFitImage contains an invariant: it will always return an image resource name.")]
        public override ImageSourceResult GetImageSource(ImageSourceRequirements requirements)
        {
            ImageDimension dimension = requirements.Dimension;

            int size = requirements.Size;
            // size is replaced by the chosen fixed size. For example, 40 becomes 48, named
            // MiscIcon48, and 300 falls back to 256.
            string imageName = GetNameOfBestFitImage(ref size);

            var result = new ImageSourceResult
            {
                Candidate = GetImageSource(imageName, size, dimension),
                Size = size,
                MatchCriterion = ImageSourceMatchCriterion.None
            };

            return result;
        }

        /// <summary>
        /// Gets the resource name and size of the best fit image file.
        /// </summary>
        /// <param name="size">A value indicating the preferred size of the image. On exit, contains the best fit size.</param>
        /// <returns>The name of the best fit image file.</returns>
        private string GetNameOfBestFitImage(ref int size)
        {
            // a ref parameter cannot be used inside a lambda, so take a copy
            int imageSize = size;

            // FirstOrDefault will return the first size that is at least the requested size.
            size = s_fixedImageSizes.FirstOrDefault(i => i >= imageSize);

            // if we didn't find a square icon at least as large as the requested size,
            // then fall back on the largest one available.
            if (size == 0)
            {
                size = s_fixedImageSizes.Last();
            }

            return string.Format("MiscIcon{0}", size);
        }

        #endregion Methods
    }
}
