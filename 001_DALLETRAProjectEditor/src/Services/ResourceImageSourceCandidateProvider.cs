/*
 * Base for image candidate providers that load PNG files by name from the folder given by
 * RelativeImagePath, which defaults to ..\Images\. GetImageSource builds the relative URI
 * "<folder><name>.png" and decodes the bitmap to the given size along the requested dimension.
 */
namespace DALLETRA.ProjectEditor.Services
{
    using System;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using DALLETRA.ImageSourceMetadata;

    internal abstract class ResourceImageSourceCandidateProvider : IImageSourceCandidateProvider
    {
        public abstract ImageSourceResult GetImageSource(ImageSourceRequirements requirements);

        protected ResourceImageSourceCandidateProvider()
        {
        }

        protected ImageSource GetImageSource(string imageName, int size, ImageDimension dimension)
        {
            BitmapImage image = new BitmapImage();
            image.BeginInit();
            image.UriSource = GetUri(imageName);

            // Decode sizes must be set between BeginInit and EndInit. Setting only one side keeps
            // the aspect ratio, Both sets width and height, and any other dimension value decodes
            // at the image's own size.
            if (dimension == ImageDimension.Horizontal || dimension == ImageDimension.Both)
            {
                image.DecodePixelWidth = size;
            }

            if (dimension == ImageDimension.Vertical || dimension == ImageDimension.Both)
            {
                image.DecodePixelHeight = size;
            }

            image.EndInit();
            return image;
        }

        private Uri GetUri(string imageName)
        {
            // Example: the name "Project" with the default folder gives the relative URI
            // ..\Images\Project.png.
            return new Uri(
                string.Format("{0}{1}.png", RelativeImagePath, imageName),
                UriKind.Relative
            );
        }

        protected virtual string RelativeImagePath
        {
            get { return "..\\Images\\"; }
        }
    }
}
