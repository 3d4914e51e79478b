using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace OBVATO.Core.ThirdParty.DataObjects
{
    /// <summary>
    /// The parameters of a Maitre import request as the service sends them. The program reads none of
    /// them: they are kept as they came, so that the batch edit sends them back unchanged.
    /// </summary>
    public class ImportMaitreParams
    {
        [JsonExtensionData]
        public IDictionary<string, JToken> Values { get; set; } = new Dictionary<string, JToken>();
    }
}
