// Stand-in for the services that come with Unity: Analytics and Social record and print what they
// are given; RemoteSettings holds values the host may load and raises Updated; the audio mixer,
// video player and web request helpers hold their state; the Unity IAP types carry a purchase and
// MiniJson hands on to System.Text.Json.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Keeps its data in static members that last across calls. RemoteSettings keeps the values
    /// from each Load, where a later load overwrites a key and a missing key reads as 0 or false.
    /// Analytics and Social append each report to public lists and log a line, and Social answers
    /// any callback with true at once. The Reset methods clear these stores, and
    /// RemoteSettings.Reset also drops every Updated handler. MiniJson gives null for empty or
    /// malformed text.
    /// </summary>
    public static class RemoteSettings
    {
        public delegate void UpdatedEventHandler();

        public static event UpdatedEventHandler Updated;

        static readonly Dictionary<string, object> s_values = new Dictionary<string, object>();

        public static int GetInt(string key) { object v; return s_values.TryGetValue(key, out v) ? Convert.ToInt32(v) : 0; }
        public static float GetFloat(string key) { object v; return s_values.TryGetValue(key, out v) ? Convert.ToSingle(v) : 0f; }
        public static bool GetBool(string key) { object v; return s_values.TryGetValue(key, out v) && Convert.ToBoolean(v); }

        /// <summary>Stand-in only: the values a remote fetch brought, then Updated is raised.</summary>
        public static void Load(IDictionary<string, object> values)
        {
            foreach (KeyValuePair<string, object> pair in values) s_values[pair.Key] = pair.Value;
            if (Updated != null) Updated();
        }

        internal static void Reset()
        {
            s_values.Clear();
            Updated = null;
        }
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok, NotInitialized, AnalyticsDisabled, TooManyItems, SizeLimitReached, TooManyRequests, InvalidData, UnsupportedPlatform }

    public static class Analytics
    {
        /// <summary>Every event sent, with its data, in order.</summary>
        public static readonly List<KeyValuePair<string, IDictionary<string, object>>> events = new List<KeyValuePair<string, IDictionary<string, object>>>();

        public static AnalyticsResult CustomEvent(string customEventName) { return CustomEvent(customEventName, null); }

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            events.Add(new KeyValuePair<string, IDictionary<string, object>>(customEventName, eventData));
            StringBuilder line = new StringBuilder("[Analytics] ").Append(customEventName);
            if (eventData != null)
                foreach (KeyValuePair<string, object> pair in eventData) line.Append(' ').Append(pair.Key).Append('=').Append(pair.Value);
            Debug.Log(line.ToString());
            // Each call returns Ok in this stub, whatever the name or data, while Unity Analytics
            // can also answer with results such as NotInitialized or TooManyItems.
            return AnalyticsResult.Ok;
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        void Authenticate(Action<bool> callback);
        bool authenticated { get; }
    }

    public interface IAchievement
    {
        string id { get; set; }
        double percentCompleted { get; set; }
    }
}

namespace UnityEngine
{
    using UnityEngine.SocialPlatforms;

    /// <summary>Signs the local user in at once and records the scores and achievement progress reported.</summary>
    public static class Social
    {
        sealed class LocalUser : ILocalUser
        {
            public bool authenticated { get; private set; }

            public void Authenticate(Action<bool> callback)
            {
                authenticated = true;
                Debug.Log("[Social] signed in");
                if (callback != null) callback(true);
            }
        }

        static ILocalUser s_user = new LocalUser();

        public static readonly List<KeyValuePair<string, long>> reportedScores = new List<KeyValuePair<string, long>>();
        public static readonly Dictionary<string, double> reportedProgress = new Dictionary<string, double>();

        public static ILocalUser localUser { get { return s_user; } }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            reportedScores.Add(new KeyValuePair<string, long>(board, score));
            Debug.Log("[Social] score " + score + " on " + board);
            if (callback != null) callback(true);
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            reportedProgress[achievementID] = progress;
            Debug.Log("[Social] achievement " + achievementID + " " + progress);
            if (callback != null) callback(true);
        }

        internal static void Reset()
        {
            s_user = new LocalUser();
            reportedScores.Clear();
            reportedProgress.Clear();
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerSnapshot : Object
    {
        /// <summary>The snapshot the mixer is moving to.</summary>
        public static AudioMixerSnapshot active { get; private set; }

        /// <summary>
        /// The snapshot becomes active at once and timeToReach is ignored, unlike Unity, which
        /// blends to the snapshot over that many seconds.
        /// </summary>
        public void TransitionTo(float timeToReach) { active = this; }
    }
}

namespace UnityEngine.Video
{
    public class VideoClip : Object { }

    public class VideoPlayer : Behaviour
    {
        public VideoClip clip;
        public RenderTexture targetTexture;
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = clip != null; }
        public void Stop() { isPlaying = false; }
    }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequest
    {
        public static string EscapeURL(string s) { return Uri.EscapeDataString(s ?? string.Empty); }
    }
}

namespace UnityEngine.Playables
{
    /// <summary>Only imported by the game's scripts.</summary>
    public interface IPlayable { }
}

namespace UnityEngine.Purchasing
{
    public class ProductDefinition
    {
        public string id { get; private set; }
        public ProductDefinition(string id) { this.id = id; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; private set; }
        public decimal localizedPrice { get; private set; }
        public string isoCurrencyCode { get; private set; }

        public ProductMetadata(string priceString, decimal price, string currencyCode)
        {
            localizedPriceString = priceString;
            localizedPrice = price;
            isoCurrencyCode = currencyCode;
        }
    }

    public class Product
    {
        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public string receipt { get; private set; }

        public Product(ProductDefinition definition, ProductMetadata metadata, string receipt)
        {
            this.definition = definition;
            this.metadata = metadata;
            this.receipt = receipt;
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; private set; }
        public PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
    }

    /// <summary>JSON to objects: objects as Dictionary&lt;string, object&gt;, arrays as List&lt;object&gt;, numbers as long or double.</summary>
    public static class MiniJson
    {
        public static object JsonDecode(string json)
        {
            if (string.IsNullOrEmpty(json)) return null;
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(json)) return Convert(doc.RootElement);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        static object Convert(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    Dictionary<string, object> obj = new Dictionary<string, object>();
                    foreach (JsonProperty p in e.EnumerateObject()) obj[p.Name] = Convert(p.Value);
                    return obj;
                case JsonValueKind.Array:
                    List<object> list = new List<object>();
                    foreach (JsonElement item in e.EnumerateArray()) list.Add(Convert(item));
                    return list;
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number:
                    long l;
                    return e.TryGetInt64(out l) ? (object)l : e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }
    }
}
