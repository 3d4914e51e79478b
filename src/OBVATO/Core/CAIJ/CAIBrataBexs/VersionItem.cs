namespace OBVATO.Core.CAIJ.CAIBrataBexs
{
    using System.Runtime.Serialization;

    /// <summary>
    /// One service published by the CAIJ web services: its name ("namespace.Article"...), its
    /// version and its address.
    /// Data contract of the CAIJ service (outside code), written from its callers.
    /// </summary>
    [DataContract(Name = "VersionItem", Namespace = "http://webservices.caij.qc.ca/Public/eLOIS")]
    public class VersionItem
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Version { get; set; }

        [DataMember]
        public string Url { get; set; }
    }
}
