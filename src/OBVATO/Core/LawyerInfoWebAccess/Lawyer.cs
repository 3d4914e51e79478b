/*
 * Defines the data contract through which a lawyer record from the lawyer information service is
 * deserialized, with one member for each field the service sends.
 */
using System.Runtime.Serialization;

namespace OBVATO.Core.LawyerInfoWebAccess
{
    /// <summary>
    /// A lawyer of the bar's directory, as the lawyer information service returns it.
    /// </summary>
    [DataContract(Name = "Lawyer", Namespace = "http://schemas.datacontract.org/2004/07/LawyerInfoWebAccess")]
    public class Lawyer
    {
        /// <summary>
        /// No DataMember sets a Name, so each property name is also the element name on the wire.
        /// Renaming a property such as CompagnyName changes which element it reads, and the
        /// contract's name and namespace must likewise match the service's.
        /// </summary>
        [DataMember] public int Id { get; set; }
        [DataMember] public string FirstName { get; set; }
        [DataMember] public string LastName { get; set; }
        [DataMember] public string Sex { get; set; }
        [DataMember] public int Section { get; set; }
        [DataMember] public int StartYear { get; set; }
        [DataMember] public string CompagnyName { get; set; }
        [DataMember] public string Address1 { get; set; }
        [DataMember] public string Address2 { get; set; }
        [DataMember] public string City { get; set; }
        [DataMember] public string PostalCode { get; set; }
        [DataMember] public string Phone { get; set; }
        [DataMember] public string Fax { get; set; }
        [DataMember] public string Email { get; set; }
        [DataMember] public bool IsCivilMediator { get; set; }
        [DataMember] public bool IsFamilyMediator { get; set; }
        [DataMember] public bool IsSmallClaimMediator { get; set; }
    }
}
