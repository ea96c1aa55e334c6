using Newtonsoft.Json;
using System;

namespace BrideTia.WP7.Toolkit.Persist
{
    /// <summary>
    /// Opt-in serialization writes only the marked properties; this is the envelope written to each
    /// persisted file, with the list itself held in Obj.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class IcSmartPersistCacheModel
    {
        [JsonProperty(Order = 1, PropertyName = "ClassType")]
        public Type ClassType { get; set; }

        [JsonProperty(Order = 2, PropertyName = "InterfaceType")]
        public Type InterfaceType { get; set; }

        /// <summary>
        /// After a JSON round trip this holds raw JSON rather than typed objects, so the file load
        /// and Initialize re-parse Obj.ToString() into TModel instances.
        /// </summary>
        [JsonProperty(Order = 3, PropertyName = "Obj")]
        public object Obj { get; set; }

        [JsonProperty(Order = 4, PropertyName = "FileName")]
        public string FileName { get; set; }

        [JsonProperty(Order = 5, PropertyName = "LastUpdate")]
        public DateTime LastUpdate { get; set; }

        [JsonProperty(Order = 6, PropertyName = "CacheOnly")]
        public bool CacheOnly { get; set; }
    }
}
