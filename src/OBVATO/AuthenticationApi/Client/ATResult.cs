/*
 * Small response shapes read by ATEntity's upgrade check, update-status query and can-run-updates
 * calls.
 */
using Newtonsoft.Json;

namespace OBVATO.AuthenticationApi.Client
{
    public class CanUpgradeResult
    {
        public bool CanUpgrade { get; set; }
        public string Message { get; set; }
    }

    public class UpdateStatusModel
    {
        public string Message { get; set; }
    }

    public class CanRunUpdatesModel 
    {
        public bool CanRunUpdates { get; set; }
    }
}
