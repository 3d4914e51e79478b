using System;
using System.Collections.Generic;

namespace OBVATO.Core.MultiEntities
{
    /// <summary>
    /// Parameters of a notification job (JSON in the job): its title and message by language and
    /// when it expires (UTC).
    /// </summary>
    public class SendNotificationJobParams
    {
        public DateTime ExpirationTimeStampUtc { get; set; }
        public Dictionary<string, string> Title { get; set; }
        public Dictionary<string, string> Message { get; set; }
    }
}
