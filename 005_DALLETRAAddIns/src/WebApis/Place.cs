using System.Xml.Serialization;

namespace DALLETRA.AddIns.WebApis
{
    /// <summary>
    /// Object representation of the Yahoo place result record.
    /// </summary>
    [XmlType(TypeName = "place", Namespace = "http://where.yahooapis.com/v1/schema.rng")]
    public sealed class Place
    {
        /// <summary>
        /// Where on Earth place identifier.
        /// </summary>
        [XmlElement(ElementName = "woeid")]
        public int WoeId
        { 
            // An absent woeid element leaves the default of 0.
            get; 
            set; 
        }

        /// <summary>
        /// This is a public field rather than a property; XmlSerializer maps both, and
        /// GeoPlanetPlace reads its Code and Value.
        /// </summary>
        [XmlElement("placeTypeName")]
        public PlaceTypeName PlaceTypeName;

        /// <summary>
        /// Place name.
        /// </summary>
        [XmlElement(ElementName = "name")]
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// Country.
        /// </summary>
        [XmlElement(ElementName = "country")]
        public Country Country
        {
            // Country, Locality and Centroid stay null when their elements are absent.
            get;
            set;
        }

        /// <summary>
        /// Locality.
        /// </summary>
        [XmlElement(ElementName = "locality1")]
        public Locality Locality
        {
            get;
            set;
        }

        /// <summary>
        /// Geocode location.
        /// </summary>
        [XmlElement(ElementName = "centroid")]
        public Centroid Centroid
        {
            get;
            set;
        }
    }
}
