using System;
using System.Windows.Media;
using DALLETRA.Common;
using DALLETRA.Extensions;
using DALLETRA.ImageSourceMetadata;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel
{
    /// <summary>
    /// Represents a template from which a feature of a given type can be created.
    /// </summary>
    [Serializable]
    public sealed class FeatureTemplateViewModel : MediatorViewModel
    {
        //===============================================================================================
        // Fields
        //===============================================================================================

        private FeatureAttribute m_attribute;
        private IImageSourceProvider m_provider;
        private bool m_isSelected;

        //===============================================================================================
        // Constructors
        //===============================================================================================

        /// <summary>
        /// Initializes a new instance of the <see cref="FeatureTemplateViewModel"/> class.
        /// </summary>
        /// <param name="type">The type of feature the template creates.</param>
        /// <param name="attribute">The attribute describing the feature.</param>
        /// <param name="provider">The service providing the image sources.</param>
        /// <param name="mediator">The mediator through which to communicate.</param>
        /// <exception cref="ArgumentNullException">
        /// Thrown if <b>type</b>, <b>attribute</b> or <b>provider</b> is <c>null</c>.
        /// </exception>
        public FeatureTemplateViewModel(Type type, FeatureAttribute attribute, IImageSourceProvider provider, IMediator mediator)
            : base(mediator)
        {
            // Type is dereferenced by TemplateName and ImageSource, and the attribute and provider
            // by every getter, so null is rejected up front rather than failing later on binding.
            ArgumentValidator.CheckForNullReference(type, "type");
            ArgumentValidator.CheckForNullReference(attribute, "attribute");
            ArgumentValidator.CheckForNullReference(provider, "provider");

            Type = type;
            m_attribute = attribute;
            m_provider = provider;
        }

        //===============================================================================================
        // Properties
        //===============================================================================================

        /// <summary>
        /// Gets the type of feature the template creates.
        /// </summary>
        public Type Type { get; private set; }

        /// <summary>
        /// Gets the name of the template, falling back to the user friendly name of the type.
        /// </summary>
        public string TemplateName
        {
            get
            {
                string name = m_attribute.TemplateName;
                // An attribute with a null or empty template name falls back to the type's
                // friendly name, so the template always has a displayable name.
                if (string.IsNullOrEmpty(name))
                {
                    name = Type.GetUserFriendlyName(false);
                }
                return name;
            }
        }

        /// <summary>
        /// Gets the description of the feature.
        /// </summary>
        public string Description
        {
            get
            {
                return m_attribute.Description;
            }
        }

        /// <summary>
        /// Gets the tags of the feature.
        /// </summary>
        public string[] Tags
        {
            get
            {
                return m_attribute.Tags;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the template is selected.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return m_isSelected;
            }
            set
            {
                // The message is sent only when the value actually changes, so setting the same
                // value twice does not send a duplicate selection or deselection notice.
                if (SetProperty(ref m_isSelected, value, () => IsSelected))
                {
                    string message = value ? "FeatureTemplateSelected" : "FeatureTemplateDeselected";
                    // Listeners receive this template as the payload and tell selection from
                    // deselection by the message key alone.
                    Mediator.NotifyColleagues<FeatureTemplateViewModel>(message, this);
                }
            }
        }

        /// <summary>
        /// Gets the image representing the feature type.
        /// </summary>
        public ImageSource ImageSource
        {
            get
            {
                // A new image is requested on every read, at size 16 with a default second
                // dimension; nothing is cached here.
                return m_provider.GetImageSource(new ImageSourceRequirements(Type, 16, default(ImageDimension)));
            }
        }
    }
}
