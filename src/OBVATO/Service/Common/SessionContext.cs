/*
 * Plain holder for a session's application, client, session and language identifiers; all of them
 * start as null.
 */
using System;

namespace OBVATO.Service.Common
{
    public class SessionContext
    {
        public string ApplicationId { get; set; }
        public string ClientId { get; set; }
        public string SessionId { get; set; }
        public string Language { get; set; }

        public SessionContext()
        {
        }
    }
}
