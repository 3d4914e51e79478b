using System;
using Newtonsoft.Json;

namespace OBVATO.Utilities.Serialization
{
    /// <summary>
    /// Base of the small data objects that are stored and exchanged as JSON; their text form is
    /// their JSON.
    /// </summary>
    [Serializable]
    public abstract class JsonObject
    {
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
