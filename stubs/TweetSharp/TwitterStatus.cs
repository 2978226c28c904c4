// Stand-in for TweetSharp's result types, written from DALLETRA's callers: the statuses of a search
// and the trends of a place, read from the JSON of the Twitter REST v1.1 answers.
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;

namespace TweetSharp
{
    [Serializable]
    public class TwitterStatus
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("text")]
        public string Text { get; set; }

        [JsonProperty("user")]
        public TwitterUser User { get; set; }

        public DateTime CreatedDate { get; set; }

        /// <summary>
        /// Twitter writes dates as "Wed Aug 27 13:08:45 +0000 2008".
        /// </summary>
        [JsonProperty("created_at")]
        private string CreatedAt
        {
            set { CreatedDate = DateTimeOffset.ParseExact(value, "ddd MMM dd HH:mm:ss zzz yyyy", CultureInfo.InvariantCulture).UtcDateTime; }
        }

        public override string ToString()
        {
            return User == null ? Text : "@" + User.ScreenName + ": " + Text;
        }
    }

    [Serializable]
    public class TwitterUser
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("screen_name")]
        public string ScreenName { get; set; }
    }

    public class TwitterSearchResult
    {
        [JsonProperty("statuses")]
        public IEnumerable<TwitterStatus> Statuses { get; set; }
    }

    [Serializable]
    public class TwitterTrend
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("query")]
        public string Query { get; set; }

        [JsonProperty("url")]
        public string Url { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }

    public class TwitterLocalTrends
    {
        [JsonProperty("trends")]
        public List<TwitterTrend> Trends { get; set; }
    }
}
