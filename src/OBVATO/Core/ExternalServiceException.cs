using System;

namespace OBVATO.Core
{
    /// <summary>
    /// Exception used to report an error of an external service.
    /// </summary>
    public class ExternalServiceException : Exception
    {
        /// <summary>
        /// Errors may stay null when the service gives no detail list.
        /// </summary>
        public ExternalServiceException(string message, string[] errors = null) : base(message)
        {
            Errors = errors;
        }

        public string [] Errors { get; set; } 
    }
}
