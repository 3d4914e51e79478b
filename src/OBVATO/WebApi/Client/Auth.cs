/*
 * Holds a client's token state under the standard OAuth 2.0 field names: access and refresh
 * tokens, token type and an absolute expiry time in milliseconds (UTC ticks divided by ticks per
 * millisecond). The SetData overloads fill it from a JSON token reply, a string dictionary or two
 * plain strings. The JSON and dictionary overloads overwrite a field only when its key has a
 * non-empty value, so a reply without refresh_token keeps the old one. GetData exports the state
 * under the same keys, so it can be fed back into SetData, and Reset clears it.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace OBVATO.WebApi.Client
{
    public class Auth
    {
        public string AccessToken { get; private set; }
        private long ExpiresIn;
        /// <summary>
        /// Absolute expiry in milliseconds, set only when an expires_in value arrives; ExpiresIn
        /// keeps that last lifetime in seconds.
        /// </summary>
        private long ExpireTime;
        private string TokenType;
        public string RefreshToken { get; private set; }

        /// <summary>
        /// Leaves ExpireTime as it was, 0 on a fresh object, so IsTokenAboutToExpire reports true
        /// right away until an expires_in value is set.
        /// </summary>
        public void SetData(string accessToken, string refreshToken)
        {
            TokenType = "bearer";
            AccessToken = accessToken;
            RefreshToken = refreshToken;
        }

        public void SetData(JToken jToken)
        {
            long timeNow = DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond;

            // A missing key makes SelectToken return null, which casts to a null string and is
            // skipped like an empty value.
            if (!string.IsNullOrEmpty((string)jToken.SelectToken("access_token")))
            {
                AccessToken = (string)jToken.SelectToken("access_token");
            }

            if (!string.IsNullOrEmpty((string)jToken.SelectToken("expires_in")))
            {
                ExpiresIn = (long)jToken.SelectToken("expires_in");
                // Example: expires_in 3600 gives ExpireTime = now + 3,600,000 ms.
                ExpireTime = ExpiresIn * 1000 + timeNow;
            }

            if (!string.IsNullOrEmpty((string)jToken.SelectToken("refresh_token")))
            {
                RefreshToken = (string)jToken.SelectToken("refresh_token");
            }

            if (!string.IsNullOrEmpty((string)jToken.SelectToken("token_type")))
            {
                TokenType = (string)jToken.SelectToken("token_type");
            }
        }

        public void SetData(Dictionary<string, string> data)
        {
            long timeNow = DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond;

            if (data.ContainsKey("access_token") && !string.IsNullOrEmpty(data["access_token"]))
            {
                AccessToken = data["access_token"];
            }

            if (data.ContainsKey("expires_in") && !string.IsNullOrEmpty(data["expires_in"]))
            {
                // Convert.ToInt64 throws on a non-numeric value, leaving the fields handled so far
                // already updated.
                ExpiresIn = Convert.ToInt64(data["expires_in"]);
                ExpireTime = ExpiresIn * 1000 + timeNow;
            }

            if (data.ContainsKey("refresh_token") && !string.IsNullOrEmpty(data["refresh_token"]))
            {
                RefreshToken = data["refresh_token"];
            }

            if (data.ContainsKey("token_type") && !string.IsNullOrEmpty(data["token_type"]))
            {
                TokenType = data["token_type"];
            }
        }

        public Dictionary<string, string> GetData()
        {
            Dictionary<string, string> data = new Dictionary<string, string>();
            data["token_type"] = TokenType;
            data["access_token"] = AccessToken;
            // The remaining lifetime in seconds is kept, so reloading this data keeps the
            // original expiry time.
            long timeNow = DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond;
            // Example: 90,500 ms left gives "90" after integer division; a time already past gives
            // a negative number.
            data["expires_in"] = ((ExpireTime - timeNow) / 1000).ToString();
            data["refresh_token"] = RefreshToken;

            return data;
        }

        public void Reset()
        {
            TokenType = "";
            AccessToken = null;
            ExpiresIn = 0;
            ExpireTime = 0;
            RefreshToken = null;
        }

        /// <summary>
        /// Only checks that an access token is present; an expired token still counts as connected.
        /// </summary>
        public bool IsConnected()
        {
            return !string.IsNullOrEmpty(AccessToken);
        }

        public bool IsTokenAboutToExpire()
        {
            long timeNow = DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond;
            long diff = ExpireTime - timeNow;
            long diffInS = diff / 1000;

            // Example: 59,999 ms left gives 59, so true; 60,000 ms gives 60, so false.
            return diffInS < 60;
        }
    }
}
