/*
 * Declares a contract for components that return one image source result for given requirements.
 */
namespace DALLETRA.ImageSourceMetadata
{
    public interface IImageSourceCandidateProvider
    {
        /// <summary>
        /// The result is a struct, so an implementation cannot return null.
        /// </summary>
        ImageSourceResult GetImageSource(ImageSourceRequirements requirements);
    }
}
