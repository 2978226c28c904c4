using System.Collections.Generic;
using System.Xml.Serialization;

namespace DALLETRA.AddIns.WebApis
{
    /// <summary>
    /// Object representation of the Yahoo places result.
    /// </summary>
    [XmlRoot(ElementName = "places", Namespace = "http://where.yahooapis.com/v1/schema.rng")]
    public sealed class Places
    {
        /// <summary>
        /// Collection of places identified.
        /// </summary>
        [XmlElement(ElementName = "place", Namespace = "http://where.yahooapis.com/v1/schema.rng")]
        public List<Place> AllPlaces
        {
            // Each place element maps to one list item; there is no wrapping element around the
            // list.
            get; set; 
        }
    }
}
