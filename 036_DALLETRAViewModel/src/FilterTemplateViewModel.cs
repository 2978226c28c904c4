/*
 * Presents one filter type for display by pairing it with a FilterAttribute and a group name, both
 * assigned after construction. DisplayName and Description are read from the attribute, and
 * DisplayName falls back to the type's friendly name. The icon is requested from the image source
 * provider on every read rather than stored.
 */
using System;
using System.Windows.Media;
using DALLETRA.Common;
using DALLETRA.Extensions;
using DALLETRA.Filters;
using DALLETRA.ImageSourceMetadata;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel
{
    public sealed class FilterTemplateViewModel
    {
        private IImageSourceProvider m_provider;

        public FilterTemplateViewModel(IImageSourceProvider provider)
        {
            ArgumentValidator.CheckForNullReference(provider, "provider");
            m_provider = provider;
        }

        public Type Type
        {
            get;
            set;
        }

        public FilterAttribute Attribute
        {
            get;
            set;
        }

        public string DisplayName
        {
            get
            {
                // The attribute's display name wins only when it is non-empty. A null or empty one
                // falls through to the type name, and with neither set the result is an empty
                // string.
                FilterAttribute attribute = this.Attribute;
                if (attribute != null)
                {
                    string displayName = attribute.DisplayName;
                    if (!string.IsNullOrEmpty(displayName))
                    {
                        return displayName;
                    }
                }

                Type type = this.Type;
                if (type != null)
                {
                    return type.GetUserFriendlyName(false);
                }

                return string.Empty;
            }
        }

        public string Description
        {
            get
            {
                return Attribute != null ? Attribute.Description : string.Empty;
            }
        }

        public string TemplateGroupName
        {
            get;
            set;
        }

        public ImageSource ImageSource
        {
            get
            {
                // Builds a new request for a 32-unit, two-dimensional image of Type each time the
                // property is read.
                return m_provider.GetImageSource(new ImageSourceRequirements(Type, 32, ImageDimension.TwoDimensional));
            }
        }
    }
}
