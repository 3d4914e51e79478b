namespace OBVATO.Core.CAIJ.CAIBrataBexs
{
    using System.Runtime.Serialization;

    /// <summary>
    /// The services and versions answered by IServiceVersion.GetServiceVersions.
    /// Data contract of the CAIJ service (outside code), written from its callers.
    /// </summary>
    [DataContract(Name = "VersionsList", Namespace = "http://webservices.caij.qc.ca/Public/eLOIS")]
    public class VersionsList
    {
        [DataMember]
        public VersionItem[] VersionItems { get; set; }
    }
}
