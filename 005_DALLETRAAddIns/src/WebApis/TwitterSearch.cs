using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DALLETRA.AddIns.WebApis;
using TweetSharp;
using DALLETRA.Common;
using DALLETRA.Common.Attributes;
using DALLETRA.Events;
using DALLETRA.AddIns.Properties;
using DALLETRA.TransformFramework.Attributes;

namespace DALLETRA.AddIns.WebApis
{
    using Resources = DALLETRA.AddIns.Properties.Resources;
    /// <summary>
    /// Provides the ability to query <see href="https://twitter.com/">Twitter</see>. 
    /// </summary>
    /// <remarks>
    /// The returned results will conform to the <see href="https://dev.twitter.com/docs/api/1.1/get/search/tweets">Twitter Search REST API v1.1</see> definition.  
    /// A specific search can be performed, like Twitter's <see href="https://twitter.com/search-home">advanced search</see>, optionally filtered by an 
    /// arbitrary "radius" around a geographic location (see <see href="https://dev.twitter.com/docs/api/1.1/get/search/tweets">Twitter</see>).  In addition, specific 
    /// result types can be queried (e.g. popular vs. mixed vs. recent).  However, there's no guarantee that each search will return the same results (or same number of results).  
    /// For example, multiple executions of the same query may return different results based all results which 
    /// may not always be stored or delineated the same way. 
    /// </remarks>
    [Serializable]
	[FeatureCategory(typeof(Resources), "Category_WebApis")]
    [FeatureConnectorDescription("Results", typeof(Resources), "FCD_TwitterSearch_Results")]
    [FeatureConnectorDescription("NoResults", typeof(Resources), "FCD_TwitterSearch_NoResults")]
	[Feature(ResourceType = typeof(Resources), UserFacing = true, TemplateNameKey = "Template_TwitterSearch", DescriptionKey = "Description_TwitterSearch")]
	[FeatureConnectorDescription("Search", typeof(Resources), "FCD_TwitterSearch_Search")]
    [FeatureConnectorDescription("SearchText", typeof(Resources), "FCD_TwitterSearch_SearchText")]
    [FeatureConnectorDescription("MaxRecords", typeof(Resources), "FCD_TwitterSearch_MaxRecords")]
    [FeatureConnectorDescription("ResultType", typeof(Resources), "FCD_TwitterSearch_ResultType")]
    [FeatureConnectorDescription("Geocode", typeof(Resources), "FCD_TwitterSearch_Geocode")]
    public class TwitterSearch : TwitterBase
    {
        #region Member Variables

        private string m_searchText;
        private int m_maxRecords;
        private TwitterSearchResultType m_resultType;
        private Geocode m_geocode;

        #endregion

        #region Static members

        /// <summary>
        /// Largest number of statuses requested per call; longer searches are split into pages of
        /// this size.
        /// </summary>
        private static readonly int s_twitterPageLimit = 100;

        /// <summary>
        /// Upper bound accepted for MaxRecords. At the page limit that is 15 full pages.
        /// </summary>
        private static readonly int s_maximumMaxRecords = 1500;
        
        #endregion

        #region Constructors

        /// <summary>
        /// Creates an instance of  <see cref="TwitterSearch"/> class.
        /// </summary>
        public TwitterSearch()
        {
        }

        /// <summary>
        /// Creates an instance of  <see cref="TwitterSearch"/> class.
        /// </summary>
        /// <param name="name">The name of this plugin.</param>
        public TwitterSearch(string name)
            : base(name)
        {
        }

        #endregion

        #region Protected overrides

        /// <summary>
        /// Inputs are reset to their defaults on instantiation, matching the DefaultValue
        /// attributes on MaxRecords and ResultType.
        /// </summary>
        protected override void Instantiate()
        {
            base.Instantiate();
            ClearInputData();
        }

        /// <summary>
        /// Plug names must match the FeatureConnectorDescription names on the class.
        /// </summary>
        protected override void AddDefaultPlugs()
        {
            base.AddDefaultPlugs();
            AddPlug("Search", Search);
            AddPlug<string>("SearchText", SetSearchText);
            AddPlug<int>("MaxRecords", SetMaxRecords);
            AddPlug<TwitterSearchResultType>("ResultType", SetResultType);
            AddPlug<Geocode>("Geocode", SetGeocode);
        }

        /// <summary>
        /// Results carries the collected statuses; NoResults fires with no data.
        /// </summary>
        protected override void AddDefaultSockets()
        {
            base.AddDefaultSockets();
            base.AddSocket<TwitterStatus[]>("Results");
            AddSocket("NoResults");
        }

        #endregion
        
        #region Search members

        /// <summary>
        /// Runs the whole paged search, then fires NoResults for a null or empty list and Results
        /// otherwise.
        /// </summary>
        protected virtual void Search()
        {
            var service = this.CreateService();
            var list = this.Search(service);

            if (list == null || list.Any() == false)
            {
                this.TriggerSocket("NoResults");
                return;
            }
            
            this.TriggerSocket<TwitterStatus[]>("Results", list);
        }

        /// <summary>
        /// Returns every status gathered, in page order. On failure the error is reported and
        /// statuses gathered before it are still returned.
        /// </summary>
        private TwitterStatus[] Search(TwitterService service)
        {
            var list = new List<TwitterStatus>();
            var searchText = SearchText;

            // Only null is rejected here; an empty string is passed to the service as the query.
            if (searchText == null)
            {
                Throw(Resources.ErrMsg_TwitterSearchTextNotSet, true);
                return list.ToArray();
            }

            try
            {
                // Reset clears the inputs under the same lock, so it waits until the paging loop
                // finishes.
                lock (this.SyncLock)
                {
                    // Zero skips the loop entirely, giving an empty array and the NoResults
                    // socket.
                    int remainingRecordCount = MaxRecords;
                    var geocode = this.Geocode;
                    var more = true;
                    // Null on the first request means paging starts from the newest results.
                    long? minOfMaxId = null;

                    var options = new SearchOptions
                    {
                        Q = searchText,
                        Geocode = CreateTwitterGeoLocationSearch(geocode),
                        Resulttype = ResultType
                    };

                    // Paging ends when a page is empty, the response is null, or the requested
                    // count is reached. For example, MaxRecords 250 requests 100, 100, then 50.
                    while (more && remainingRecordCount > 0)
                    {
                        options.Count = GetSearchCount(remainingRecordCount);
                        options.MaxId = minOfMaxId;

                        var response = service.Search(options);
                        
                        if (response == null)
                        {
                            more = false;
                            break;
                        }

                        var found = response.Statuses;
                        more = found.Any();

                        if (more)
                        {
                            list.AddRange(found);
                            // The count can drop below zero if a page holds more than requested,
                            // which still ends the loop.
                            remainingRecordCount -= found.Count();
                            // The next page asks for statuses older than the last one here.
                            // Subtracting one keeps that status from being returned twice.
                            minOfMaxId = found.Last().Id - 1;
                        }
                    }
                }
            }
            catch (Exception x)
            {
                Throw(Resources.ErrMsg_TwitterSearchFailed, x, true);
            }

            return list.ToArray();
        }

        /// <summary>
        /// Caps one request at the page limit. For example, 250 gives 100 and 40 gives 40.
        /// </summary>
        private static int GetSearchCount(int remainingRecordCount)
        {
            if (remainingRecordCount <= s_twitterPageLimit)
            {
                return remainingRecordCount;
            }

            return s_twitterPageLimit;
        }
        
        /// <summary>
        /// No geocode means the search is not restricted by location.
        /// </summary>
        private static TwitterGeoLocationSearch CreateTwitterGeoLocationSearch(Geocode geocode)
        {
            if (geocode == null)
            {
                return null;
            }

            return new TwitterGeoLocationSearch(geocode.Latitude, geocode.Longitude, geocode.Radius, ConvertRadiusUnits(geocode.Units));
        }

        /// <summary>
        /// Every unit other than Kilometres is sent as miles.
        /// </summary>
        private static TwitterGeoLocationSearch.RadiusType ConvertRadiusUnits(RadiusUnits ru)
        {
            if (ru != RadiusUnits.Kilometres)
            {
                return TwitterGeoLocationSearch.RadiusType.Mi;
            }

            return TwitterGeoLocationSearch.RadiusType.Km;
        }

        /// <summary>
        /// Builds latitude, longitude and a radius string. Radius 5 in kilometres gives "5km"; any
        /// other unit gives "mi".
        /// </summary>
        private object[] ExtractGeocodeParams(Geocode geocode)
        {
            if (geocode == null)
            {
                return null;
            }

            var u = geocode.Units == RadiusUnits.Kilometres ? "km" : "mi";
            var r = string.Format("{0}{1}", geocode.Radius, u);

            return new object[]
            {
                geocode.Latitude,
                geocode.Longitude,
                r
            };
        }

        #endregion

        #region Plug sockets

        /// <summary>
        /// Gets or sets the text to find on <see href="https://twitter.com/">Twitter</see>. 
        /// </summary>
        [LocalizedCategory(typeof(Resources), "Category_Operation")]
        [LocalizedDescription(typeof(Resources), "LD_TwitterSearch_SearchText")]
        public string SearchText
        {
            get
            {
                return m_searchText;
            }
            set
            {
                m_searchText = value;
            }
        }

        /// <summary>
        /// Sets the search text.
        /// </summary>
        /// <param name="data">The text to set as the search parameter.</param>
        protected virtual void SetSearchText(string data)
        {
            SearchText = data;
        }

        /// <summary>
        /// Gets or sets the maximum number of records that should be returned from the search. 
        /// </summary>
        /// <remarks>Values must be >= 0 and &lt;= 1500.  The actual records returned will conform to the <see href="https://dev.twitter.com/docs/api/1.1/get/search/tweets">Twitter Search REST API v1.1</see>.</remarks>
        [LocalizedDescription(typeof(Resources), "LD_TwitterSearch_MaxRecords")]
        [LocalizedCategory(typeof(Resources), "Category_Operation")]
        [DefaultValue(15)]
        public int MaxRecords
        {
            get
            {
                return m_maxRecords;
            }
            // Out-of-range values throw and leave the previous value in place; the plug path
            // reports through Throw instead.
            set
            {
                if (!SetMaxRecords(value, false))
                {
                    throw new ArgumentOutOfRangeException("value");
                }
            }
        }

        /// <summary>
        /// Set the maximum number of records that should be returned from the search. 
        /// </summary>
        /// <param name="data">The number of records.</param>
        protected virtual void SetMaxRecords(int data)
        {
            SetMaxRecords(data, true);
        }

        /// <summary>
        /// Accepts 0 to 1500 inclusive. Otherwise it returns false without changing the stored
        /// value, reporting the error only when asked.
        /// </summary>
        private bool SetMaxRecords(int value, bool throwOnError)
        {
            var success = false;

            if (value < 0 || value > s_maximumMaxRecords)
            {
                if (throwOnError)
                {
                    Throw(String.Format(Resources.ErrMsg_TwitterSearchMaxRecords, s_maximumMaxRecords));
                }
            }
            else
            {
                m_maxRecords = value;
                success = true;
            }

            return success;
        }

        /// <summary>
        /// Gets or sets the type of result to return for a specific Twitter search.
        /// </summary>
        [LocalizedCategory(typeof(Resources), "Category_Operation")]
		[DefaultValue(TwitterSearchResultType.Recent)]
		[LocalizedDescription(typeof(Resources), "LD_TwitterSearch_ResultType")]
        public TwitterSearchResultType ResultType
        {
            get
            {
                return m_resultType;
            }
            
            set
            {
                m_resultType = value;
            }
        }

        /// <summary>
        /// Sets the result type discussed above.
        /// </summary>
        /// <param name="data">The type of result: mixed, recent, or popular.</param>
        protected virtual void SetResultType(TwitterSearchResultType data)
        {
            ResultType = data;
        }

        /// <summary>
        /// Gets or sets the geographic search to use for searching.
        /// </summary>
        [LocalizedDescription(typeof(Resources), "LD_TwitterSearch_Geocode")]
        [LocalizedCategory(typeof(Resources), "Category_Operation")]
        public Geocode Geocode
        {
            get
            {
                return m_geocode;
            }
            set
            {
                m_geocode = value;
            }
        }

        /// <summary>
        /// Sets the geographic search to use for searching.
        /// </summary>
        /// <param name="data">The new geographic search</param>
        protected virtual void SetGeocode(Geocode data)
        {
            Geocode = data;
        }

        #endregion

        #region Base overrides

        /// <summary>
        /// Base reset runs first; input data is then restored to defaults under the lock used by
        /// the search.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            
            lock (SyncLock)
            {
                ClearInputData();
            }
        }
        
        #endregion

        /// <summary>
        /// SearchText is null after this, so a search reports an error until new text arrives.
        /// </summary>
        private void ClearInputData()
        {
            SearchText = null;
            MaxRecords = 15;
            ResultType = TwitterSearchResultType.Recent;
            Geocode = null;
        }
    }
}
