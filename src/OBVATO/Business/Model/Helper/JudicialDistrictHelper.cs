/*
 * Fetches the courthouse schedules of one judicial district from a SOAP web service and reports
 * when the service last imported its data. The caller's context drives the licensing check and
 * yields the schedule module whose URL and key set up the client. A failed guard returns null, and
 * so does any exception, which is first logged at fatal level.
 */
using OBVATO.Core;
using OBVATO.Core.CourthouseSchedulesWebAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Incorporation;
using OBVATO.Licensing;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Business.Model.Helper
{
    public class JudicialDistrictHelper
    {
        private static Logger m_logger;

        public static List<Schedule> GetCourthousSchedule(string codeDistrict, Context context, out DateTime? lastTimeUpdated)
        {
            // The out parameter must be set before any return, so every null result also leaves it
            // null.
            lastTimeUpdated = null;
            // No context, or a licensing check for this feature that fails, ends the call with no
            // schedules.
            if (context == null || LicensingRights.IsAllowed("FPCE", false, context).Successful == false) return null;
            if (String.IsNullOrEmpty(codeDistrict)) return null;

            CourthouseSchedModule courthouseSchedModule = CourthouseSchedModule.GetCourthouseSchedModule(context);

            try
            {
                // The district code must be numeric: "12" becomes 12, while "abc" throws, is
                // caught below and gives null. The county stays null, so the whole district is
                // requested.
                int? districtCode = Convert.ToInt32(codeDistrict);
                int? countyId = null;

                // These limits sit well above the binding's defaults, so large schedule replies
                // are accepted instead of being rejected as oversized.
                System.ServiceModel.BasicHttpBinding basicHttpBinding = new System.ServiceModel.BasicHttpBinding()
                {
                    MaxBufferPoolSize = 1500000,
                    MaxBufferSize = 1500000,
                    MaxReceivedMessageSize = 1500000
                };

                basicHttpBinding.ReaderQuotas.MaxArrayLength = 656000;
                basicHttpBinding.ReaderQuotas.MaxBytesPerRead = 65600;
                basicHttpBinding.ReaderQuotas.MaxDepth = 32;
                basicHttpBinding.ReaderQuotas.MaxNameTableCharCount = 656000;
                basicHttpBinding.ReaderQuotas.MaxStringContentLength = 656000;

                CourthouseSchedulesWebAccess_1_0Client schedPortType = new CourthouseSchedulesWebAccess_1_0Client(
                    basicHttpBinding,
                    new System.ServiceModel.EndpointAddress(courthouseSchedModule.ServiceURL));

                var schedules = schedPortType.GetSchedules(courthouseSchedModule.ServiceKey, districtCode, countyId);

                lastTimeUpdated = schedules.LastImportDate;
                // The returned array is copied into a new list.
                return schedules.Schedules.ToList();
            }
            catch (Exception e)
            {
                LoggerHelper.Exception(Log, e, Logger.Level.FATAL);
            }

            return null;
        }


        /// <summary>
        /// The logger is created on first use and cached in the static field for later calls.
        /// </summary>
        private static Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("JudicialDistrictHelper");
                }
                return m_logger;
            }
        }

    }
}
