using System;
using System.Xml.Serialization;

namespace DALLETRA.AddIns.WebApis
{
    /// <summary>
    /// Provides a flattened representation of the Yahoo place object.
    /// </summary>
    [Serializable]
    public sealed class GeoPlanetPlace
    {
        /// <summary>
        /// Only this assembly can create instances. The place and its PlaceTypeName, Country,
        /// Locality and Centroid must all be non-null, or a NullReferenceException is thrown.
        /// </summary>
        internal GeoPlanetPlace(Place place)
        {
            WoeId            = place.WoeId;
            
            // The nested type, country, locality and centroid objects are flattened into pairs of
            // plain properties.
            PlaceTypeCode    = place.PlaceTypeName.Code;
            PlaceTypeName    = place.PlaceTypeName.Value;

            PlaceName        = place.Name;

            CountryCode      = place.Country.Code;
            CountryName      = place.Country.Value;

            LocalityTypeName = place.Locality.Type;
            LocalityName     = place.Locality.Value;

            Latitude         = place.Centroid.Latitude;
            Longitude        = place.Centroid.Longitude;
        }

        /// <summary>
        /// Where on Earth place identifier.
        /// </summary>
        public int WoeId
        {
            // All properties are set once in the constructor; the private setters keep instances
            // read-only to callers.
            get;
            private set;
        }

        /// <summary>
        /// Place code.
        /// </summary>
        public int PlaceTypeCode
        {
            get;
            private set;
        }

        /// <summary>
        /// Place name.
        /// </summary>
        public string PlaceTypeName
        {
            get;
            private set;
        }

        /// <summary>
        /// Place detail name.
        /// </summary>
        public string PlaceName
        {
            get;
            private set;
        }

        /// <summary>
        /// Two-character ISO 3166-1 country code.
        /// </summary>
        public string CountryCode
        {
            get;
            private set;
        }

        /// <summary>
        /// Country name.
        /// </summary>
        public string CountryName
        {
            get;
            private set;
        }

        /// <summary>
        /// Locality type name.
        /// </summary>
        public string LocalityTypeName
        {
            get;
            private set;
        }

        /// <summary>
        /// Locality name.
        /// </summary>
        public string LocalityName
        {
            get;
            private set;
        }

        /// <summary>
        /// GPS latitude.
        /// </summary>
        public double Latitude
        {
            get;
            private set;
        }

        /// <summary>
        /// GPS longitude.
        /// </summary>
        public double Longitude
        {
            get;
            private set;
        }
    }
}
