/*
 * Exposes a place lookup against a web service as a transform feature. Text on the Find plug, or a
 * FindManyInfo on the FindMany plug, is turned into a query URI. The response is deserialized from
 * XML into Places and mapped to GeoPlanetPlace objects. Both plugs share FindAndOutput and differ
 * only in the callback they pass, which chooses whether Result, ResultMany or NoResults is
 * triggered. FindManyInfo carries the search text and the record limit.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml.Serialization;
using DALLETRA.AddIns.Properties;
using DALLETRA.Events;
using DALLETRA.TransformFramework;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Features;

namespace DALLETRA.AddIns.WebApis
{
    using Resources = DALLETRA.AddIns.Properties.Resources;
    [FeatureAttribute(ResourceType = typeof(Resources), 
        UserFacing = true, 
        TemplateNameKey = "Template_GeoPlanet", 
        DescriptionKey = "Description_GeoPlanet")]
    [FeatureCategory(typeof(Resources), "Category_WebApis")]
    [Serializable]
    [FeatureConnectorDescription("Find", typeof(Resources), "FCD_GeoPlanet_Find")]
    [FeatureConnectorDescription("FindMany", typeof(Resources), "FCD_GeoPlanet_FindMany")]
    [FeatureConnectorDescription("Result", typeof(Resources), "FCD_GeoPlanet_Result")]
    [FeatureConnectorDescription("NoResults", typeof(Resources), "FCD_GeoPlanet_NoResults")]
    [FeatureConnectorDescription("ResultMany", typeof(Resources), "FCD_FeoPlanet_ResultMany")]
    public class GeoPlanet : YahooBase
    {
        public GeoPlanet() { }
        public GeoPlanet(string name) : base(name) { }

        public const string ElementsNamespace = "http://where.yahooapis.com/v1/schema.rng";
        public const string YahooNamespace = "http://www.yahooapis.com/v1/base.rng";

        #region Overridden Methods
        protected override void AddDefaultPlugs() {
            base.AddDefaultPlugs();
            AddPlug<String>("Find", Find);
            AddPlug<FindManyInfo>("FindMany", FindMany);
        }

        /// <summary>
        /// Outputs are a single place, an array of places, or a NoResults signal with no data that
        /// both plugs share.
        /// </summary>
        protected override void AddDefaultSockets() {
            base.AddDefaultSockets();
            AddSocket<GeoPlanetPlace>("Result");
            AddSocket<GeoPlanetPlace[]>("ResultMany");
            AddSocket("NoResults");
        }
        #endregion
        
        #region Protected Methods
        /// <summary>
        /// Limits the query to one record, then sends the first place to Result or fires NoResults
        /// when the array is empty; e.g. text with no match is queried with count=1, returns an
        /// empty array and triggers NoResults.
        /// </summary>
        protected virtual void Find(String data) {
            FindManyInfo info = new FindManyInfo { SearchText = data, MaxRecords = 1 };
            Action<GeoPlanetPlace[]> triggerSocket = results => {
                GeoPlanetPlace result = results.FirstOrDefault();

                if (result == null) {
                    TriggerNoResultsSocket();
                } else {
                    TriggerSocket("Result", result);
                }
            };
            FindAndOutput(info, triggerSocket);
        }

        /// <summary>
        /// Passes the caller's FindManyInfo through unchanged; a non-empty array goes whole to
        /// ResultMany and an empty one to NoResults.
        /// </summary>
        protected virtual void FindMany(FindManyInfo data) {
            Action<GeoPlanetPlace[]> triggerSocket = results => {
                if (results.Length == 0) {
                    TriggerNoResultsSocket();
                } else {
                    TriggerSocket("ResultMany", results);
                }
            };

            FindAndOutput(data, triggerSocket);
        }
        #endregion
        
        #region Private Methods
        private void TriggerNoResultsSocket() {
            TriggerSocket("NoResults");
        }
        
        /// <summary>
        /// Requests the URI, deserializes the response stream as Places and maps each entry in
        /// AllPlaces to a GeoPlanetPlace, keeping the order of the response.
        /// </summary>
        GeoPlanetPlace[] PerformQuery(String uri) {
            WebRequest request = WebRequest.Create(uri);
            WebResponse response = null;
            
            try {
                response = request.GetResponse();
                using (Stream respStream = response.GetResponseStream()) {
                    
                    XmlSerializer serializer = new XmlSerializer(typeof(Places));
                    Places results = (Places)serializer.Deserialize(respStream);
                    
                    return results.AllPlaces.Select(p => new GeoPlanetPlace(p)).ToArray();
                }
            } catch (WebException ex) {
                // A WebException is reported through Throw with the query-failed message, and the
                // finally block still closes the response.
                Throw(Resources.ErrMsg_GeoPlanetQueryFailed, ex, true);
            } finally {
                if (response != null) response.Close();
            }
            // Reached only if the catch path returns; callers then get an empty array, which both
            // callbacks treat as no results.
            return new GeoPlanetPlace[0];
        }

        void FindAndOutput(FindManyInfo info, Action<GeoPlanetPlace[]> outputResults) {
            if (IsConfigured()) {
                // Placeholders are not in argument order: {3} is the base address, {0} the search
                // text, {1} the count and {2} the application id; e.g. text Paris with MaxRecords
                // 1 yields the base address followed by places.q(Paris);count=1?appid= and the id.
                const String queryFormat = @"{3}places.q({0});count={1}?appid={2}";

                // The base address comes from the GeoPlanetBaseAddress app setting and falls back
                // to the built-in one when that key is absent.
                String queryString = String.Format(queryFormat, info.SearchText, info.MaxRecords, ApplicationId, System.Configuration.ConfigurationManager.AppSettings["GeoPlanetBaseAddress"] ?? "http://where.yahooapis.com/v1/");

                GeoPlanetPlace[] results = PerformQuery(queryString);
                
                outputResults(results);
            } else {
                // When not configured, the feature is disabled before the error is raised, and no
                // request is made.
                SetEnabled(false, true);
                Throw(Resources.ErrMsg_NoApplicationSettings, true);
            }
        }
        #endregion
    }

    public sealed class FindManyInfo {
        /// <summary>
        /// Defaults to one record, the same limit Find sets.
        /// </summary>
        int m_maxRecords = 1;
        
        public FindManyInfo() { }

        public String SearchText { get; set; }
        public Boolean AllRecords { get; set; }
        /// <summary>
        /// Zero and AllRecords are tied: setting 0 turns AllRecords on and any positive value turns
        /// it off, while the getter returns 0 whenever AllRecords is true; e.g. set 5, then set
        /// AllRecords to true, and MaxRecords reads back 0. Negative values throw.
        /// </summary>
        public Int32 MaxRecords { 
            get {
                return AllRecords ? 0 : m_maxRecords;
            } 
            set {
                if (value < 0) {
                    throw new ArgumentOutOfRangeException("value");
                }
                AllRecords = (value == 0);
                m_maxRecords = value;
            } 
        }
    }
}
