/*
 * Data contract for a court in the courthouse schedules service: its number and name, under the
 * service's contract name and namespace.
 */
using System.Runtime.Serialization;

namespace OBVATO.Core.CourthouseSchedulesWebAccess
{
    [DataContract(Name = "Court", Namespace = "http://schemas.datacontract.org/2004/07/JCCourthouseSchedulesWebAccess")]
    public class Court
    {
        [DataMember]
        public int Number { get; set; }

        [DataMember]
        public string Name { get; set; }
    }
}
