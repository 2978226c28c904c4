using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using DALLETRA.AddIns.WebApis;
using DALLETRA.Configuration;
using DALLETRA.Serialization;
using DALLETRA.TransformFramework.Connections;
using DALLETRA.TransformFramework.Server;
using Xunit;

namespace DALLETRA.AddIns.Tests
{
    /// <summary>
    /// What the features hand on: a found place as the runtime server sends it to the client, no
    /// result where a service answers with an HTTP error status, and the help links of their settings.
    /// </summary>
    public partial class AddInsTests
    {
        [Fact]
        public void AFoundPlaceCrossesToTheClientAsTheServerSendsIt()
        {
            using (var server = new LocalServer(AnswerGeoPlanet))
            {
                // Output carries only strings back across the AppDomain, so the job sends the
                // serialized place as Base64. Decoding it with the same formatter checks the round
                // trip.
                var bytes = Convert.FromBase64String(Run(server, PlaceJob).Single());
                var place = SerializationUtil.DeserializeFromBytes<GeoPlanetPlace>(bytes, CreateClientFormatter());

                // Woeid 1 is the first place of AnswerGeoPlanet's count=1 answer. Town, GB, 51.5
                // and -0.12 are fixed in every place it sends.
                Assert.Equal("1 Town London GB Town London 51.5 -0.12", string.Join(" ", place.WoeId, place.PlaceTypeName,
                    place.PlaceName, place.CountryCode, place.LocalityTypeName, place.LocalityName, place.Latitude, place.Longitude));
            }
        }

        private static void PlaceJob()
        {
            var geoPlanet = new GeoPlanet();
            geoPlanet.SetValue("ApplicationId", c_appId);
            var result = Catch<GeoPlanetPlace>(geoPlanet, "Result");

            Send(geoPlanet, "Find", "London");

            Output(new[] { Convert.ToBase64String(SerializationUtil.SerializeToBytes(result.Single(), CreateClientFormatter())) });
        }

        /// <summary>
        /// The formatter ControllerFacade.EmitProjectData encodes a project's output with.
        /// </summary>
        private static GenericNormalisingBinaryFormatter CreateClientFormatter()
        {
            return new GenericNormalisingBinaryFormatter
            {
                Context = new StreamingContext(StreamingContextStates.Remoting),
                SurrogateSelector = new CrossPlatformSurrogateSelector()
            };
        }

        [Fact]
        public void AnUnknownPlaceOrARefusedSearchGivesNoResults()
        {
            // Trends for place id 0 get a 404. Every other request goes to AnswerTwitter, which
            // refuses the search's unknown consumer key with a 401.
            using (var server = new LocalServer(request =>
                request.QueryString["id"] == "0" ? Tuple.Create(404, "{\"errors\":[{\"code\":34}]}") : AnswerTwitter(request)))
            {
                // Both failures must signal NoResults, in the order the job sends them.
                Assert.Equal(new[] { "trends", "search" }, Run(server, NoResultsJob));
            }
        }

        private static void NoResultsJob()
        {
            var noResults = new List<string>();

            var trends = new TwitterTrends();
            Configure(trends, c_consumerKey);
            Assert.True(trends.GetSocket("NoResults").Connect(new SignalPlug("Catch", () => noResults.Add("trends"))));
            Send(trends, "WoeId", 0);

            // The server does not know this consumer key.
            var search = new TwitterSearch();
            Configure(search, "unknown");
            Assert.True(search.GetSocket("NoResults").Connect(new SignalPlug("Catch", () => noResults.Add("search"))));
            Send(search, "SearchText", "rain");
            ((ISignalPlug)search.GetPlug("Search")).Receive();

            Output(noResults);
        }

        [Fact]
        public void EverySettingLinksToItsApiDocumentation()
        {
            var metadata = new IConfigurable[] { new TwitterSearch(), new GeoPlanet() }.SelectMany(c => c.GetMetadata());

            // Distinct keeps first-seen order. The list must therefore be exactly these two hosts,
            // with a Twitter link met first; a link to any other host fails.
            Assert.Equal(new[] { "developer.twitter.com", "developer.yahoo.com" }, metadata.Select(m => m.HelpUri.Host).Distinct());
        }
    }
}
