using System;
using System.Runtime.CompilerServices;

namespace OBVATO.AuthenticationApi.Client.PingID
{
    public class PingIDException : Exception
    {
        /// <summary>
        /// error must not be null, because error.Message is read before Error is set.
        /// </summary>
        public PingIDException(PingIDError error) : base(error.Message)
        {
            Error = error;
        }

        public PingIDError Error { get; set; }
    }

    /// <summary>
    /// Error returned by the multi-factor service: a PingIDErrorTopLevelCodes code, its message and
    /// the detail-level errors (PingIDErrorDetailLevelCodes) behind it.
    /// </summary>
    public class PingIDError
    {
        public string Code { get; set; }
        public string Message { get; set; }
        public System.Collections.Generic.List<PingIDErrorDetails> Details { get; set; }
    }

    public class PingIDErrorDetails
    {
        public string Code { get; set; }
        public string Message { get; set; }
        public string Target { get; set; }

    }
}
