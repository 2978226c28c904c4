namespace DALLETRA.ViewModel
{
    using System;
    using System.Windows.Media;
    using DALLETRA.Common;
    using DALLETRA.ImageSourceMetadata;
    using DALLETRA.ViewModel.Services.Contracts;

    /// <summary>
    /// Holds information and ImageSource corresponding to a Operand node
    /// view template
    /// </summary>
    public sealed class OperandTemplateViewModel
    {
        private IImageSourceProvider m_provider;

        internal OperandTemplateViewModel(IImageSourceProvider provider)
        {
            ArgumentValidator.CheckForNullReference(provider, "provider");

            m_provider = provider;
        }

        /// <summary>
        /// Gets or sets the type corresponding to the view model
        /// </summary>
        public Type Type
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the template group name
        /// </summary>
        public string TemplateGroupName
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the template group sort order
        /// </summary>
        public int TemplateGroupSortOrder
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the display name for this template
        /// </summary>
        public string DisplayName
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the image source corresponding to this operand node template
        /// </summary>
        public ImageSource ImageSource
        {
            get 
            {
                // A new image is requested on every read at a size of 32; Type may still be null
                // if it was never set.
                return m_provider.GetImageSource(new ImageSourceRequirements(Type, 32, ImageDimension.Both)); 
            }
        }
    }
}
