using System;
using System.Windows.Media;
using DALLETRA.Extensions;
using DALLETRA.ImageSourceMetadata;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.Common;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel
{
    /// <summary>
    /// Wrapper around a project type that can be used for project templates.
    /// </summary>
    [Serializable]
    public sealed class ProjectTemplateViewModel
    {
        private IImageSourceProvider m_provider;

        /// <summary>
        /// Creates a new view model wrapper instance around
        /// a supplied object type that represents a
        /// project type.
        /// </summary>
        /// <param name="projectType">Type of the project.</param>
        /// <param name="provider">
        /// Provider that can be used for accessing information about
        /// the getting or configuring of the project template view model's
        /// icon.
        /// </param>
        public ProjectTemplateViewModel(Type projectType, IImageSourceProvider provider)
        {
            // Both arguments are required; ImageSource calls the provider without any null check.
            ArgumentValidator.CheckForNullReference(projectType, "projectType");
            ArgumentValidator.CheckForNullReference(provider, "provider");
            Type = projectType;
            m_provider = provider;
        }

        /// <summary>
        /// Gets the type of the associated project.
        /// </summary>
        public Type Type { get; private set; }

        /// <summary>
        /// Gets or sets the attribute that decorates the associated project type.
        /// </summary>
        /// <value>The feature attribute.</value>
        public FeatureAttribute Attribute { get; set; }

        /// <summary>
        /// Gets or sets the name of the group associated with
        /// the project template.
        /// </summary>
        /// <remarks>
        /// This will be the group name supplied, if any, by the
        /// decorating <see cref="FeatureAttribute"/>.
        /// </remarks>
        public string TemplateGroupName{ get; set; }

        /// <summary>
        /// Gets the name of the project type as supplied by the
        /// corresponding <see cref="FeatureAttribute"/>.
        /// If no name is supplied by the <see cref="FeatureAttribute"/>
        /// then the user friendly name of the project type is used instead.
        /// </summary>
        public string TemplateName
        {
            get
            {
                FeatureAttribute attribute = Attribute;
                // A null or empty template name on the attribute falls back to the type's
                // user-friendly name.
                if (attribute != null)
                {
                    var name = attribute.TemplateName;
                    if (!string.IsNullOrEmpty(name))
                    {
                        return name;
                    }
                }
                Type t = Type;
                return t == null ? string.Empty : t.GetUserFriendlyName(false);
            }
        }

        /// <summary>
        /// Gets the description of the project type as supplied by the
        /// corresponding <see cref="FeatureAttribute"/>, or an empty string
        /// if there is no <see cref="FeatureAttribute"/>.
        /// </summary>
        public string TemplateDescription
        {
            get
            {
                // Returns the attribute's Description as is, so a null description on the
                // attribute is passed through as null.
                return Attribute == null ? string.Empty : Attribute.Description;
            }
        }

        /// <summary>
        /// Gets the image source of the project template, as supplied
        /// by the image source provider.
        /// </summary>
        public ImageSource ImageSource
        {
            get
            {
                // The key pairs this class with the template name, so templates whose names match
                // share one image, and changing Attribute after construction changes the image
                // returned.
                var key = new Tuple<Type, string>(typeof (ProjectTemplateViewModel), TemplateName);
                // Requests an image 48 pixels wide; the provider is asked again on every read,
                // with no caching here.
                var requirements = new ImageSourceRequirements(key, 48, ImageDimension.Width);
                return m_provider.GetImageSource(requirements);
            }
        }
    }
}
