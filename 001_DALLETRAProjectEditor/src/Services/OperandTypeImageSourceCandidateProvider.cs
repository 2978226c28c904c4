/*
 * Supplies operand images for the image-source service. A request is answered only when its Target
 * is a Type assignable to Operand; anything else returns no candidate with MatchCriterion None.
 * Operand types map to image names in a table built on first use from a fixed list of types, each
 * named after its type; unlisted types get the fallback name and MatchCriterion Fallback. The
 * image is loaded through the base class at a fixed size of 32 and the requested dimension, with
 * RelativeImagePath overridden for the base class.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.ImageSourceMetadata;
using DALLETRA.MathExpressions;

namespace DALLETRA.ProjectEditor.Services
{
    [System.ComponentModel.Composition.PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.Shared)]
    [ExportService(ServiceType.Both, typeof(IImageSourceCandidateProvider))]
    internal sealed class OperandTypeImageSourceCandidateProvider : ResourceImageSourceCandidateProvider
    {
        public OperandTypeImageSourceCandidateProvider()
        {
        }

        public override ImageSourceResult GetImageSource(ImageSourceRequirements requirements)
        {
            ImageSourceResult result;
            Type operandType = requirements.Target as Type;
            // IsAssignableFrom accepts Operand itself and any subclass; for example a requested
            // typeof(string) gives None, and typeof(Operand) goes on to the fallback name.
            if (operandType == null || !typeof(Operand).IsAssignableFrom(operandType))
            {
                result = new ImageSourceResult()
                {
                    Candidate = null,
                    MatchCriterion = ImageSourceMatchCriterion.None
                };
            }
            else
            {
                result = GetImageSource(requirements, operandType);
            }
            return result;
        }

        private ImageSourceResult GetImageSource(
            ImageSourceRequirements requirements, Type operandType)
        {
            bool isFallbackName;
            String imageName = GetImageName(operandType, out isFallbackName);
            // The fixed size of 32 is both passed to the loader and reported as the result's Size,
            // while the requested dimension is passed through unchanged.
            ImageSource imageSource = GetImageSource(imageName, s_defaultSize, requirements.Dimension);

            return new ImageSourceResult()
            {
                Candidate = imageSource,
                Size = s_defaultSize,
                MatchCriterion = (isFallbackName ? ImageSourceMatchCriterion.Fallback : ImageSourceMatchCriterion.ExactType)
            };
        }

        private string GetImageName(Type operandType, out bool isFallbackName)
        {
            // The name table is built on the first request, not in the constructor.
            if (m_imageNames == null)
            {
                CreateTypeAndNameAssociations();
            }

            string imageName;
            // Lookup is by exact type, so a subclass of a listed type such as Add is not found and
            // gets the fallback name with MatchCriterion Fallback.
            if (m_imageNames.TryGetValue(operandType, out imageName))
            {
                isFallbackName = false;
            }
            else
            {
                imageName = s_fallbackImageName;
                isFallbackName = true;
            }

            return imageName;
        }

        protected override string RelativeImagePath
        {
            get
            {
                return "..\\Images\\OperandTypes\\";
            }
        }

        private void CreateTypeAndNameAssociations()
        {
            m_imageNames = new Dictionary<Type, String>();

            Type[] operandTypes = new Type[]
            {
                typeof(AbsoluteValue),
                typeof(Add),
                typeof(ArcCosine),
                typeof(ArcSine),
                typeof(ArcTangent),
                typeof(Ceiling),
                typeof(Cosine),
                typeof(DegreesToRadians),
                typeof(Divide),
                typeof(E),
                typeof(Exp),
                typeof(Factorial),
                typeof(Floor),
                typeof(HyperbolicCosine),
                typeof(HyperbolicSine),
                typeof(HyperbolicTangent),
                typeof(Literal),
                typeof(Ln),
                typeof(Ln10),
                typeof(Log10),
                typeof(Maximum),
                typeof(Minimum),
                typeof(Modulus),
                typeof(Multiply),
                typeof(Negate),
                typeof(Parameter),
                typeof(Pi),
                typeof(RadiansToDegrees),
                typeof(RaiseToPower),
                typeof(Round),
                typeof(Sine),
                typeof(SquareRoot),
                typeof(Subtract),
                typeof(Tangent),
            };

            foreach (Type operandType in operandTypes)
            {
                // The image name is the type's simple name, for example SquareRoot for
                // typeof(SquareRoot); the indexer overwrites rather than throwing if a type
                // appears twice.
                m_imageNames[operandType] = operandType.Name;
            }
        }

        private Dictionary<Type, string> m_imageNames;
        static private readonly int s_defaultSize = 32;
        /// <summary>
        /// Image name for any Operand type that is not in the table.
        /// </summary>
        static private readonly string s_fallbackImageName = "UnknownOperand";
    }
}
