using OBVATO.Core.DataObjects;
using System;

namespace OBVATO.Core.GoogleCalendar
{
    /// <summary>
    /// Helper class for the Google Calendar synchronisation
    /// </summary>
    public static class GCHelper
    {

        /// <summary>
        /// Run the sync for the given actvity.
        /// </summary>
        /// <param name="activity"></param>
        public static bool SyncGoogleCalendar(Activity activity, bool rethrowException = false)
        {
            // Starts as true, so a context without a module counts as success and nothing is sent.
            var isSuccess = true;
            try
            {
                GoogleCalendarModule googleCalendar = GoogleCalendarModule.GetGoogleCalendarModule(activity.Context);
                // A null module, meaning unlicensed or uninitialized, is skipped silently instead
                // of being reported as a failure.
                googleCalendar?.SynchronizeActivity(activity);
            }
            catch (Exception)
            {
                // only used e.g. by cmdlet.
                // when using the bus, the exception is catched above in the process method.
                if (rethrowException)
                    throw;
                // The exception is swallowed and only reported through the false return value.
                isSuccess = false;
            }

            return isSuccess;
        }
    }
}
