using System.Xml.Serialization;

namespace DALLETRA.AddIns.WebApis
{
    /// <summary>
    /// Object representation of the Yahoo country object.
    /// </summary>
    [XmlType(TypeName = "country", Namespace = "http://where.yahooapis.com/v1/schema.rng")]
    public sealed class Country
    {
        /// <summary>
        /// Two-character country code.
        /// </summary>
        [XmlAttribute(AttributeName = "code")]
        public string Code
        {
            // Taken from the code attribute, while Value below holds the element's text, the
            // country name.
            get;
            set;
        }

        /// <summary>
        /// Country name.
        /// </summary>
        [XmlText]
        public string Value
        {
            get;
            set;
        }
    }
}
