using System.Collections.Generic;

namespace OBVATO.Core
{
    /// <summary>
    /// The API keys by user login id, kept as JSON in the CoreApiKey setting.
    /// </summary>
    public class ApiKeyDictionary
    {
        public ApiKeyDictionary()
        {
            Data = new Dictionary<int, string>();
        }

        public ApiKeyDictionary(Dictionary<int, string> data)
        {
            Data = data;
        }

        public Dictionary<int, string> Data { get; set; }
    }
}
