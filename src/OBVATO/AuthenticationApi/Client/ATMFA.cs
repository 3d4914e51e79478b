/*
 * Multi-factor authentication calls scoped to an entity. Each one puts the entity key into a route
 * template, sends a GET or a JSON POST through the AuthenticatioAPIClient, and deserializes the
 * reply. None of these methods catch exceptions, so network or parsing failures reach the caller,
 * and only a disconnected client gives null. Two members are marked obsolete.
 */
using OBVATO.WebApi.Client;
using Newtonsoft.Json;
using System;

namespace OBVATO.AuthenticationApi.Client
{
    public class ATMFA
    {
        #region URLs
        /// <summary>
        /// Each {0} takes the entity key, e.g. "E1" gives "api/mfa/entity/E1/validate".
        /// </summary>
        public const string c_ValidateEntityMFAURL = "api/mfa/entity/{0}/validate";
        public const string c_GetEntityMFAUserDevicesURL = "api/mfa/entity/{0}/user-devices";
        public const string c_RegisterEntityMFADeviceURL = "api/mfa/entity/{0}/register-device";
        public const string c_AuthenticateEntityMFAURL = "api/mfa/entity/{0}/authenticate";
        public const string c_ValidateEntityOTPURL = "api/mfa/entity/{0}/validate-otp";
        #endregion

        #region ValidateEntityMFA

        /// <summary>
        /// Sends a GET to the validate route; returns null without any request when disconnected.
        /// </summary>
        public static ValidateEntityMFAViewModel ValidateEntityMFA(AuthenticatioAPIClient api, string entityKey)
        {
            ValidateEntityMFAViewModel res = null;
            if (api.IsConnected())
            {
                Request request = new Request(string.Format(c_ValidateEntityMFAURL, entityKey));
                res = JsonConvert.DeserializeObject<ValidateEntityMFAViewModel>(api.Get(request).Body);
            }

            return res;
        }
        #endregion

        #region GetEntityMFAUserDevices
        /// <summary>
        /// Returns PingID.Device records read straight from the response body.
        /// </summary>
        [Obsolete("No longer used")]
        public static PingID.Device[] GetEntityMFAUserDevices(AuthenticatioAPIClient api, string entityKey)
        {
            PingID.Device[] res = null;
            if (api.IsConnected())
            {
                Request request = new Request(string.Format(c_GetEntityMFAUserDevicesURL, entityKey));
                res = JsonConvert.DeserializeObject<PingID.Device[]>(api.Get(request).Body);
            }

            return res;
        }
        #endregion

        #region AuthenticateEntityMFA

        /// <summary>
        /// Older overload that POSTs the form as JSON to the authenticate route. The replacement
        /// named in the attribute sends a GET with no body to the same route.
        /// </summary>
        [Obsolete("AuthenticateEntityMFA(AuthenticatioAPIClient api, string entityKey, AuthenticateViewModel form) is deprecated, please use AuthenticateEntityMFA(AuthenticatioAPIClient api, string entityKey) instead.")]
        public static AuthenticationResultViewModel AuthenticateEntityMFA(AuthenticatioAPIClient api, string entityKey, AuthenticateViewModel form)
        {
            AuthenticationResultViewModel res = null;
            if (api.IsConnected())
            {
                JsonRequest request = new JsonRequest(string.Format(c_AuthenticateEntityMFAURL, entityKey), JsonConvert.SerializeObject(form));
                res = JsonConvert.DeserializeObject<AuthenticationResultViewModel>(api.Post(request).Body);
            }

            return res;
        }

        /// <summary>
        /// Sends a GET to the same route as the obsolete POST overload; the two differ only by HTTP
        /// method and body.
        /// </summary>
        public static AuthenticationResultViewModel AuthenticateEntityMFA(AuthenticatioAPIClient api, string entityKey)
        {
            AuthenticationResultViewModel res = null;
            if (api.IsConnected())
            {
                Request request = new Request(string.Format(c_AuthenticateEntityMFAURL, entityKey));
                res = JsonConvert.DeserializeObject<AuthenticationResultViewModel>(api.Get(request).Body);
            }

            return res;
        }
        #endregion

        #region ValidateEntityOTP
        /// <summary>
        /// POSTs the OTP form as JSON and returns the server's authentication result; exceptions
        /// reach the caller.
        /// </summary>
        public static AuthenticationResultViewModel ValidateEntityOTP(AuthenticatioAPIClient api, string entityKey, ValidateOTPViewModel form)
        {
            AuthenticationResultViewModel res = null;
            if (api.IsConnected())
            {
                JsonRequest request = new JsonRequest(string.Format(c_ValidateEntityOTPURL, entityKey), JsonConvert.SerializeObject(form));
                res = JsonConvert.DeserializeObject<AuthenticationResultViewModel>(api.Post(request).Body);
            }

            return res;
        }
        #endregion
    }
}
