using System;
using System.Runtime.Serialization;

namespace OBVATO.Licensing.LicensingSvc
{
    /// <summary>
    /// A downloadable template library: where it is, the licence code it needs, its version and the
    /// range of product versions it works with. Type holds a TemplateLibraryType value.
    /// Data contract of the licensing web service (outside code), written from its callers.
    /// </summary>
    [DataContract(Name = "DCTemplateLibrary", Namespace = "http://schemas.datacontract.org/2004/07/OBVATO.Web")]
    public class DCTemplateLibrary
    {
        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string License { get; set; }

        [DataMember]
        public Version Version { get; set; }

        [DataMember]
        public int Type { get; set; }

        [DataMember]
        public string Url { get; set; }

        [DataMember]
        public string RelativePath { get; set; }

        [DataMember]
        public string MinProductVersion { get; set; }

        [DataMember]
        public string MaxProductVersion { get; set; }
    }
}
