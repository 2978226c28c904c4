/*
 * Registers RegexConverter as the TypeDescriptor converter for Regex, so
 * TypeDescriptor.GetConverter on Regex returns it once this has been called.
 */
using System.Text.RegularExpressions;
using System.ComponentModel;

namespace DALLETRA.Common
{
    public static class TypeAttributeMetadataAdder
    {
        public static void AddKnownTypeAttributeMetadata()
        {
            TypeDescriptor.AddAttributes(typeof(Regex),
                new TypeConverterAttribute(typeof(RegexConverter)));
        }
    }
}
