/*
 * Lets a report carry logo bytes and a flag, both kept out of DataContract and Json.NET
 * serialization.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace OBVATO.Reporting
{
    public interface IReportWithLogo
    {
        [IgnoreDataMember]
        [JsonIgnore]
        byte[] Logo { get; set; }
        
        [IgnoreDataMember]
        [JsonIgnore]
        bool HasLogo { get; set; }
    }
}
