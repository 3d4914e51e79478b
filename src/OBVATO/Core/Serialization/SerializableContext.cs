/*
 * A plain property bag: each JsonProperty gives the short key a value is written under, and
 * reading matches on those keys, so renaming one on one side makes that value come back as its
 * default (null, 0 or false).
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using OBVATO.Core.DataObjects;

namespace OBVATO.Core.Serialization
{
    /// <summary>
    /// A context as JSON (short names), to hand it to another process: Context.ToSerializableContext
    /// and Context.FromSerializableContext.
    /// </summary>
    public class SerializableContext
    {
        [JsonProperty("c")]
        public string Culture { get; set; }
        [JsonProperty("at")]
        public string CurrentAccessTypeCode { get; set; }
        [JsonProperty("li")]
        public int CurrentLoginId { get; set; }
        [JsonProperty("pi")]
        public int[] CurrentProfileIds { get; set; }
        [JsonProperty("uc")]
        public string CurrentUserCode { get; set; }
        [JsonProperty("e")]
        public ContextEnvironment Environment { get; set; }
        [JsonProperty("pv")]
        public bool ImposePasswordValidation { get; set; }
        [JsonProperty("m")]
        public ContextMode Mode { get; set; }
        [JsonProperty("lv")]
        public bool LogValidationErrors { get; set; }
        [JsonProperty("s")]
        public SerializableDbStorage Storage { get; set; }
        [JsonProperty("hd")]
        public bool UseHardDelete { get; set; }
        /// <summary>
        /// Values are typed only as object, so what they become after a round trip depends on the
        /// serializer settings on the reading side.
        /// </summary>
        [JsonProperty("co")]
        public Dictionary<string, object> CustomObjects { get; set; }
    }
}
