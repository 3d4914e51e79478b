/*
 * Carries an ApiResponse to handlers of a failed-call event, exposing it through a read-only
 * Response property.
 */
using System;

namespace OBVATO.WebApi.Client
{
    public class ApiEventArgs : EventArgs
    {
        public ApiEventArgs(ApiResponse response)
        {
            Response = response;
        }

        #region Properties
        public ApiResponse Response { get; private set; }
        #endregion
    }
}
