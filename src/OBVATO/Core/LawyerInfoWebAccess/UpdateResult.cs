using System.Runtime.Serialization;

namespace OBVATO.Core.LawyerInfoWebAccess
{
    /// <summary>
    /// The answer of the end of a directory update: its status and the number of lawyers updated.
    /// </summary>
    [DataContract(Name = "UpdateResult", Namespace = "http://schemas.datacontract.org/2004/07/LawyerInfoWebAccess")]
    public class UpdateResult
    {
        [DataMember] public Status Status { get; set; }
        [DataMember] public int UpdatedCount { get; set; }
        [DataMember] public string Message { get; set; }
    }
}
