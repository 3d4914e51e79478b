/*
 * Wraps calls to a licensing management WCF service and a login management WCF service, returning
 * their data contracts or local collections built from them. Each call builds a DCAuthentification
 * from the client number and access value in the LicensingModule settings plus the executing
 * assembly GUID, creates a WSHttpBinding for the target URL, opens a new client, runs one
 * operation and disposes the client. Service URLs and credentials are read lazily from module
 * settings on first use and kept in fields for the life of the instance. Most public methods go
 * through CallService, which turns failures into default values unless told to rethrow, while
 * AddAccount has its own try/catch around the login client. The collection methods turn the
 * returned arrays into ProductUpdate or TemplateLibrary objects while change tracking is paused.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Licensing.DataObjects;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Helpers;
using OBVATO.Utilities.Logging;
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace OBVATO.Licensing
{
    using System.Reflection;
    using System.Runtime.InteropServices;
    using LicMgntSvc = LicManagementSvc;
    using Module = OBVATO.Core.DataObjects.Module;

    /// <summary>
    /// Opens a new WCF client for every call, using credentials and URLs read lazily from the
    /// module settings.
    /// </summary>
    public class LicensingMngtSvcHelper
    {
        /// <summary>
        /// 512 KiB limit for replies; larger responses fail and make CallService return the default
        /// value.
        /// </summary>
        private const int c_MaxReceivedMessageSize = 524288;

        /// <summary>
        /// Backing fields for the lazy properties below; null or empty means "not read yet", so a
        /// setting whose value is empty is read again on every access.
        /// </summary>
        private string m_LicMgntSvcUrl;
        private string m_LoginSvcUrl;
        private string m_Login;
        private string m_Password;

        private string LicMgntSvcUrl
        {
            get
            {
                // Cached after the first non-empty read. A later change to the setting is not seen
                // by this instance.
                if (string.IsNullOrEmpty(m_LicMgntSvcUrl))
                {
                    // CreateLicensingModule returns null when initialization fails, so
                    // GetLicensingModule can hand back null and reading Settings then throws;
                    // inside CallService that exception is caught and logged like any other
                    // failure.
                    m_LicMgntSvcUrl = LicensingMngtModule.GetLicensingModule(Context).Settings
                        .GetSettingValue(LicensingMngtSettings1_0.c_LicensingMgntSvcUrl, 0, 0).CastTo<string>();
                }
                return m_LicMgntSvcUrl;
            }
        }

        private string LoginSvcUrl
        {
            get
            {
                if (string.IsNullOrEmpty(m_LoginSvcUrl))
                {
                    // Read from the setting that LicensingMngtModule exposes as LogingMgntSvcUrl;
                    // only AddAccount uses this URL.
                    m_LoginSvcUrl = LicensingMngtModule.GetLicensingModule(Context).Settings
                        .GetSettingValue(LicensingMngtSettings1_0.c_LogingMgntSvcUrl, 0, 0).CastTo<string>();
                }
                return m_LoginSvcUrl;
            }
        }

        private string Login
        {
            get
            {
                if (string.IsNullOrEmpty(m_Login))
                {
                    // Client number and access are read through the LicensingModule settings, not
                    // LicensingMngtModule.
                    m_Login = ((Module)LicensingModule.GetLicensingModule(Context)).Settings
                        .GetSettingValue("LICRegClientNo", 0, 0).CastTo<string>();
                }
                return m_Login;
            }
        }

        private string Password
        {
            get
            {
                if (string.IsNullOrEmpty(m_Password))
                {
                    // Login and Password are copied into every DCAuthentification by
                    // CreateAuthentication, so both service clients send the same credentials.
                    m_Password = ((Module)LicensingModule.GetLicensingModule(Context)).Settings
                        .GetSettingValue("LICRegClientAccess", 0, 0).CastTo<string>();
                }
                return m_Password;
            }
        }


        /// <summary>
        /// Created on first access under the name LicensingSvcHelper and reused for all later calls
        /// on this instance.
        /// </summary>
        public Logger Log => m_logger ?? (m_logger = Logger.GetLogger("LicensingSvcHelper"));

        private Logger m_logger;

        public LicensingMngtSvcHelper(Context context)
        {
            this.Context = context;
        }

        /// <summary>
        /// Context has a public setter, but URLs and credentials already cached in the fields above
        /// are not read again from the new context's settings.
        /// </summary>
        public Context Context { get; set; }

        /// <summary>
        /// Returns null on any failure; the error is only logged.
        /// </summary>
        public LicensingSvc.DCAuthentification AddAccount(string email)
        {
            LicensingSvc.DCAuthentification result = null;
            using (LoggerHelper.CreateMethodLogger(Log, "AddAccount"))
            {
                try
                {
                    var auth = this.CreateAuthentication();
                    Binding binding = this.CreateBinding(this.LoginSvcUrl);
                    // AddAccount uses the login service URL and a LoginManagementClient, so it
                    // cannot go through CallService, which is fixed to LicensingManagementClient
                    // and the licensing URL.
                    using (var client = new LoginManagementSvc.LoginManagementClient(binding, new EndpointAddress(this.LoginSvcUrl)))
                    {
                        client.Open();
                        // The third argument is always an empty string here.
                        result = client.AddAccount(auth, email, string.Empty);
                    }
                }
                catch (Exception ex)
                {
                    // Every exception, including FaultException, is logged as an error and none is
                    // rethrown, unlike CallService with throwException set.
                    Log.Error(ex);
                    result = null;
                }
            }
            return result;
        }

        public LicensingSvc.DCLicensingData GetLicensingData(string productKey, int externalId)
        {
            // The lambda captures productKey and externalId and runs inside CallService only after
            // the client is open; a null return can mean no data or a failed call.
            return CallService((client, auth) => client.GetLicensingData(auth, productKey, externalId));
        }

        public bool SyncLicensingData(LicensingSvc.DCLicensingData licensingData, string productKey, int externalId)
        {
            // False can mean the server answered false or that the call failed and was logged.
            return CallService((client, auth) => client.SyncLicensingData(auth, licensingData, productKey, externalId));
        }

        public LicensingSvc.DCLicensingItemDescription[] GetLicensingItemCodes()
        {
            return this.CallService((client, auth) => client.GetItemDescriptions(auth));
        }

        public bool SetLicensingItemCodes(LicensingSvc.DCLicensingItemDescription[] itemCodes, bool throwException = false)
        {
            // The only public wrapper that forwards throwException, so only this caller can get
            // the service exception instead of false.
            return this.CallService((client, auth) => client.SetItemDescriptions(auth, itemCodes), throwException);
        }

        public LicMgntSvc.DCProductUpdate[] GetProductUpdates()
        {
            return this.CallService((client, auth) => client.GetProductUpdates(auth));
        }

        public bool SaveProductUpdates(LicMgntSvc.DCProductUpdate[] productUpdates)
        {
            return this.CallService((client, auth) => client.SaveProductUpdates(auth, productUpdates));
        }

        public bool DeleteProductUpdates(int[] productUpdates)
        {
            return this.CallService((client, auth) => client.DeleteProductUpdates(auth, productUpdates));
        }

        public string GetMaxBetaVersion(string loginName, string productkey)
        {
            return this.CallService((client, auth) => client.GetMaxBetaVersion(auth, loginName, productkey));
        }

        public bool SetMaxBetaVersion(string loginName, string productkey, string version)
        {
            return this.CallService((client, auth) => client.SetMaxBetaVersion(auth, loginName, productkey, version));
        }

        /// <summary>
        /// Tracking is stopped while loading, so the server rows are not recorded as local changes.
        /// </summary>
        public ProductUpdateCollection GetProductUpdateCollection()
        {
            var collection = new ProductUpdateCollection(Context);
            collection.Tracker.Stop();
            var productupdates = this.GetProductUpdates();
            if (productupdates != null)
            {
                foreach (var productupdate in productupdates)
                {
                    // Only these six fields are copied, and each new ProductUpdate is bound to the
                    // helper's Context.
                    collection.Add(new ProductUpdate(Context)
                    {
                        Id = productupdate.Id,
                        ProductKey = productupdate.ProductKey,
                        MajorVersion = productupdate.MajorVersion,
                        FullVersion = productupdate.FullVersion,
                        Filename = productupdate.Filename,
                        IsPublic = productupdate.IsPublic,
                    });
                }
            }
            // Tracking restarts even when no updates came back, leaving an empty collection.
            collection.Tracker.Start();
            return collection;
        }

        public LicensingSvc.DCTemplateLibrary[] GetTemplateLibraries(TemplateLibraryType type)
        {
            // The enum travels as its underlying int; GetTemplateLibraryCollection casts the
            // returned Type back to TemplateLibraryType.
            return this.CallService((client, auth) => client.GetTemplateLibraries(auth, (int)type));
        }

        public bool SaveTemplateLibraries(LicensingSvc.DCTemplateLibrary[] productUpdates)
        {
            return this.CallService((client, auth) => client.SaveTemplateLibraries(auth, productUpdates));
        }

        public bool DeleteTemplateLibraries(int[] productUpdates)
        {
            return this.CallService((client, auth) => client.DeleteTemplateLibraries(auth, productUpdates));
        }

        public TemplateLibraryCollection GetTemplateLibraryCollection(TemplateLibraryType type)
        {
            var collection = new TemplateLibraryCollection(Context);
            collection.Tracker.Stop();
            // A failed call yields null and therefore an empty collection, the same result as a
            // server with no libraries.
            var libraries = this.GetTemplateLibraries(type);
            if (libraries != null)
            {
                foreach (var library in libraries)
                {
                    // Version is turned into a string with ToString, while Type is cast from the
                    // wire int back to the enum.
                    collection.Add(new TemplateLibrary(Context)
                    {
                        Id = library.Id,
                        License = library.License,
                        Name = library.Name,
                        RelativePath = library.RelativePath,
                        Type = (TemplateLibraryType)library.Type,
                        Version = library.Version.ToString(),
                        MinProductVersion = library.MinProductVersion,
                        MaxProductVersion = library.MaxProductVersion,
                    });
                }
            }
            // Restarting tracking here means only edits made after loading are recorded as
            // changes.
            collection.Tracker.Start();
            return collection;
        }

        public LicensingSvc.DCLicensingItemDescription[] GetAccessTypes(bool returnPermissions)
        {
            return this.CallService((client, auth) => client.GetAccessTypes(auth, returnPermissions));
        }

        public LicensingSvc.DCLicensingItemDescription GetItemDescriptionById(int id, bool returnPermissions)
        {
            return this.CallService((client, auth) => client.GetItemDescriptionById(auth, id, returnPermissions));
        }

        public LicensingSvc.DCLicensingItemDescription GetItemDescriptionByCode(string code, bool returnPermissions)
        {
            return this.CallService((client, auth) => client.GetItemDescriptionByCode(auth, code, returnPermissions));
        }

        /// <summary>
        /// Runs one call on a fresh client. With throwException false, failures are logged and
        /// default(T) is returned, meaning null or false. Callers cannot tell "no data" from an
        /// error.
        /// </summary>
        private T CallService<T>(Func<LicMgntSvc.LicensingManagementClient, LicensingSvc.DCAuthentification, T> service, bool throwException = false)
        {
            // default(T) is false for the bool operations and null for the arrays, strings and
            // data contracts, which is what callers get after a swallowed failure.
            T result = default(T);
            using (var m = LoggerHelper.CreateMethodLogger(Log, nameof(CallService)))
            {
                try
                {
                    var auth = this.CreateAuthentication();
                    Binding binding = this.CreateBinding(this.LicMgntSvcUrl);
                    // Leaving the using block disposes the client. If Dispose throws after service
                    // returned, result already holds the returned value; for example, a true reply
                    // followed by a faulted close is logged and true is still returned when
                    // throwException is false.
                    using (var client = new LicMgntSvc.LicensingManagementClient(binding, new EndpointAddress(this.LicMgntSvcUrl)))
                    {
                        client.Open();
                        // result is assigned only when the delegate returns normally; an exception
                        // leaves it at default(T).
                        result = service(client, auth);
                    }
                }
                catch (FaultException ex)
                {
                    // Faults are warnings because the server answered; other exceptions are logged
                    // as errors.
                    string message = $"{ex.GetType().Name}\n\r\t{ex.Message}";
                    // The fault code name is appended only when the fault carries one with a
                    // non-empty name.
                    if (ex.Code != null && !string.IsNullOrEmpty(ex.Code.Name))
                        message += Environment.NewLine + "FaultException.Code = " + ex.Code.Name;
                    m.Warn(message);
                    if (throwException)
                    {
                        // Rethrowing the same exception object resets its stack trace.
                        throw ex;
                    }
                }
                catch (Exception ex)
                {
                    // Non-fault exceptions, such as connection errors, bad URLs or a null settings
                    // module, are logged at ERROR through LoggerHelper.
                    LoggerHelper.Exception(Log, ex, Logger.Level.ERROR);
                    if (throwException)
                    {
                        throw ex;
                    }
                }
            }
            return result;
        }

        private LicensingSvc.DCAuthentification CreateAuthentication()
        {
            LicensingSvc.DCAuthentification result = new LicensingSvc.DCAuthentification();
            result.LoginName = Login;
            result.Password = Password;
            // The executing assembly GUID identifies the application to the server. The assembly
            // must carry a GuidAttribute or indexing [0] throws.
            GuidAttribute gattr = (GuidAttribute) Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(GuidAttribute), true)[0];
            // The executing assembly here is the one containing this helper, so every caller sends
            // the same ApplicationID.
            result.ApplicationID = gattr.Value;
            return result;
        }

        private Binding CreateBinding(string url)
        {
            Binding result;
            var wsHttpBinding = new WSHttpBinding();
            // Transport security is used only for https URLs. Any other scheme sends in the clear,
            // and no client credential is attached at the binding level.
            wsHttpBinding.Security.Mode = url.ToString().StartsWith("https://") ? SecurityMode.Transport : SecurityMode.None;
            // Credentials travel as the DCAuthentification argument of each operation rather than
            // at the transport or message security layer.
            wsHttpBinding.Security.Transport.ClientCredentialType = System.ServiceModel.HttpClientCredentialType.None;
            wsHttpBinding.Security.Message.ClientCredentialType = System.ServiceModel.MessageCredentialType.None;
            // Applies to each reply, so a large array from GetProductUpdates or
            // GetTemplateLibraries over this limit fails and comes back as null.
            wsHttpBinding.MaxReceivedMessageSize = c_MaxReceivedMessageSize;
            result = wsHttpBinding;
            return result;
        }
    }
}
