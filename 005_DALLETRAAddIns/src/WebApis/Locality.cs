using System.Xml.Serialization;

namespace DALLETRA.AddIns.WebApis
{
    /// <summary>
    /// Object representation of the Yahoo locality object.
    /// </summary>
    [XmlType(TypeName = "locality1", Namespace = "http://where.yahooapis.com/v1/schema.rng")]
    public class Locality
    {
        /// <summary>
        /// Locality name type.
        /// </summary>
        [XmlAttribute(AttributeName = "type")]
        public string Type
        {
            // Taken from the type attribute; Value holds the element text. The XML type name is
            // locality1, as in Place.
            get;
            set;
        }

        /// <summary>
        /// Locality name.
        /// </summary>
        [XmlText]
        public string Value
        {
            get;
            set;
        }
    }
}
