using System.Runtime.Serialization;

namespace OBVATO.Core.CourthouseSchedulesWebAccess
{
    /// <summary>
    /// The schedule of a court of a judicial district.
    /// </summary>
    [DataContract(Name = "Schedule", Namespace = "http://schemas.datacontract.org/2004/07/JCCourthouseSchedulesWebAccess")]
    public class Schedule
    {
        [DataMember]
        public Court Court { get; set; }

        [DataMember]
        public District District { get; set; }

        [DataMember]
        public string Description { get; set; }
    }
}
