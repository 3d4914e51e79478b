/*
 * Plain data classes for a downloadable template: its name and version, plus a URL and license
 * string, mapped to lowercase JSON keys through Newtonsoft attributes.
 */
using System;
using System.Xml.Serialization;
using System.IO.Compression;


using Newtonsoft.Json;

using OBVATO.Core.DataObjects;

namespace OBVATO.Licensing
{
    public class TemplateInfo
    {
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "version")]
        public string Version { get; set; }

        public TemplateInfo()
        {
        }
    }

    public class RemoteTemplateData
    {
        public RemoteTemplateData()
        {
            // Info starts non-null so callers can set Name and Version directly; lacking
            // JsonProperty, it serializes under the key Info.
            Info = new TemplateInfo();
        }
        public TemplateInfo Info { get; set; }


        [JsonProperty(PropertyName = "url")]
        public string Url { get; set; }

        [JsonProperty(PropertyName = "license")]
        public string License { get; set; }
    }
}
