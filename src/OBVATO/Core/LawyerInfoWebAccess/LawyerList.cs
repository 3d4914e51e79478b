using System.Runtime.Serialization;

namespace OBVATO.Core.LawyerInfoWebAccess
{
    /// <summary>
    /// The answer of a lawyer search: the status and the lawyers found.
    /// </summary>
    [DataContract(Name = "LawyerList", Namespace = "http://schemas.datacontract.org/2004/07/LawyerInfoWebAccess")]
    public class LawyerList
    {
        [DataMember] public Status Status { get; set; }
        [DataMember] public Lawyer[] Lawyers { get; set; }
    }
}
