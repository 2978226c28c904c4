/*
 * Turns image source requirements into a WPF ImageSource.
 */
using System.Windows.Media;
using DALLETRA.ImageSourceMetadata;

namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface IImageSourceProvider
    {
        ImageSource GetImageSource(ImageSourceRequirements requirements);
    }
}
