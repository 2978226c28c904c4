/*
 * Maps the Yahoo placeTypeName element: the integer code attribute and the text, which
 * GeoPlanetPlace copies into PlaceTypeCode and PlaceTypeName.
 */
using System.Xml.Serialization;

namespace DALLETRA.AddIns.WebApis
{
    [XmlType(TypeName = "placeTypeName", Namespace = "http://where.yahooapis.com/v1/schema.rng")]
    public sealed class PlaceTypeName
    {
        [XmlAttribute(AttributeName = "code")]
        public int Code
        {
            get;
            set;
        }

        [XmlText]
        public string Value
        {
            get;
            set;
        }
    }
}
