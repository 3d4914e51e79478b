/*
 * Typed WCF client of the courthouse schedules service, built from a binding and endpoint address
 * given by the caller. Both calls hand their arguments unchanged to the channel: one waits for the
 * ScheduleList and one returns it as a task. Null district and court numbers are passed through as
 * they are.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading.Tasks;

namespace OBVATO.Core.CourthouseSchedulesWebAccess
{
    /// <summary>
    /// Client of the courthouse schedules service (ICourthouseSchedulesWebAccess_1_0) at the given
    /// address.
    /// </summary>
    public class CourthouseSchedulesWebAccess_1_0Client : ClientBase<ICourthouseSchedulesWebAccess_1_0>, ICourthouseSchedulesWebAccess_1_0
    {
        public CourthouseSchedulesWebAccess_1_0Client(Binding binding, EndpointAddress remoteAddress)
            : base(binding, remoteAddress)
        {
        }

        public ScheduleList GetSchedules(string applicationID, int? districtNumber, int? courtNumber)
        {
            return Channel.GetSchedules(applicationID, districtNumber, courtNumber);
        }

        public Task<ScheduleList> GetSchedulesAsync(string applicationID, int? districtNumber, int? courtNumber)
        {
            return Channel.GetSchedulesAsync(applicationID, districtNumber, courtNumber);
        }
    }
}
