/*
 * Wraps calls to a remote licensing web service over WCF and turns each reply into a plain value
 * for the caller. Every public method builds a binding from Url, opens a new LicensingClient,
 * sends it a DCAuthentification that carries the executing assembly's GUID, and usually also sends
 * the Version string. Each method returns null or an empty default when the call fails: it logs
 * faults as warnings and logs all other exceptions through LoggerHelper. Between calls the class
 * keeps only the URL, a cached version string and a lazily created logger. GetDataFromServer also
 * maps the service's package data into LicensingData1_0 modules.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.ServiceModel.Channels;
using OBVATO.Licensing.LicensingSvc;
using OBVATO.Utilities.Logging;
using OBVATO.Core.Licensing.DataObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Utils;


namespace OBVATO.Licensing
{
    /// <summary>
    /// Keeps no connection open between calls, so each method is independent and can be called in
    /// any order once Url is set.
    /// </summary>
    public class LicensingSvcHelper
    {
        
        /// <summary>
        /// Caps one reply at 524,288 bytes; a larger reply makes the client call throw, and the
        /// caller's general catch logs that and returns its default.
        /// </summary>
        private const int c_MaxReceivedMessageSize = 1024 * 128 * 4;

        /// <summary>
        /// Read by CreateBinding and by every client creation, so a new value takes effect on the
        /// next call.
        /// </summary>
        private string m_url;
        /// <summary>
        /// Cached after the first lookup that yields a version; while it stays null or empty, each
        /// read of Version repeats the database lookup.
        /// </summary>
        private string m_version;
        private Logger m_logger;

        /// <summary>
        /// Only stores its arguments; no network or database access happens until a method is
        /// called.
        /// </summary>
        public LicensingSvcHelper(string serverUrl, Context context)
        {
            Context = context;
            Url = serverUrl;
        }

        public Context Context { get; set; }

        /// <summary>
        /// Returns null when the call fails or the service sends no data; on success the result
        /// holds one module for each item of each package, and activate is passed to the service
        /// unchanged.
        /// </summary>
        public LicensingData1_0 GetDataFromServer(string clientNo, string password, string productKey, bool activate)
        {
            LicensingData1_0 data = null;
            using (LoggerHelper.CreateMethodLogger(Log, "GetDataFromServer"))
            {
                try
                {
                    DCAuthentification auth = new DCAuthentification();
                    auth.LoginName = clientNo;
                    auth.Password = password;
                    // Index [0] needs a GuidAttribute on the executing assembly; without one this
                    // throws, the general catch logs it, and the method returns null.
                    GuidAttribute guidAttr = (GuidAttribute)Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(GuidAttribute), true)[0];
                    auth.ApplicationID = guidAttr.Value;

                    Binding binding = CreateBinding();

                    // The using block disposes the client even when the service call throws.
                    using (LicensingClient client = new LicensingClient(binding, new EndpointAddress(Url)))
                    {
                        client.Open();
                        // Reading Version here can trigger the database lookup on first use.
                        DCLicensingData ldata = client.GetLicensing(auth, productKey, Version, activate);

                        if (ldata != null)
                        {
                            data = LoadDataFromServerInfo(ldata);
                        }
                    }
                }
                catch (FaultException ex)
                {
                    // The warning text is the exception's type name and message, plus the fault
                    // code name when the server supplied one.
                    string strInfo = String.Format("{0}\n\r\t{1}", ex.GetType().Name, ex.Message);
                    if (ex.Code != null && !string.IsNullOrEmpty(ex.Code.Name))
                        strInfo += Environment.NewLine + "FaultException.Code = " + ex.Code.Name;
                    Log.Warn(strInfo);
                }
                catch (Exception ex)
                {
                    // Any other failure, such as an unreachable endpoint or a timeout, is logged
                    // and swallowed, leaving data null.
                    LoggerHelper.Exception(Log, ex);
                }
            }

            return data;
        }

        /// <summary>
        /// Sends an empty login name and only the password; it returns an empty string when the
        /// call fails.
        /// </summary>
        public string GetLegacyFromServer(string password)
        {
            string data = "";
            using (LoggerHelper.CreateMethodLogger(Log, "GetDataFromServer"))
            {
                try
                {
                    DCAuthentification auth = new DCAuthentification();
                    auth.LoginName = "";
                    auth.Password = password;
                    GuidAttribute guidAttr = (GuidAttribute)Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(GuidAttribute), true)[0];
                    auth.ApplicationID = guidAttr.Value;

                    Binding binding = CreateBinding();

                    using (LicensingClient client = new LicensingClient(binding, new EndpointAddress(Url)))
                    {
                        client.Open();
                        data = client.GetLegacyData(auth);
                    }
                }
                catch (FaultException ex)
                {
                    string strInfo = String.Format("{0}\n\r\t{1}", ex.GetType().Name, ex.Message);
                    if (ex.Code != null && !string.IsNullOrEmpty(ex.Code.Name))
                        strInfo += Environment.NewLine + "FaultException.Code = " + ex.Code.Name;
                    Log.Warn(strInfo);
                }
                catch (Exception ex)
                {
                    LoggerHelper.Exception(Log, ex);
                }
            }

            return data;
        }

        /// <summary>
        /// Returns String.Empty on failure; otherwise it returns whatever string the service sends
        /// for this product key and version.
        /// </summary>
        public string GetUpdateUrl(string clientNo, string password, string productKey)
        {
            string strUrl = String.Empty;
            using (LoggerHelper.CreateMethodLogger(Log, "GetUpdateUrl"))
            {
                try
                {
                    DCAuthentification auth = new DCAuthentification();
                    auth.LoginName = clientNo;
                    auth.Password = password;
                    GuidAttribute guidAttr = (GuidAttribute)Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(GuidAttribute), true)[0];
                    auth.ApplicationID = guidAttr.Value;

                    Binding binding = CreateBinding();

                    using (LicensingClient client = new LicensingClient(binding, new EndpointAddress(Url)))
                    {
                        client.Open();
                        strUrl = client.GetUpdateFileUrl(auth, productKey, Version);
                    }
                }
                catch (FaultException ex)
                {
                    string strInfo = String.Format("{0}\n\r\t{1}", ex.GetType().Name, ex.Message);
                    if (ex.Code != null && !String.IsNullOrEmpty(ex.Code.Name))
                        strInfo = strInfo + System.Environment.NewLine + "FaultException.Code = " + ex.Code.Name;
                    Log.Warn(strInfo);
                }
                catch (Exception ex)
                {
                    LoggerHelper.Exception(Log, ex);
                }
            }

            return strUrl;
        }

        /// <summary>
        /// Builds credentials with CreateAuthentication, the same way the earlier methods build
        /// them inline; the library type is sent as its int value.
        /// </summary>
        public DCTemplateLibraryData GetLibraryData(string clientNo, string password, string productKey, TemplateLibraryType type)
        {
            DCTemplateLibraryData libdata = null;
            using (LoggerHelper.CreateMethodLogger(Log, "GetLibrarieUrls"))
            {
                try
                {
                    DCAuthentification auth = CreateAuthentication(clientNo, password);

                    Binding binding = CreateBinding();

                    using (LicensingClient client = new LicensingClient(binding, new EndpointAddress(Url)))
                    {
                        client.Open();
                        libdata = client.GetTemplateLibraries(auth, (int)type, productKey, Version);
                    }
                }
                catch (FaultException ex)
                {
                    string strInfo = String.Format("{0}\n\r\t{1}", ex.GetType().Name, ex.Message);
                    if (ex.Code != null && !String.IsNullOrEmpty(ex.Code.Name))
                        strInfo = strInfo + System.Environment.NewLine + "FaultException.Code = " + ex.Code.Name;
                    Log.Warn(strInfo);
                }
                catch (Exception ex)
                {
                    LoggerHelper.Exception(Log, ex);
                }
            }

            return libdata;
        }

        /// <summary>
        /// Gets the server time or null if the service is unavailable.
        /// </summary>
        public DateTime? GetServerTime()
        {
            DateTime? serverTime = null;
            using (LoggerHelper.CreateMethodLogger(Log, "GetServerTime"))
            {
                try
                {
                    Binding binding = CreateBinding();

                    using (LicensingClient client = new LicensingClient(binding, new EndpointAddress(Url)))
                    {
                        client.Open();
                        // No credentials are sent for this call, so it only needs a reachable Url.
                        serverTime = client.GetServerTime();
                    }
                }
                catch (FaultException ex)
                {
                    string strInfo = String.Format("{0}\n\r\t{1}", ex.GetType().Name, ex.Message);
                    if (ex.Code != null && !String.IsNullOrEmpty(ex.Code.Name))
                        strInfo = strInfo + System.Environment.NewLine + "FaultException.Code = " + ex.Code.Name;
                    Log.Warn(strInfo);
                }
                catch (Exception ex)
                {
                    LoggerHelper.Exception(Log, ex);
                }
            }

            return serverTime;

        }


        /// <summary>
        /// Anonymous like GetServerTime; returns null on any failure, so a null here does not
        /// distinguish an unreachable service from a missing value.
        /// </summary>
        public TimeSpan? GetTempPasswordLifeSpan()
        {
            TimeSpan? lifespan = null;
            using (LoggerHelper.CreateMethodLogger(Log, "GetTempPasswordLifeSpan"))
            {
                try
                {
                    Binding binding = CreateBinding();

                    using (LicensingClient client = new LicensingClient(binding, new EndpointAddress(Url)))
                    {
                        client.Open();
                        lifespan = client.GetTempPasswordLifeSpan();
                    }
                }
                catch (FaultException ex)
                {
                    string strInfo = String.Format("{0}\n\r\t{1}", ex.GetType().Name, ex.Message);
                    if (ex.Code != null && !String.IsNullOrEmpty(ex.Code.Name))
                        strInfo = strInfo + System.Environment.NewLine + "FaultException.Code = " + ex.Code.Name;
                    Log.Warn(strInfo);
                }
                catch (Exception ex)
                {
                    LoggerHelper.Exception(Log, ex);
                }
            }

            return lifespan;

        }

     

        /// <summary>
        /// Returns an array of DCLicensingItemDescription or null.
        /// </summary>
        public DCLicensingItemDescription[] GetAccessTypes(string clientNo, string password)
        {
            // CallService supplies the open client and the credentials and turns any failure into
            // null; ToArray copies the service's collection into a new array.
            return CallService(clientNo, password, (client, auth) =>
            {
                return client.GetAccessTypes(auth).ToArray();
            });


        }


        public string Url
        {
            get { return m_url; }
            set { m_url = value; }
        }

        public string Version
        {
            get 
            {
                if (String.IsNullOrEmpty(m_version))
                {
                    Version version = JCVersionHelper.GetDatabaseVersion(Context);

                    if (version != null)
                    {
                        m_version = version.ToString();
                    }
                }
                return m_version; 
            }
            set
            {
                m_version = value;
            }
        }

        /// <summary>
        /// Never returns null: an info of null yields a LicensingData1_0 with no modules added.
        /// </summary>
        private LicensingData1_0 LoadDataFromServerInfo(DCLicensingData info)
        {
            LicensingData1_0 data = new LicensingData1_0();
            if (info != null)
            {
                foreach (DCLicensingPackage srvPkg in info.Packages)
                {
                    LicensingMode1_0 mode;
                    // A null or unrecognised package type falls to default and is treated the same
                    // as "Service".
                    switch (srvPkg.PackageType)
                    {
                        case "Buy":
                            mode = LicensingMode1_0.Buy;
                            break;
                        case "Rent":
                            mode = LicensingMode1_0.Rent;
                            break;
                        case "Service":
                            mode = LicensingMode1_0.Service;
                            break;
                        case "Demo":
                            mode = LicensingMode1_0.Demo;
                            break;
                        default:
                            mode = LicensingMode1_0.Service;
                            break;
                    }

                    // Every item inherits its package's mode, start and expiration, so the same
                    // code in two packages yields two modules with different terms.
                    foreach (DCLicensingItem srvModule in srvPkg.Data)
                    {
                        LicensedModule1_0 module = new LicensedModule1_0();
                        module.Code = srvModule.Code;

                        //get module description
                        DCLicensingItemDescription desc = info.Descriptions
                            .Where(x => x.Code == srvModule.Code)
                            .FirstOrDefault();

                        // FirstOrDefault above takes the first description when several share a
                        // code; when none matches, both the English and French descriptions fall
                        // back to the code itself.
                        if (desc != null)
                        {
                            module.DescEn = desc.Description_English;
                            module.DescFr = desc.Description_French;
                        }
                        else
                        {
                            module.DescEn = srvModule.Code;
                            module.DescFr = srvModule.Code;
                        }

                        module.Expiration = srvPkg.Expiration;
                        module.Start = srvPkg.Start;
                        module.Mode = mode;
                        // Count comes from the item, not the package, so each module keeps its own
                        // quantity.
                        module.Count = srvModule.Count;

                        data.Modules.Add(module);
                    }
                }
            }

            return data;
        }

        /// <summary>
        /// Shared by GetLibraryData and CallService; it has the same Index [0] requirement on
        /// GuidAttribute as the inline versions.
        /// </summary>
        private DCAuthentification CreateAuthentication(string clientNo, string password)
        {
            DCAuthentification auth = new DCAuthentification();
            auth.LoginName = clientNo;
            auth.Password = password;
            GuidAttribute guidAttr = (GuidAttribute)Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(GuidAttribute), true)[0];

            auth.ApplicationID = guidAttr.Value;
            return auth;
        }

        /// <summary>
        /// Built fresh for every call because the security mode depends on the current Url.
        /// </summary>
        private Binding CreateBinding()
        {
            WSHttpBinding result = new WSHttpBinding();

            result.Security.Mode = (Url.ToString().StartsWith("https://") ? SecurityMode.Transport : SecurityMode.None);
            // No client credentials at the transport or message level; identity travels only in
            // the DCAuthentification passed to each operation.
            result.Security.Transport.ClientCredentialType = HttpClientCredentialType.None;
            result.Security.Message.ClientCredentialType = MessageCredentialType.None;

            // Quota increased to 512KB
            result.MaxReceivedMessageSize = c_MaxReceivedMessageSize;

            return result;
        }

        /// <summary>
        /// Generic form of the open, call, dispose and log pattern: the delegate receives an opened
        /// client and the credentials, and any exception leaves default(T), which is null for
        /// reference types.
        /// </summary>
        private T CallService<T>(string clientNo, string password, Func<LicensingClient, DCAuthentification, T> service)
        {
            T result = default(T);
            using (MethodLogger logger = LoggerHelper.CreateMethodLogger(Log, "CallService"))
            {
                try
                {
                    DCAuthentification auth = CreateAuthentication(clientNo, password);
                    Binding binding = CreateBinding();

                    using (LicensingClient client = new LicensingClient(binding, new EndpointAddress(Url)))
                    {
                        client.Open();
                        result = service(client, auth);
                    }
                }
                catch (FaultException ex)
                {
                    string strInfo = String.Format("{0}\n\r\t{1}", ex.GetType().Name, ex.Message);
                    if (ex.Code != null && !String.IsNullOrEmpty(ex.Code.Name))
                        strInfo = strInfo + System.Environment.NewLine + "FaultException.Code = " + ex.Code.Name;
                    // Warns through the method logger created for this call rather than through
                    // Log directly.
                    logger.Warn(strInfo);
                }
                catch (Exception ex)
                {
                    LoggerHelper.Exception(Log, ex);
                }
            }

            return result;
        }

        /// <summary>
        /// Created on first access under a fixed name, so it is available even before Url or
        /// Context is used.
        /// </summary>
        public Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("LicensingSvcHelper");
                return m_logger;
            }
        }
    }
}
