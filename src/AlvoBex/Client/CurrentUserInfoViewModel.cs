/*
 * Snapshot of the signed-in user sent to the client: names and ids, rights, locale and number
 * formats, session and notification settings, and assorted feature flags. Rights, date formats and
 * core-module settings are nested as whole objects rather than flattened into this class.
 */
using System.Collections.Generic;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Utils;
using OBVATO.Utilities.Extensions;

namespace AlvoBex.Client
{
    public class CurrentUserInfoViewModel
    {
        public string UserName { get; set; }

        public int ActorId { get; set; }

        public int EmployeeId { get; set; }

        public RightsViewModel Rights { get; set; }

        public string K { get; set; }

        public bool PasswordExpired { get; set; }

        public bool IsMultiEntity { get; set; }

        /// <summary>
        /// Private setter: other code can read the token, but only this class can assign it.
        /// </summary>
        public string ContextToken { get; private set; }

        public bool IncorpoIsDevMode { get; set; }

        public string IntercomAppId { get; set; }

        public string JoyRideDepositUrl { get; set; }
        
        /// <summary>
        /// A list rather than an array, so entries can be appended in place; null until set.
        /// </summary>
        public List<string> JoyRideSequenceSkipped { get; set; }

        public string Email { get; set; }

        public string LanguageCode { get; set; }

        public string ActorTitle { get; set; }

        public DateFormatsViewModel DateFormats { get; set; }

        public string DecimalSeparator { get; set; }

        public AmountNumberGrouping AmountNumberGrouping { get; set; }

        public TimeUnits TimeQuantityFormat { get; set; }

        public RestrictionLevel Restriction { get; set; }

        public string InfoBureauName { get; set; }

        public bool AskUploadDocumentWarning { get; set; }

        public int EntityTimeout { get; set; }

        public string[] Parents { get; set; }

        public CoreModuleViewModel CoreModule { get; set; }

        public bool IsSupport { get; set; }

        public bool IsMultiBureau { get; set; }

        public int NotificationDelay { get; set; }
    }

}
