using System.Xml.Serialization;

namespace DALLETRA.AddIns.WebApis
{
    /// <summary>
    /// Object representation of the Yahoo geographic location object.
    /// </summary>
    [XmlType(TypeName = "centroid", Namespace = "http://where.yahooapis.com/v1/schema.rng")]
    public class Centroid
    {
        /// <summary>
        /// GPS latitude.
        /// </summary>
        [XmlElement(ElementName = "latitude")]
        public double Latitude
        {
            // Both coordinates are child elements, not attributes; a missing one stays 0.
            get; 
            set;
        }

        /// <summary>
        /// GPS longitude. 
        /// </summary>
        [XmlElement(ElementName = "longitude")]
        public double Longitude
        {
            get;
            set;
        }
    }
}
