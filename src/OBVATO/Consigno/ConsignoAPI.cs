/*
 * Client for the Consigno REST API. The constructor picks the host, the API key and secret, and
 * the user credentials from one of three sources; Login exchanges them for a token, and the
 * workflow, download and certifioext calls reuse that token. Every call builds a short-lived
 * HttpClient rooted at the host and blocks on .Result. The token lives in m_Token and is shared by
 * all calls: each authenticated method logs in first when it is null, replaces it with the
 * X-Auth-Token value from every successful response, and clears it on a 401 so the next call logs
 * in again. Errors come back as Status values, and exceptions are logged and mapped to
 * ErrorUnspecified.
 */
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security;
using System.Text;

namespace OBVATO.Consigno
{
    public class ConsignoAPI
    {
        private const string c_APIEndPoint = "api/v1";
        private const string c_LoginEndPoint = "/auth/login";
        private const string c_WorkflowEndPoint = "/workflows";
        private const string c_DocumentsEndPoint = "/documents";
        private const string c_AuditEndPoint = "/audit";
        private const string c_CertifioEndPoint = "/certifioext";

        /// <summary>
        /// This header carries the session token in both directions; DownloadDocument instead sends
        /// the token as a form field with this same name.
        /// </summary>
        private const string c_TokenHeader = "X-Auth-Token";
        private const string c_ClientIdHeader = "X-Client-Id";
        private const string c_ClientSecretHeader = "X-Client-Secret";

        /// <summary>
        /// Current session token: null until Login succeeds, and null again after a failed login or
        /// a 401. Every call reads and rewrites it, so concurrent calls on one instance share and
        /// overwrite it.
        /// </summary>
        private SecureString m_Token;
        private Context m_Context;

        private Logger m_logger;
        /// <summary>
        /// When true, Login sends the user name and password along with client id and secret
        /// headers; ValidateSettings fails whenever it is false.
        /// </summary>
        private bool m_LoginAsUser;
        private string m_UserName;
        private string m_Password;
        private string m_HostURL;
        private string m_APIKey;
        private string m_APISecretKey;
        private ConsignoAccountParameters m_CaseAccountParameters;




        /// <summary>
        /// Chooses the credential source: the notaire account when forConsignoNotaire is set,
        /// otherwise the case account for a business module, otherwise the module's own API
        /// settings. In the business branch, a null case account leaves every setting null or
        /// false, so ValidateSettings later rejects Login.
        /// </summary>
        public ConsignoAPI(IConsignoAccountParamsProvider accountParamsProvider, Context context, bool forConsignoNotaire)
        {
            m_Context = context;

            var consignoModule = ConsignoModule.GetConsignoModule(m_Context);

            if (forConsignoNotaire)
            {
                var accountParams = accountParamsProvider.GetConsignoNotaireAccount();

                //Consigno Notaire specific settings
                m_HostURL = accountParams.Host;
                m_APISecretKey = accountParams.ExternalAPISecretKey;
                m_APIKey = accountParams.ExternalAPIKey;
                m_LoginAsUser = consignoModule.GetNotaireLoginAsUser(0);
                m_UserName = consignoModule.GetNotaireUsername(0);
                m_Password = consignoModule.GetNotairePassword(0);
            }
            else if (consignoModule.IsBusinessAccount)
            {
                m_CaseAccountParameters = accountParamsProvider.GetConsignoCaseAccount();

                if (m_CaseAccountParameters != null)
                {
                    m_HostURL = m_CaseAccountParameters.Host;
                    m_APISecretKey = m_CaseAccountParameters.ExternalAPISecretKey;
                    m_APIKey = m_CaseAccountParameters.ExternalAPIKey;
                    m_LoginAsUser = consignoModule.GetLoginAsUser(0);
                    m_UserName = consignoModule.GetUsername(0);
                    m_Password = consignoModule.GetPassword(0);
                }

            }
            else
            {
                m_HostURL = consignoModule.APIHostName;
                m_APISecretKey = consignoModule.APISecret;
                m_APIKey = consignoModule.APIKey;
                m_LoginAsUser = consignoModule.GetLoginAsUser(0);
                m_UserName = consignoModule.GetUsername(0);
                m_Password = consignoModule.GetPassword(0);
            }
        }

        /// <summary>
        /// Validates the settings, then posts a Login body to api/v1/auth/login. Success needs both
        /// a 2xx status and an X-Auth-Token header, whose first value becomes m_Token. message
        /// stays empty on success; otherwise it holds the validation errors, the authentication
        /// failure text or the exception message.
        /// </summary>
        public Status Login(out string message, bool asPlatform = false)
        {
            Status result = ValidateSettings(out message);

            // if validation failed, return
            if (result != Status.Success) return result;

            try
            {
                using (var client = new HttpClient())
                {
                    client.BaseAddress = new Uri(HostURL);
                    client.DefaultRequestHeaders.Accept.Clear();

                    HttpResponseMessage response;

                    Login login = new Login();

                    // User mode sends the API key and secret as client headers and the user's
                    // credentials in the body. Platform mode sends the key and secret themselves
                    // as username and password. Because ValidateSettings rejects m_LoginAsUser
                    // false, the second body is reached only through asPlatform.
                    if (!asPlatform && m_LoginAsUser)
                    {
                        client.DefaultRequestHeaders.Add(c_ClientIdHeader, APIKey);
                        client.DefaultRequestHeaders.Add(c_ClientSecretHeader, APISecretKey);

                        login.Username = m_UserName;
                        login.Password = m_Password;
                    }
                    else
                    {
                        login.Username = APIKey;
                        login.Password = APISecretKey;
                    }

                    response = client.PostAsJsonAsync($"{c_APIEndPoint}{c_LoginEndPoint}", login).Result;

                    if (response.IsSuccessStatusCode && response.Headers.Contains(c_TokenHeader))
                    {
                        var tokenValues = response.Headers.GetValues(c_TokenHeader);
                        m_Token = tokenValues.FirstOrDefault().ToSecureString();

                        result = Status.Success;
                    }
                    else
                    {
                        // A 2xx response without the token header also counts as failed
                        // authentication.
                        message = ConsignoMessages.AunthenticationFailed;

                        m_Token = null;

                        result = Status.ErrorFailedAuthentication;
                    }
                }
            }
            catch (Exception ex)
            {
                message = ex.Message;

                Log.Error(ex);

                result = Status.ErrorUnspecified;
            }

            return result;
        }

        /// <summary>
        /// Only tells whether a token is held; the token is not checked against the server.
        /// </summary>
        public bool IsLoggedIn() => m_Token != null;

        /// <summary>
        /// Runs every check instead of stopping at the first and collects one line per problem. The
        /// returned Status comes from the last failing check, so ErrorDataNotFound for a missing
        /// module is replaced by ErrorValidationFailed when any later check also fails.
        /// </summary>
        private Status ValidateSettings(out string message)
        {
            message = string.Empty;

            Status result = Status.Success;
            StringBuilder errorMessage = new StringBuilder();

            ConsignoModule consignoModule = ConsignoModule.GetConsignoModule(m_Context);
            if (consignoModule == null)
            {
                errorMessage.AppendLine(CoreStrings.ErrorStatusNotFound);
                result = Status.ErrorDataNotFound;
            }

            if (string.IsNullOrWhiteSpace(HostURL))
            {
                errorMessage.AppendLine(ConsignoMessages.NoAPIHostDefined);
                result = Status.ErrorValidationFailed;
            }

            if (string.IsNullOrWhiteSpace(APIKey))
            {
                errorMessage.AppendLine(ConsignoMessages.NoAPIKey);
                result = Status.ErrorValidationFailed;
            }

            if (string.IsNullOrWhiteSpace(APISecretKey))
            {
                errorMessage.AppendLine(ConsignoMessages.NoAPIKey);
                result = Status.ErrorValidationFailed;
            }

            if (m_LoginAsUser)
            {
                if (string.IsNullOrWhiteSpace(m_UserName))
                {
                    errorMessage.AppendLine(ConsignoMessages.NoAPIUserName);
                    result = Status.ErrorValidationFailed;
                }

                if (string.IsNullOrWhiteSpace(m_Password))
                {
                    errorMessage.AppendLine(ConsignoMessages.NoAPIUserPassword);
                    result = Status.ErrorValidationFailed;
                }
            }
            else
            {
                // Logging in as a user is required, so this branch always fails validation.
                errorMessage.AppendLine(ConsignoMessages.MustLoginAsUser);
                result = Status.ErrorValidationFailed;
            }

            if (result != Status.Success) message = errorMessage.ToString();

            return result;
        }

        /// <summary>
        /// Posts the request to api/v1/workflows, logging in first if needed. On success it
        /// refreshes the token and parses the body into workflowResponse, which stays null on every
        /// other path.
        /// </summary>
        public Status CreateSigningWorkflow(WorkflowRequest request, out WorkflowResponse workflowResponse)
        {
            var result = Status.Success;

            workflowResponse = null;

            if (m_Token == null)
            {
                result = Login(out _);

                if (result != Status.Success)
                    return result;
            }

            try
            {
                using (var client = new HttpClient())
                {
                    client.BaseAddress = new Uri(HostURL);
                    client.DefaultRequestHeaders.Accept.Clear();
                    client.DefaultRequestHeaders.Add(c_TokenHeader, m_Token.ToPlainTextString());


                    var response = client.PostAsJsonAsync($"{c_APIEndPoint}{c_WorkflowEndPoint}", request).Result;

                    // The response's token replaces the one that was sent; a 2xx without the
                    // header falls through to the last branch as ErrorUnspecified.
                    if (response.IsSuccessStatusCode && response.Headers.Contains(c_TokenHeader))
                    {
                        var tokenValues = response.Headers.GetValues(c_TokenHeader);
                        m_Token = tokenValues.FirstOrDefault().ToSecureString();

                        workflowResponse = response.Content.ReadAsAsync<WorkflowResponse>().Result;

                        result = Status.Success;
                    }
                    else if (response.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        // Dropping the token makes the next call log in again; this call does not
                        // retry.
                        m_Token = null;
                        result = Status.ErrorFailedAuthentication;
                    }
                   
                    else
                    {
                        // The error body is parsed with the WorkflowResponse shape only to log its
                        // msg. A body that is empty or not JSON ends in the catch below as
                        // ErrorUnspecified.
                        var m = response.Content.ReadAsAsync<WorkflowResponse>().Result;

                        //Log internal Consigno error level with smart object
                        if (!string.IsNullOrEmpty(m.msg))
                        {
                            Log.Error("Error returned from Consigno: {0}", m.msg);
                        }

                        result = Status.ErrorUnspecified;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);

                result = Status.ErrorUnspecified;
            }

            return result;
        }

        /// <summary>
        /// Fetches one workflow by id with a GET, placing workflowId into the path as given. A 404
        /// maps to ErrorIDNotFound, so callers can tell an unknown id from other failures.
        /// </summary>
        public Status GetWorkflow(string workflowId, out WorkflowResponse workflowResponse)
        {
            Status result = Status.Success;
            workflowResponse = null;

            if (m_Token == null)
            {
                result = Login(out string _);

                if (result != Status.Success)
                    return result;
            }

            try
            {
                using (var client = new HttpClient())
                {
                    client.BaseAddress = new Uri(HostURL);
                    client.DefaultRequestHeaders.Accept.Clear();
                    client.DefaultRequestHeaders.Add(c_TokenHeader, m_Token.ToPlainTextString());

                    HttpResponseMessage response = client.GetAsync($"{c_APIEndPoint}{c_WorkflowEndPoint}/{workflowId}").Result;

                    if (response.IsSuccessStatusCode && response.Headers.Contains(c_TokenHeader))
                    {
                        IEnumerable<string> tokenValues = response.Headers.GetValues(c_TokenHeader);
                        m_Token = tokenValues.FirstOrDefault().ToSecureString();

                        workflowResponse = response.Content.ReadAsAsync<WorkflowResponse>().Result;

                        result = Status.Success;
                    }
                    else if (response.StatusCode == HttpStatusCode.NotFound)
                    {
                        result = Status.ErrorIDNotFound;
                    }
                    else if (response.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        m_Token = null;
                        result = Status.ErrorFailedAuthentication;
                    }

                    else
                    {
                        result = Status.ErrorUnspecified;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);

                result = Status.ErrorUnspecified;
            }

            return result;
        }

        /// <summary>
        /// Both downloads share DownloadDocument and differ only in the trailing path segment,
        /// documents or audit.
        /// </summary>
        public Status DownloadFinalDocument(string workflowId, string folderPath, out string fullName) => DownloadDocument(c_DocumentsEndPoint, workflowId, folderPath, out fullName);

        public Status DownloadAuditDocument(string workflowId, string folderPath, out string fullName) => DownloadDocument(c_AuditEndPoint, workflowId, folderPath, out fullName);

        /// <summary>
        /// Posts an anonymous object, serialized as a single email key, to api/v1/certifioext and
        /// parses the reply into certifioResponse. Status handling matches GetWorkflow, including a
        /// 404 as ErrorIDNotFound.
        /// </summary>
        public Status GetCertifioExt(string email, out CertifioResponse certifioResponse)
        {
            var result = Status.Success;

            certifioResponse = null;

            if (m_Token == null)
            {
                result = Login(out _);

                if (result != Status.Success)
                    return result;
            }

            try
            {
                using (var client = new HttpClient())
                {
                    client.BaseAddress = new Uri(HostURL);
                    client.DefaultRequestHeaders.Accept.Clear();
                    client.DefaultRequestHeaders.Add(c_TokenHeader, m_Token.ToPlainTextString());

                    var response = client.PostAsJsonAsync($"{c_APIEndPoint}{c_CertifioEndPoint}", new { email }).Result;

                    if (response.IsSuccessStatusCode && response.Headers.Contains(c_TokenHeader))
                    {
                        var tokenValues = response.Headers.GetValues(c_TokenHeader);
                        m_Token = tokenValues.FirstOrDefault().ToSecureString();

                        certifioResponse = response.Content.ReadAsAsync<CertifioResponse>().Result;

                        result = Status.Success;
                    }
                    else if (response.StatusCode == HttpStatusCode.NotFound)
                    {
                        result = Status.ErrorIDNotFound;
                    }
                    else if (response.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        m_Token = null;
                        result = Status.ErrorFailedAuthentication;
                    }

                    else
                    {
                        result = Status.ErrorUnspecified;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);

                result = Status.ErrorUnspecified;
            }

            return result;
        }

        /// <summary>
        /// Posts to api/v1/workflows/{workflowId}{endPoint} and writes the body into folderPath
        /// under the name taken from Content-Disposition. fullName is assigned before the copy, so
        /// it keeps that path even if writing then throws and ErrorUnspecified is returned.
        /// </summary>
        private Status DownloadDocument(string endPoint, string workflowId, string folderPath, out string fullName)
        {
            var result = Status.Success;

            fullName = null;

            if (m_Token == null)
            {
                result = Login(out _);

                if (result != Status.Success)
                    return result;
            }

            try
            {
                using (var client = new HttpClient())
                {
                    client.BaseAddress = new Uri(HostURL);
                    client.DefaultRequestHeaders.Accept.Clear();

                    // Unlike the other calls, the token travels as a form-encoded body field named
                    // X-Auth-Token rather than as a request header.
                    var formContent = new FormUrlEncodedContent(new Dictionary<string, string>()
                    {
                        { c_TokenHeader, m_Token.ToPlainTextString() }
                    });

                    var response = client.PostAsync($"{c_APIEndPoint}{c_WorkflowEndPoint}/{workflowId}{endPoint}", formContent).Result;

                    if (response.IsSuccessStatusCode && response.Headers.Contains(c_TokenHeader))
                    {
                        var tokenValues = response.Headers.GetValues(c_TokenHeader);
                        m_Token = tokenValues.FirstOrDefault().ToSecureString();

                        // A missing content-disposition header makes GetValues throw, and a null
                        // name from GetFileName makes Path.Combine throw; both end in the catch as
                        // ErrorUnspecified.
                        var contentDisposition = response.Content.Headers.GetValues("content-disposition").FirstOrDefault();
                        fullName = System.IO.Path.Combine(folderPath, GetFileName(contentDisposition));

                        response.Content.ReadAsStreamAsync().Result.CopyToFile(fullName);

                        result = Status.Success;
                    }
                    else if (response.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        m_Token = null;
                        result = Status.ErrorFailedAuthentication;
                    }
                    else
                    {
                        result = Status.ErrorUnspecified;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);

                result = Status.ErrorUnspecified;
            }

            return result;
        }

        /// <summary>
        /// Plain-text copy of the current token, for other code in the same assembly.
        /// </summary>
        internal string LastAuthToken => m_Token.ToPlainTextString();

        /// <summary>
        /// Returns the bare file name from the plain filename= parameter of a Content-Disposition
        /// value, or null. For attachment; filename*=UTF-8''r.pdf; filename="r.pdf", the second
        /// segment is skipped because it starts with filename*=. The third has its 9-character
        /// prefix cut and its quotes removed, giving r.pdf.
        /// </summary>
        private string GetFileName(string contentDispositon)
        {
            //Content-Disposition: attachment; filename*=UTF-8''document_audit_20200122132056803.pdf; filename="document_audit_20200122132056803.pdf"
            string[] fileNameNameFralues = contentDispositon.Split(';');
            foreach (var fileNameValue in fileNameNameFralues)
            {
                var fileName = fileNameValue.Trim();
                if (fileName.StartsWith("filename="))
                {
                    // Path.GetFileName drops any directory part, so sub/x.pdf yields x.pdf. Empty
                    // names and the bare names . and .. are rejected.
                    var name = System.IO.Path.GetFileName(fileName.Substring(9).Unquote('"'));
                    if (string.IsNullOrWhiteSpace(name) || name == "." || name == "..")
                        return null;

                    return name;
                }
            }

            return null;
        }

        private string HostURL => m_HostURL;
        private string APIKey => m_APIKey;
        private string APISecretKey => m_APISecretKey;

        /// <summary>
        /// Set only in the business-account branch of the constructor; null otherwise.
        /// </summary>
        public ConsignoAccountParameters CaseAccountParameters => m_CaseAccountParameters;

        /// <summary>
        /// The logger is created on first use and cached in m_logger.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("ConsignoAPI");

                return m_logger;
            }
        }
    }


}
