/*
 * Exception raised for a non-success HTTP response; it keeps both the message and the ApiResponse
 * that caused it, so callers can inspect the status and body.
 */
using System;

namespace OBVATO.WebApi.Client
{
    public class ApiException : Exception
    {
        public ApiException(string message, ApiResponse response)
            : base(message)
        {
            this.Response = response;
        }

        #region Properties
        public ApiResponse Response { get; private set; }
        #endregion
    }
}
