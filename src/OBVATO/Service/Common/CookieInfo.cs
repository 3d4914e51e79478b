/*
 * Keeps cookie name/value pairs in a concurrent dictionary and turns them to and from a
 * comma-separated "name=value" string. FromString merges parsed pairs into whatever is already
 * stored and does not clear it first. ToString writes every stored pair back out. The four named
 * properties read and write fixed keys in that same dictionary, and a key that has never been set
 * reads back as null.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace OBVATO.Service.Common
{
    public class CookieInfo
    {
        const string c_applicationId = "ApplicationId";
        const string c_clientId = "ClientId";
        const string c_sessionId = "SessionId";
        const string c_clientLanguage = "ClientLanguage";

        // Key : Cookie name
        // Key value : cookie value
        ConcurrentDictionary<string, string> m_cookies;

        public CookieInfo()
        {
            m_cookies = new ConcurrentDictionary<string, string>();
        }

        /// <summary>
        /// Returns false only for null or empty input. Any other string returns true, even when no
        /// pair could be parsed from it.
        /// </summary>
        public bool FromString(string cookieString)
        {
            if (string.IsNullOrEmpty(cookieString))
                return false;

            var cookies = cookieString.Split(',');
            foreach (var cookie in cookies)
            {
               var keyValue = cookie.Split('=');
               // A piece with no '=' is skipped silently, and so is one with more than one '='.
               // For example, "a=b=c" splits into three parts and is dropped. A value written
               // through a setter that contains ',' or '=' will therefore not parse back.
               if (keyValue.Length == 2)
                {
                    // A repeated name overwrites the earlier value. Nothing is trimmed, so "a=1,
                    // b=2" stores the key " b" with its leading space.
                    m_cookies[keyValue[0]] = keyValue[1];
                }
            }
            return true;
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();

            // ConcurrentDictionary defines no enumeration order, so the pairs may come out in a
            // different order than they were parsed.
            foreach (var cookie in m_cookies)
            {
                if (builder.Length > 0)
                    builder.Append(",");
                builder.AppendFormat("{0}={1}", cookie.Key, cookie.Value);
            }

            return builder.ToString();
        }

        public string ApplicationId
        {
            get { return GetValue(c_applicationId); }
            set { m_cookies[c_applicationId] = value; }
        }

        public string ClientId
        {
            get { return GetValue(c_clientId); }
            set { m_cookies[c_clientId] = value; }
        }

        public string SessionId
        {
            get { return GetValue(c_sessionId); }
            set { m_cookies[c_sessionId] = value; }
        }

        public string ClientLanguage
        {
            get { return GetValue(c_clientLanguage); }
            set { m_cookies[c_clientLanguage] = value; }
        }

        private string GetValue(string key)
        {
            string value = null;
            // When the key is absent, TryGetValue leaves value as null, and null is what the
            // caller gets.
            m_cookies.TryGetValue(key, out value);
            return value;
        }
    }
}
