using System;
using DALLETRA.AddIns.Properties;
using DALLETRA.Common.Attributes;
using DALLETRA.Events;
using DALLETRA.TransformFramework.Attributes;
using TweetSharp;

namespace DALLETRA.AddIns.WebApis
{
    using Resources = DALLETRA.AddIns.Properties.Resources;
    /// <summary>
    /// Provides the ability to query the most recent <see href="https://twitter.com/">Twitter</see> trends. 
    /// </summary>
    /// <remarks>
    /// The returned results will conform to the 
    /// <see href="https://dev.twitter.com/docs/api/1.1/get/trends/place">Twitter Trending Data REST API v1.1</see> 
    /// definition.  Since Twitter trends are updated frequency, multiple executions of the same query may return 
    /// different results.
    /// </remarks>
    [Serializable]
    [FeatureConnectorDescription("NoResults", typeof(Resources), "FCD_TwitterTrends_NoResults")]
    [FeatureConnectorDescription("Results", typeof(Resources), "FCD_TwitterTrends_Results")]
    [FeatureCategory(typeof(Resources), "Category_WebApis")]
    [Feature(ResourceType = typeof(Resources), UserFacing = true, TemplateNameKey = "Template_TwitterTrends", DescriptionKey = "Description_TwitterTrends")]
    [FeatureConnectorDescription("WoeId", typeof(Resources), "FCD_TwitterTrends_WoeId")]
    public class TwitterTrends : TwitterBase
    {
        #region Constructors

        /// <summary>
        /// Creates an instance of  <see cref="TwitterTrends"/> class.
        /// </summary>
        public TwitterTrends()
        {
        }

        /// <summary>
        /// Creates an instance of  <see cref="TwitterTrends"/> class.
        /// </summary>
        /// <param name="name">The name of this plugin.</param>
        public TwitterTrends(string name)
            : base(name)
        {
        }

        #endregion

        #region Protected overrides

        /// <summary>
        /// The WoeId plug both sets the location and runs the request; there is no separate
        /// trigger.
        /// </summary>
        protected override void AddDefaultPlugs()
        {
            base.AddDefaultPlugs();
            AddPlug<int>("WoeId", SetWoeId);
        }

        /// <summary>
        /// Results carries the trend array; NoResults carries no data.
        /// </summary>
        protected override void AddDefaultSockets()
        {
            base.AddDefaultSockets();
            AddSocket<TwitterTrend[]>("Results");
            AddSocket("NoResults");
        }

        #endregion

        #region Plug sockets

        /// <summary>
        /// Given a <see href="http://developer.yahoo.com/geo/geoplanet/guide/concepts.html#woeid">WoeId</see> searches 
        /// the latest <see href="https://twitter.com/">Twitter</see> trends for that location.
        /// </summary>
        /// <param name="woeId">The Where on Earth Identifier to use for searching for the latest Twitter trends.</param>
        protected virtual void SetWoeId(int woeId)
        {
            // Each value received makes a new service and a new request. Missing credentials
            // disable the plugin before any call is made.
            var service = this.CreateService();
            var options = new ListLocalTrendsForOptions
            {
                Id = woeId
            };

            var results = service.ListLocalTrendsFor(options);

            // Only a null response fires NoResults; a response with an empty trend list still
            // fires Results.
            if (results == null)
            {
                TriggerSocket("NoResults");
                return;
            }

            // The trends are copied into a new array before being sent.
            TriggerSocket<TwitterTrend[]>("Results", results.Trends.ToArray());
        }

        #endregion
    }
}
