// Stand-in for TweetSharp's request options, written from DALLETRA's callers (005 TwitterSearch and
// TwitterTrends): the query, the optional place and radius, the result type, the page size and the
// highest status id of a search; the Where On Earth id whose trends are listed.
using System.Globalization;

namespace TweetSharp
{
    public enum TwitterSearchResultType
    {
        Mixed,
        Recent,
        Popular
    }

    public class SearchOptions
    {
        public string Q { get; set; }
        public TwitterGeoLocationSearch Geocode { get; set; }
        public TwitterSearchResultType? Resulttype { get; set; }
        public int? Count { get; set; }
        public long? MaxId { get; set; }
    }

    public class TwitterGeoLocationSearch
    {
        public enum RadiusType
        {
            Mi,
            Km
        }

        public TwitterGeoLocationSearch(double latitude, double longitude, int radius, RadiusType unit)
        {
            Latitude = latitude;
            Longitude = longitude;
            Radius = radius;
            UnitOfMeasurement = unit;
        }

        public double Latitude { get; private set; }
        public double Longitude { get; private set; }
        public int Radius { get; private set; }
        public RadiusType UnitOfMeasurement { get; private set; }

        /// <summary>
        /// The form of the geocode parameter, e.g. "51.5,-0.12,5km".
        /// </summary>
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}{3}",
                Latitude, Longitude, Radius, UnitOfMeasurement.ToString().ToLowerInvariant());
        }
    }

    public class ListLocalTrendsForOptions
    {
        public int Id { get; set; }
    }
}
