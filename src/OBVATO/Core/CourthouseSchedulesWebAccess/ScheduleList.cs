using System;
using System.Runtime.Serialization;

namespace OBVATO.Core.CourthouseSchedulesWebAccess
{
    /// <summary>
    /// The answer of the courthouse schedules service: the schedules of a district and the date of
    /// their last import.
    /// </summary>
    [DataContract(Name = "ScheduleList", Namespace = "http://schemas.datacontract.org/2004/07/JCCourthouseSchedulesWebAccess")]
    public class ScheduleList
    {
        [DataMember]
        public Status Status { get; set; }

        [DataMember]
        public DateTime? LastImportDate { get; set; }

        [DataMember]
        public Schedule[] Schedules { get; set; }
    }
}
