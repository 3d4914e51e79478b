/*
 * JSON view models for a batch of import requests. The batch holds a sequence of items, and each
 * item combines the request's order metadata with the imported matter and the import's parameters
 * and result.
 */
using System;
using System.Collections.Generic;
using OBVATO.Utilities;
using OBVATO.Core.DataObjects;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessMgmt;
using OBVATO.Core.ThirdParty.DataObjects;
using OBVATO.Core.DocGenerator;
using Newtonsoft.Json;

namespace AlvoBex.Client
{
    [JCDocBookmark("BatchImportMaitreViewModel")]
    public class BatchImportMaitreViewModel
    {
        /// <summary>
        /// Declared as IEnumerable, so Newtonsoft fills it with a list when reading; it stays null
        /// when the key is absent.
        /// </summary>
        [JsonProperty("ImportMaitres")]
        public IEnumerable<ImportMaitreViewModel> ImportMaitres { get; set; }
    }

    [JCDocBookmark("ImportMaitreViewModel")]
    public class ImportMaitreViewModel
    {
        [JsonProperty("Id")]
        public int Id { get; set; }
        // metadata from the request
        [JsonProperty("OrderDate")]
        public DateTime? OrderDate { get; set; }
        [JsonProperty("OrderNumber")]
        public string OrderNumber { get; set; }
        [JsonProperty("OrderStatus")]
        public JCRequestStatus OrderStatus { get; set; }
        [JsonProperty("OrderType")]
        public JCRequestType OrderType { get; set; }
        [JsonProperty("OrderByActorId")]
        public int OrderByActorId { get; set; }
        [JsonProperty("OrderByActorName")]
        public string OrderByActorName { get; set; }
        /// <summary>
        /// Plain int, so an item with no imported matter in the JSON reads as 0 rather than null,
        /// unlike the nullable OrderDate.
        /// </summary>
        [JsonProperty("ImportedMatterId")]
        public int ImportedMatterId { get; set; }
        [JsonProperty("ImportedMatterNumber")]
        public string ImportedMatterNumber { get; set; }

        [JsonProperty("Params")]
        public ImportMaitreParams Params { get; set; }
        [JsonProperty("Result")]
        public ImportMaitreResult Result { get; set; }
        /// <summary>
        /// The preview text and the HasResult flag travel beside Result as separate keys; nothing
        /// here derives one from another.
        /// </summary>
        [JsonProperty("ResultPreview")]
        public string ResultPreview { get; set; }
        [JsonProperty("HasResult")]
        public bool HasResult { get; set; }
    }
}
