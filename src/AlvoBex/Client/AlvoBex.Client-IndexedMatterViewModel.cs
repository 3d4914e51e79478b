/*
 * Serializable view model for one matter in an index list: its id, number, description, client
 * name and a restriction flag. Each JSON name is fixed by JsonProperty, so renaming a property
 * leaves the wire format unchanged.
 */
using OBVATO.Utilities;
using OBVATO.Core.DataObjects;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessMgmt;
using OBVATO.Core.ThirdParty.DataObjects;
using OBVATO.Core.DocGenerator;
using OBVATO.WebApi.Client;
using OBVATO.DataContracts;
using Newtonsoft.Json;

namespace AlvoBex.Client
{
    [JCDocBookmark("IndexedMatterViewModel")]
    public class IndexedMatterViewModel
    {
        public IndexedMatterViewModel()
        { }

        [JsonProperty("Id")]
        public int Id { get; set; }

        [JsonProperty("Number")]
        public string Number { get; set; }

        [JsonProperty("Description")]
        public string Description { get; set; }

        [JsonProperty("ClientName")]
        public string ClientName { get; set; }

        [JsonProperty("IsRestricted")]
        public bool IsRestricted { get; set; }
    }
}
