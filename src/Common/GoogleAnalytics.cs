using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace Meltalor.Common
{
    /// <summary>
    /// Sends events to Google Analytics as Measurement Protocol hits, one POST an event.
    /// </summary>
    public class GoogleAnalytics
    {
        /// <summary>Where hits go; a setting, so a run can point it at a listener of its own.</summary>
        public static Uri CollectAddress { get; set; } = new Uri("https://www.google-analytics.com/collect");

        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        private readonly Dictionary<string, string> _fields;

        public GoogleAnalytics(string trackId, string appName, string appVersion, string clientId, string deviceCategory, string screenSize, string screenResolution, string language)
        {
            _fields = new Dictionary<string, string>
            {
                ["v"] = "1", ["tid"] = trackId, ["an"] = appName, ["av"] = appVersion, ["cid"] = clientId,
                ["cd1"] = deviceCategory, ["cd2"] = screenSize, ["sr"] = screenResolution, ["ul"] = language,
            };
        }

        /// <summary>A hit that can't be sent is dropped: the task still completes.</summary>
        public async Task trackEvent(string category, string action, string label)
        {
            var hit = new Dictionary<string, string>(_fields) { ["t"] = "event", ["ec"] = category, ["ea"] = action, ["el"] = label };
            try
            {
                using var response = await client.PostAsync(CollectAddress, new FormUrlEncodedContent(hit));
            }
            catch (Exception)
            {
            }
        }
    }
}
