// Stand-in for the phone service's client library (its token data): no registry serves it. Written from
// the calls in OBVATO.Core.BusinessConnect.
using System;
using Newtonsoft.Json.Linq;

namespace OBVATO.Core.BusinessConnect
{
    /// <summary>
    /// The OAuth token of the signed-in user. Expire times are milliseconds since 1970 (UTC).
    /// </summary>
    public class Auth
    {
        public string AccessToken { get; set; }
        public long AccessTokenExpiresIn { get; set; }
        public long AccessTokenExpireTime { get; set; }
        public string RefreshToken { get; set; }
        public long RefreshTokenExpiresIn { get; set; }
        public long RefreshTokenExpireTime { get; set; }
        public string TokenType { get; set; }
        public string OwnerId { get; set; }
        public string Scope { get; set; }
        public bool Remember { get; set; }

        /// <summary>
        /// Reads the token answer of the server; the expire times are counted from now.
        /// </summary>
        public void SetData(string json)
        {
            JObject data = JObject.Parse(json);
            long now = Now();
            AccessToken = (string)data["access_token"];
            TokenType = (string)data["token_type"];
            OwnerId = (string)data["owner_id"];
            Scope = (string)data["scope"];
            AccessTokenExpiresIn = (long?)data["expires_in"] ?? 0;
            AccessTokenExpireTime = now + AccessTokenExpiresIn * 1000;
            if (data["refresh_token"] != null)
            {
                RefreshToken = (string)data["refresh_token"];
                RefreshTokenExpiresIn = (long?)data["refresh_token_expires_in"] ?? 0;
                RefreshTokenExpireTime = now + RefreshTokenExpiresIn * 1000;
            }
        }

        public bool AccessTokenValid()
        {
            return !String.IsNullOrEmpty(AccessToken) && AccessTokenExpireTime > Now();
        }

        public bool RefreshTokenValid()
        {
            return !String.IsNullOrEmpty(RefreshToken) && RefreshTokenExpireTime > Now();
        }

        private static long Now()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }
    }
}
