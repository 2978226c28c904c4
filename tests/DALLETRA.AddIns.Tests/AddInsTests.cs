using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using DALLETRA.AddIns.WebApis;
using DALLETRA.TransformFramework;
using DALLETRA.TransformFramework.Connections;
using DALLETRA.TransformFramework.Features;
using DALLETRA.TransformFramework.Server;
using TweetSharp;
using Xunit;

namespace DALLETRA.AddIns.Tests
{
    /// <summary>
    /// Each job runs through a feature's plugs and sockets in a fresh AppDomain whose config file
    /// points the TwitterApiBaseAddress and GeoPlanetBaseAddress settings at a local server.
    /// </summary>
    public partial class AddInsTests
    {
        /// <summary>
        /// The only consumer key AnswerTwitter accepts; it never checks the other OAuth values that
        /// Configure sets.
        /// </summary>
        private const string c_consumerKey = "consumer";
        /// <summary>
        /// The only appid AnswerGeoPlanet answers; any other gets a 401.
        /// </summary>
        private const string c_appId = "app";

        [Fact]
        public void SearchesStatusesNearAPlaceAndOutputsThem()
        {
            using (var server = new LocalServer(AnswerTwitter))
            {
                var output = Run(server, SearchJob);

                // 150 records come as a page of 100, then a page of 50 older than the last one.
                Assert.Equal(150, output.Length);
                // The first page holds ids 1000 down to 901. The second, asked with max_id=900,
                // holds 900 down to 851, so no id repeats.
                Assert.Equal(150, output.Distinct().Count());
                // AnswerTwitter echoes q and geocode into each text; the Geocode sent becomes
                // 51.5,-0.12,5km.
                Assert.All(output, line => Assert.EndsWith("rain near 51.5,-0.12,5km", line));
                Assert.Equal(2, server.Requests.Count);
                Assert.Contains("count=100", server.Requests[0]);
                Assert.Contains("count=50", server.Requests[1]);
                Assert.Contains("max_id=900", server.Requests[1]);
            }
        }

        private static void SearchJob()
        {
            var search = new TwitterSearch();
            Configure(search, c_consumerKey);
            var results = Catch<TwitterStatus[]>(search, "Results");

            Send(search, "SearchText", "rain");
            Send(search, "MaxRecords", 150);
            Send(search, "Geocode", new Geocode { Latitude = 51.5, Longitude = -0.12, Radius = 5, Units = RadiusUnits.Kilometres });
            ((ISignalPlug)search.GetPlug("Search")).Receive();

            Output(results.Single().Select(s => s.Id + " " + s.Text));
        }

        [Fact]
        public void ListsTrendsForAPlace()
        {
            using (var server = new LocalServer(AnswerTwitter))
            {
                var output = Run(server, TrendsJob);

                // AnswerTwitter names both trends after the id asked, so both end in 44418.
                Assert.Equal(new[] { "#place44418", "#near44418" }, output);
            }
        }

        private static void TrendsJob()
        {
            var trends = new TwitterTrends();
            Configure(trends, c_consumerKey);
            var results = Catch<TwitterTrend[]>(trends, "Results");

            Send(trends, "WoeId", 44418);

            Output(results.Single().Select(t => t.Name));
        }

        [Fact]
        public void LooksUpPlacesByNameAndOutputsThem()
        {
            using (var server = new LocalServer(AnswerGeoPlanet))
            {
                var output = Run(server, GeoPlanetJob);

                // Find asks for one place, giving woeid 1; FindMany with MaxRecords 3 gives woeids
                // 1 to 3. Every place is in GB.
                Assert.Equal(new[] { "1 London GB", "1 Paris GB", "2 Paris GB", "3 Paris GB" }, output);
                // The name and count sit in the path and the appid in the query string.
                Assert.Contains("places.q(London);count=1?appid=app", server.Requests[0]);
            }
        }

        private static void GeoPlanetJob()
        {
            var geoPlanet = new GeoPlanet();
            geoPlanet.SetValue("ApplicationId", c_appId);
            var result = Catch<GeoPlanetPlace>(geoPlanet, "Result");
            var resultMany = Catch<GeoPlanetPlace[]>(geoPlanet, "ResultMany");

            Send(geoPlanet, "Find", "London");
            Send(geoPlanet, "FindMany", new FindManyInfo { SearchText = "Paris", MaxRecords = 3 });

            Output(result.Concat(resultMany.Single()).Select(p => p.WoeId + " " + p.PlaceName + " " + p.CountryCode));
        }

        [Fact]
        public void FailedRequestReachesTheErrorSocket()
        {
            using (var server = new LocalServer(AnswerGeoPlanet))
            {
                var output = Run(server, FailureJob);

                // The 401 that AnswerGeoPlanet gives an unknown appid surfaces as a WebException
                // with ProtocolError status.
                Assert.Equal(new[] { Properties.Resources.ErrMsg_GeoPlanetQueryFailed + " " + WebExceptionStatus.ProtocolError }, output);
            }
        }

        private static void FailureJob()
        {
            // The server does not know this application id.
            var geoPlanet = new GeoPlanet();
            geoPlanet.SetValue("ApplicationId", "unknown");
            geoPlanet.IncludeErrorSocket = true;
            var errors = Catch<IError>(geoPlanet, "Error");
            // With the error socket included, the failure is still thrown, and the same error also
            // reaches the Error socket.
            Assert.Throws<TransformException>(() => Send(geoPlanet, "Find", "London"));

            Output(errors.Cast<TransformException>()
                .Select(e => e.Description + " " + ((WebException)e.InnerException).Status));
        }

        #region Plumbing

        /// <summary>
        /// Runs the job in a new AppDomain whose config file names the server as both base
        /// addresses, and returns the lines it output.
        /// </summary>
        private static string[] Run(LocalServer server, CrossAppDomainDelegate job)
        {
            // The new AppDomain reads its app settings from this file, so both base addresses
            // point the features at the local server.
            var config = Path.GetTempFileName();
            File.WriteAllText(config,
                "<?xml version=\"1.0\"?><configuration><appSettings>" +
                "<add key=\"TwitterApiBaseAddress\" value=\"" + server.BaseAddress + "\" />" +
                "<add key=\"GeoPlanetBaseAddress\" value=\"" + server.BaseAddress + "\" />" +
                "</appSettings></configuration>");

            // The new domain copies the current setup, keeping its base directory, and differs
            // only in its config file.
            var setup = AppDomain.CurrentDomain.SetupInformation;
            setup.ConfigurationFile = config;
            var domain = AppDomain.CreateDomain("job", null, setup);
            try
            {
                // Jobs are static methods, so the delegate has no target that would need
                // serializing into the domain.
                domain.DoCallBack(job);
                // This is null if the job never called Output.
                return (string[])domain.GetData("Output");
            }
            finally
            {
                // Unloading and deleting the file happen even when the job, or an assertion in it,
                // throws.
                AppDomain.Unload(domain);
                File.Delete(config);
            }
        }

        private static void Output(IEnumerable<string> lines)
        {
            // A string array crosses back to the test's domain by value.
            AppDomain.CurrentDomain.SetData("Output", lines.ToArray());
        }

        private static void Configure(TwitterBase twitter, string consumerKey)
        {
            twitter.SetValue("ConsumerKey", consumerKey);
            twitter.SetValue("ConsumerSecret", "consumer secret");
            twitter.SetValue("AccessTokenKey", "token");
            twitter.SetValue("AccessTokenSecret", "token secret");
        }

        private static void Send<T>(ConnectorHost feature, string plug, T data)
        {
            ((IDataPlug<T>)feature.GetPlug(plug)).Receive(data);
        }

        /// <summary>
        /// Joins a plug to the named socket and returns the list that the data sent reaches.
        /// </summary>
        private static List<T> Catch<T>(ConnectorHost feature, string socket)
        {
            var received = new List<T>();
            // Connect returns false if the socket refuses the plug, and the assertion then stops
            // the job.
            Assert.True(feature.GetSocket(socket).Connect(new DataPlug<T>("Catch", received.Add)));
            return received;
        }

        #endregion

        #region Answers

        /// <summary>
        /// Search pages hold "count" statuses with ids falling from max_id (or 1000) about the
        /// query and place asked; trends name the place id asked. A request not signed with the
        /// known consumer key is refused.
        /// </summary>
        private static Tuple<int, string> AnswerTwitter(HttpListenerRequest request)
        {
            // A missing header counts as empty and so is refused.
            var authorization = request.Headers["Authorization"] ?? "";
            if (!authorization.StartsWith("OAuth ") || !authorization.Contains("oauth_consumer_key=\"" + c_consumerKey + "\""))
            {
                return Tuple.Create(401, "{\"errors\":[{\"code\":32}]}");
            }

            var query = request.QueryString;
            if (request.Url.AbsolutePath.EndsWith("/search/tweets.json"))
            {
                // Without max_id the first page starts at 1000. Each status has id maxId - i, so
                // count=100 gives 1000 down to 901.
                var maxId = long.Parse(query["max_id"] ?? "1000");
                var statuses = Enumerable.Range(0, int.Parse(query["count"])).Select(i => string.Format(
                    "{{\"id\":{0},\"created_at\":\"Wed Aug 27 13:08:45 +0000 2008\",\"text\":\"{1} near {2}\",\"user\":{{\"screen_name\":\"u{0}\"}}}}",
                    maxId - i, query["q"], query["geocode"]));
                return Tuple.Create(200, "{\"statuses\":[" + string.Join(",", statuses) + "]}");
            }

            if (request.Url.AbsolutePath.EndsWith("/trends/place.json"))
            {
                var id = query["id"];
                return Tuple.Create(200, "[{\"trends\":[{\"name\":\"#place" + id + "\"},{\"name\":\"#near" + id + "\"}]}]");
            }

            // Any other Twitter path gets an empty 404.
            return Tuple.Create(404, "");
        }

        /// <summary>
        /// Answers places.q(NAME);count=N with N places of that name; an unknown appid is refused.
        /// </summary>
        private static Tuple<int, string> AnswerGeoPlanet(HttpListenerRequest request)
        {
            if (request.QueryString["appid"] != c_appId)
            {
                return Tuple.Create(401, "");
            }

            // The path is unescaped so that the parentheses and semicolon match whether or not the
            // client percent-encoded them. The count must end the path.
            var match = Regex.Match(Uri.UnescapeDataString(request.Url.AbsolutePath), @"places\.q\((.*)\);count=(\d+)$");
            var xml = new StringBuilder("<places xmlns=\"http://where.yahooapis.com/v1/schema.rng\">");
            // Woeids run from 1 to count. Each place is named by the query and has the same
            // centroid.
            for (var woeId = 1; woeId <= int.Parse(match.Groups[2].Value); woeId++)
            {
                xml.AppendFormat("<place><woeid>{0}</woeid><placeTypeName code=\"7\">Town</placeTypeName><name>{1}</name>" +
                    "<country code=\"GB\">United Kingdom</country><locality1 type=\"Town\">{1}</locality1>" +
                    "<centroid><latitude>51.5</latitude><longitude>-0.12</longitude></centroid></place>", woeId, match.Groups[1].Value);
            }
            return Tuple.Create(200, xml.Append("</places>").ToString());
        }

        #endregion
    }
}
