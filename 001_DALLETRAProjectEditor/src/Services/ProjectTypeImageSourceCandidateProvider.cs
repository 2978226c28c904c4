/*
 * Supplies 48-pixel images for project templates, read as PNG resources from
 * ..\Images\ProjectTypes\. A request is served only when its Target is a Tuple of a type
 * assignable to ProjectTemplateViewModel and a template name, and its Size is 48; anything else
 * gets a result with no candidate and MatchCriterion None. The template name is used as the image
 * name when it is one of the known names; otherwise the Project image is used. The known names are
 * built on the first lookup and kept in m_imageNames, and the Shared creation policy gives one
 * instance per MEF container, so that set is reused across requests.
 */
namespace DALLETRA.ProjectEditor.Services
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Windows.Media;
    using MEFedMVVM.ViewModelLocator;
    using DALLETRA.ImageSourceMetadata;
    using DALLETRA.ViewModel;

    using TemplateLocator =
        System.Tuple<System.Type, string>;

    [
        ExportService(
            ServiceType.Runtime,
            typeof(IImageSourceCandidateProvider)
        )
    ]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class ProjectTypeImageSourceCandidateProvider :
        ResourceImageSourceCandidateProvider
    {
        private static readonly int s_defaultSize = 48;
        private static readonly string s_fallbackImageName = "Project";

        /// <summary>
        /// Null until the first name lookup fills it.
        /// </summary>
        private HashSet<string> m_imageNames;

        public ProjectTypeImageSourceCandidateProvider()
        {
        }

        public override ImageSourceResult GetImageSource(
            ImageSourceRequirements requirements)
        {
            ImageSourceResult result;

            // Example: Tuple.Create(typeof(ProjectTemplateViewModel), "DataProject") with Size 48
            // yields ..\Images\ProjectTypes\DataProject.png.
            TemplateLocator locator = requirements.Target as TemplateLocator;
            if (locator != null &&
                typeof(ProjectTemplateViewModel).IsAssignableFrom(locator.Item1) &&
                requirements.Size == s_defaultSize)
            {
                string templateName = locator.Item2;
                result = GetImageSource(requirements, templateName);
            }
            else
            {
                result = new ImageSourceResult
                {
                    Candidate = null,
                    MatchCriterion = ImageSourceMatchCriterion.None
                };
            }

            return result;
        }

        private ImageSourceResult GetImageSource(
            ImageSourceRequirements requirements,
            string templateName)
        {
            bool isFallback;
            string imageName = GetImageName(templateName, out isFallback);

            // Decodes at the fixed 48 pixels along whichever dimension the request names.
            ImageSource image = GetImageSource(
                imageName,
                s_defaultSize,
                requirements.Dimension);

            return new ImageSourceResult
            {
                Candidate = image,
                Size = s_defaultSize,
                MatchCriterion = isFallback ?
                    ImageSourceMatchCriterion.Exact :
                    ImageSourceMatchCriterion.Type
            };
        }

        private string GetImageName(string templateName, out bool isFallbackName)
        {
            if (m_imageNames == null)
            {
                CreateTypeAndNameAssociations();
            }

            string result;
            // The set uses the default case-sensitive string comparer, so "dataproject" falls back
            // to Project; a null name also falls back.
            if (m_imageNames.Contains(templateName))
            {
                result = templateName;
                isFallbackName = false;
            }
            else
            {
                result = s_fallbackImageName;
                isFallbackName = true;
            }

            return result;
        }

        protected override string RelativeImagePath
        {
            get { return "..\\Images\\ProjectTypes\\"; }
        }

        private void CreateTypeAndNameAssociations()
        {
            string[] names = new string[] {
                "Project",
                "DataInputProject",
                "DataOutputProject",
                "DataProject",
                "ExcelAddInProject"
            };

            m_imageNames = new HashSet<string>(names);
        }
    }
}
