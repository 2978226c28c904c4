// Stand-in for TweetSharp's result types, written from DALLETRA's callers: the statuses of a search
// and the trends of a place, read from the JSON of the Twitter REST v1.1 answers.
using System;
using System.Collections.Generic;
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
    }

    public class TwitterLocalTrends
    {
        [JsonProperty("trends")]
        public List<TwitterTrend> Trends { get; set; }
    }
}
