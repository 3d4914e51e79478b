/*
 * Wraps a SignalR hub connection to a "notificationHub" endpoint under the API URL, tagged with an
 * Entity query value, and turns its asynchronous hub calls into blocking ones. The constructor may
 * create an authentication client and log in with the app key, then starts the connection
 * synchronously, so a finished constructor means the connection started or an exception was
 * thrown. When authentication is in use, the hub asks AccessTokenProvider for a bearer token
 * whenever it needs one, and that method reads the token the login stored. RegisterGroup,
 * UnregisterGroup and both InvokeAsync methods first check the Disposed flag, then discard any hub
 * exception and fall back to an empty or default result.
 */
using OBVATO.WebApi.Client;
using System;
using System.IO;
using System.Threading.Tasks;
using OBVATO.AuthenticationApi.Client;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.AspNetCore.Http.Connections;

namespace AlvoBex.Client.APITools
{
    public class PublicSignalRClient : IDisposable
    {
        /// <summary>
        /// Null when no authentication URL was given; the options callback and the login step both
        /// test for that before using it.
        /// </summary>
        AuthenticatioAPIClient m_authenticationClientApi;
        /// <summary>
        /// Built and started once in the constructor; every event registration, group call and
        /// invoke goes through this connection.
        /// </summary>
        HubConnection m_Connection;

        /// <summary>
        /// Example: entity "E1" gives a hub URL ending in notificationHub?Entity=E1, and the same
        /// entity is passed to the API-key login.
        /// </summary>
        public PublicSignalRClient(string authUrl, string apiUrl, string entity, string appKey, string language)
        {
            m_authenticationClientApi = !string.IsNullOrEmpty(authUrl) ? new AuthenticatioAPIClient(authUrl) : null;
            // The options callback reads m_authenticationClientApi, which is assigned on the line
            // above, so the token provider is attached only when an authentication URL was
            // supplied.
            m_Connection = new HubConnectionBuilder().WithUrl(Path.Combine(apiUrl, "notificationHub") + "?Entity=" + entity, options =>
              {
                  if (m_authenticationClientApi != null)
                  {
                      options.AccessTokenProvider = AccessTokenProvider;
                  }
              }).WithAutomaticReconnect().Build();

            // The login runs after Build but before StartAsync, so the first token request can
            // find stored credentials.
            if (m_authenticationClientApi != null)
            {
                m_authenticationClientApi.LoginAPIKey(appKey, entity);
            }

            // Blocks until the hub connection is up; a start failure comes out of Wait as an
            // exception.
            m_Connection.StartAsync().Wait();
        }

        /// <summary>
        /// Set only by Dispose; the group and invoke methods read it to return early after
        /// disposal.
        /// </summary>
        public bool Disposed
        {
            get;
            private set;
        }

        /// <summary>
        /// Runs on a thread-pool task. It yields an empty string while the auth client reports it
        /// is not connected, otherwise the access token from its stored auth info. It is attached
        /// only when the auth client exists, so the field is not null here.
        /// </summary>
        private Task<string> AccessTokenProvider()
        {
            return Task.Run(() =>
             {
                 if (!m_authenticationClientApi.IsConnected())
                 {
                     return string.Empty;
                 }
                 return m_authenticationClientApi.AuthInfo.AccessToken;
             });
        }

        /// <summary>
        /// Not guarded by Disposed. The handler receives the event payload deserialized as T, and
        /// disposing the returned handle removes the handler.
        /// </summary>
        public IDisposable RegisterEvent<T>(string eventName, Action<T> onData)
        {
            return m_Connection.On(eventName, onData);
        }

        /// <summary>
        /// Calls the hub method named by groupFunctionName with a single key and blocks for the
        /// string the hub returns. After disposal, or on any exception, the result is an empty
        /// string, so an empty result covers both cases.
        /// </summary>
        public string RegisterGroup(string groupFunctionName, string key)
        {
            if (Disposed)
            {
                return string.Empty;
            }
            try
            {
                return m_Connection.InvokeAsync<string>(groupFunctionName, key).Result;
            }
            catch
            {
            }
            return string.Empty;
        }

        /// <summary>
        /// Unlike RegisterGroup, the hub method name is fixed as unregisterToGroup. Any error is
        /// discarded.
        /// </summary>
        public void UnregisterGroup(string groupKey)
        {
            if (Disposed)
            {
                return;
            }
            try
            {
                m_Connection.InvokeAsync("unregisterToGroup", groupKey).Wait();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Blocks on .Result and returns the hub's answer synchronously. The switch spreads args
        /// into the fixed-arity overloads for zero to ten arguments. With more than ten, no case
        /// matches and default(T) is returned without calling the hub. An exception also yields
        /// default(T).
        /// </summary>
        public T InvokeAsync<T>(string methodName, params object[] args)
        {
            if (Disposed)
            {
                return default;
            }
            try
            {
                // Example: InvokeAsync<int>("m", 1, 2) has Length 2, so the hub receives args[0]
                // and args[1] as two separate arguments rather than one array.
                switch (args.Length)
                {
                    case 0:
                        return m_Connection.InvokeAsync<T>(methodName).Result;
                    case 1:
                        return m_Connection.InvokeAsync<T>(methodName, args[0]).Result;
                    case 2:
                        return m_Connection.InvokeAsync<T>(methodName, args[0], args[1]).Result;
                    case 3:
                        return m_Connection.InvokeAsync<T>(methodName, args[0], args[1], args[2]).Result;
                    case 4:
                        return m_Connection.InvokeAsync<T>(methodName, args[0], args[1], args[2], args[3]).Result;
                    case 5:
                        return m_Connection.InvokeAsync<T>(methodName, args[0], args[1], args[2], args[3], args[4]).Result;
                    case 6:
                        return m_Connection.InvokeAsync<T>(methodName, args[0], args[1], args[2], args[3], args[4], args[5]).Result;
                    case 7:
                        return m_Connection.InvokeAsync<T>(methodName, args[0], args[1], args[2], args[3], args[4], args[5], args[6]).Result;
                    case 8:
                        return m_Connection.InvokeAsync<T>(methodName, args[0], args[1], args[2], args[3], args[4], args[5], args[6], args[7]).Result;
                    case 9:
                        return m_Connection.InvokeAsync<T>(methodName, args[0], args[1], args[2], args[3], args[4], args[5], args[6], args[7], args[8]).Result;
                    case 10:
                        return m_Connection.InvokeAsync<T>(methodName, args[0], args[1], args[2], args[3], args[4], args[5], args[6], args[7], args[8], args[9]).Result;
                }
            }
            catch
            {
            }
            return default;
        }

        /// <summary>
        /// Variant with no result value, using the same dispatch by argument count. With more than
        /// ten arguments nothing is sent, and errors are discarded.
        /// </summary>
        public void InvokeAsync(string methodName, params object[] args)
        {
            if (Disposed)
            {
                return;
            }
            try
            {
                switch (args.Length)
                {
                    case 0:
                        m_Connection.InvokeAsync(methodName).Wait();
                        break;
                    case 1:
                        m_Connection.InvokeAsync(methodName, args[0]).Wait();
                        break;
                    case 2:
                        m_Connection.InvokeAsync(methodName, args[0], args[1]).Wait();
                        break;
                    case 3:
                        m_Connection.InvokeAsync(methodName, args[0], args[1], args[2]).Wait();
                        break;
                    case 4:
                        m_Connection.InvokeAsync(methodName, args[0], args[1], args[2], args[3]).Wait();
                        break;
                    case 5:
                        m_Connection.InvokeAsync(methodName, args[0], args[1], args[2], args[3], args[4]).Wait();
                        break;
                    case 6:
                        m_Connection.InvokeAsync(methodName, args[0], args[1], args[2], args[3], args[4], args[5]).Wait();
                        break;
                    case 7:
                        m_Connection.InvokeAsync(methodName, args[0], args[1], args[2], args[3], args[4], args[5], args[6]).Wait();
                        break;
                    case 8:
                        m_Connection.InvokeAsync(methodName, args[0], args[1], args[2], args[3], args[4], args[5], args[6], args[7]).Wait();
                        break;
                    case 9:
                        m_Connection.InvokeAsync(methodName, args[0], args[1], args[2], args[3], args[4], args[5], args[6], args[7], args[8]).Wait();
                        break;
                    case 10:
                        m_Connection.InvokeAsync(methodName, args[0], args[1], args[2], args[3], args[4], args[5], args[6], args[7], args[8], args[9]).Wait();
                        break;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Sets Disposed before it starts the connection's asynchronous disposal. The returned task
        /// is not awaited, so teardown may still be running when Dispose returns.
        /// </summary>
        public void Dispose()
        {
            Disposed = true;
            if (m_Connection != null)
            {
                m_Connection.DisposeAsync();
            }
        }
    }
}
