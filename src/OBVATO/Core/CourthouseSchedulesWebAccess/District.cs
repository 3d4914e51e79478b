/*
 * Data contract for a district as the schedules service sends it. Members without an explicit name
 * serialize under their property names, so renaming these properties changes what is read.
 */
using System.Runtime.Serialization;

namespace OBVATO.Core.CourthouseSchedulesWebAccess
{
    /// <summary>
    /// A judicial district and its courthouse.
    /// </summary>
    [DataContract(Name = "District", Namespace = "http://schemas.datacontract.org/2004/07/JCCourthouseSchedulesWebAccess")]
    public class District
    {
        [DataMember]
        public int Number { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Address { get; set; }

        [DataMember]
        public string Phone { get; set; }

        [DataMember]
        public string PostalCode { get; set; }
    }
}
