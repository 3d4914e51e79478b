/*
 * Flat JSON view model that pairs a matter's id, number and description with one document's id,
 * file name, size and status, so one row describes one document of one matter.
 */
using OBVATO.Utilities;
using OBVATO.Core.DataObjects;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessMgmt;
using OBVATO.Core.ThirdParty.DataObjects;
using OBVATO.Core.DocGenerator;
using System.Net.Http;
using OBVATO.WebApi.Client;
using OBVATO.AuthenticationApi.Client;
using OBVATO.DataContracts;
using OBVATO.Classes;
using OBVATO.Core;
using Newtonsoft.Json;
using OBVATO.Core.ThirdParty;

namespace AlvoBex.Client
{
    [JCDocBookmark("MatterDocViewModel")]
    public class MatterDocViewModel
    {
        [JsonProperty("Id")]
        public int Id { get; set; }

        [JsonProperty("Number")]
        public string Number { get; set; }

        [JsonProperty("Description")]
        public string Description { get; set; }

        [JsonProperty("DocId")]
        public int DocId { get; set; }

        [JsonProperty("DocFileName")]
        public string DocFileName { get; set; }

        /// <summary>
        /// Typed long, so sizes above the int limit of 2,147,483,647 deserialize without overflow.
        /// </summary>
        [JsonProperty("DocFileSize")]
        public long DocFileSize { get; set; }

        [JsonProperty("DocStatus")]
        public string DocStatus { get; set; }
    }
}
