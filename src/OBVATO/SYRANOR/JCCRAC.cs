using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Logging;

namespace OBVATO.SYRANOR
{
    /// <summary>
    /// Client of the incorporation filing service (SYRANOR): name searches, Quebec and federal
    /// incorporations, their annexes and status, and the final documents. The service's address,
    /// token address and account come from the module's settings (REQModule); each call posts a
    /// JSON document to {service address}/{operation} with the bearer token of the account and
    /// reads back a JSON answer of the JCCRACResponseMessage form.
    /// </summary>
    public class JCCRAC
    {
        /// <summary>
        /// Status numbers of a name search at the service.
        /// </summary>
        public enum NameSearchStatus
        {
            Pending = 0,
            Proceed = 1,
            Reject = 2
        }

        private readonly Context m_Context;
        private readonly REQModule m_Module;
        private string m_Token;
        private static Logger s_logger;

        /// <param name="isTest">Marks the orders as test orders, which the service does not file.</param>
        /// <param name="useGS">Asks the service to use the government services (a real registry
        /// search) rather than its own index.</param>
        public JCCRAC(Context context, bool isTest, bool useGS)
        {
            m_Context = context;
            m_Module = REQModule.GetREQModule(context);
            IsTest = isTest;
            UseGS = useGS;
        }

        public bool IsTest { get; private set; }

        public bool UseGS { get; private set; }

        /// <summary>
        /// True when the module works against the service's development environment.
        /// </summary>
        public bool IsJCClientInDev(Context context)
        {
            REQModule module = REQModule.GetREQModule(context) ?? m_Module;
            if (module == null)
                return false;
            Setting setting = module.Settings.GetSetting(REQSettings1_0.c_IsDevMode);
            return setting != null && setting.Value is bool && (bool)setting.Value;
        }

        #region Operations

        public JCCRACResponseMessage NameSearch(JCCRACNameSearch nameSearch)
        {
            return Call("namesearch", nameSearch);
        }

        public JCCRACNameSearchStatus getNameSearchStatus(int refNumber)
        {
            JCCRACResponseMessage response = Call("namesearch/status", new { RefNumber = refNumber }, typeof(JCCRACNameSearchStatus));
            if (response.HasError)
                throw new InvalidOperationException(string.Join(Environment.NewLine, response.Messages.Select(x => x.FullErrorMessage)));
            return response.Data as JCCRACNameSearchStatus;
        }

        public JCCRACResponseMessage SearchEnterpriseByNumber(string enterpriseNumber)
        {
            return Call("enterprise/bynumber", new { Number = enterpriseNumber }, typeof(List<REQEnterpriseInfoProfile>));
        }

        public JCCRACResponseMessage SearchEnterpriseByName(string name)
        {
            return Call("enterprise/byname", new { Name = name }, typeof(List<REQEnterpriseInfoProfile>));
        }

        public JCCRACResponseMessage ValidateOfficialName(REQCorporateName corporateName)
        {
            return Call("quebec/name/validate", new { Name = corporateName.Name, OtherVersion = corporateName.NameOtherVersion }, typeof(JCCRACWordValidationResponse));
        }

        public JCCRACResponseMessage ValidateOthersName(JCCRACOtherName otherName)
        {
            return Call("quebec/name/validate", new { Name = otherName.Name, OtherVersion = otherName.NameOtherVersion }, typeof(JCCRACWordValidationResponse));
        }

        public JCCRACResponseMessage IncorporateProvincial(JCCRACQuebecIncorporation incorporation)
        {
            return Call("quebec/incorporation", incorporation);
        }

        public JCCRACResponseMessage IncorporateFederal(JCCRACFederalIncorporation incorporation)
        {
            return Call("federal/incorporation", incorporation);
        }

        /// <summary>
        /// Sends each annexe file (base64) for the incorporation of that number.
        /// </summary>
        public JCCRACResponseMessage SendAnnexe(List<JCCRACAnnexe> annexes, int refNumber, string incorporationType)
        {
            var files = annexes.Select(x => new
            {
                Type = x.AnnexeType.ToString(),
                FileName = Path.GetFileName(x.File),
                Content = Convert.ToBase64String(File.ReadAllBytes(x.File))
            }).ToList();
            return Call("annexes", new { RefNumber = refNumber, IncorporationType = incorporationType, Annexes = files });
        }

        public JCCRACResponseMessage SendToSYRANORProv(JCCRACQuebecIncorporation incorporation)
        {
            return Call("quebec/incorporation/send", new { incorporation.SYRANORRefNumber, FiledBy = "SYRANOR" });
        }

        public JCCRACResponseMessage SendToGouvProv(JCCRACQuebecIncorporation incorporation)
        {
            return Call("quebec/incorporation/send", new { incorporation.SYRANORRefNumber, FiledBy = "Government" });
        }

        public JCCRACResponseMessage SendToSYRANORFed(JCCRACFederalIncorporation incorporation)
        {
            return Call("federal/incorporation/send", new { incorporation.SYRANORRefNumber, FiledBy = "SYRANOR" });
        }

        public JCCRACResponseMessage SendToGouvFed(JCCRACFederalIncorporation incorporation)
        {
            return Call("federal/incorporation/send", new { incorporation.SYRANORRefNumber, FiledBy = "Government" });
        }

        /// <summary>
        /// Status of a Quebec (provincial) or federal incorporation; Data is a JCCRACIncoStatus.
        /// </summary>
        public JCCRACResponseMessage GetIncoStatus(string refNumber, bool provincial)
        {
            return Call(provincial ? "quebec/incorporation/status" : "federal/incorporation/status", new { RefNumber = refNumber }, typeof(JCCRACIncoStatus));
        }

        /// <summary>
        /// Fetches the content of each document into its Data.
        /// </summary>
        public void GetFileStream(List<JCCRACFinalDocument> documents)
        {
            foreach (JCCRACFinalDocument document in documents)
            {
                JCCRACResponseMessage response = Call("documents", new { document.Name }, typeof(string));
                if (response.HasError || !(response.Data is string))
                    throw new InvalidOperationException("The document " + document.Name + " could not be fetched.");
                document.Data = new MemoryStream(Convert.FromBase64String((string)response.Data));
            }
        }

        #endregion

        #region Exchange

        /// <summary>
        /// Posts the payload and reads the answer; a failure of the call itself comes back as an
        /// answer with an error, like an error of the service.
        /// </summary>
        private JCCRACResponseMessage Call(string operation, object payload, Type dataType = null)
        {
            try
            {
                if (m_Module == null)
                    throw new InvalidOperationException("The SYRANOR module is not available.");
                string baseUrl = m_Module.SYRANORServiceURL;
                if (string.IsNullOrEmpty(baseUrl))
                    throw new InvalidOperationException("The address of the SYRANOR service is not set.");

                string url = baseUrl.TrimEnd('/') + "/" + operation + "?test=" + (IsTest ? "true" : "false") + "&gs=" + (UseGS ? "true" : "false");
                using (var client = new HttpClient())
                using (var request = new HttpRequestMessage(HttpMethod.Post, url))
                {
                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", GetToken(client));
                    request.Content = new StringContent(JsonConvert.SerializeObject(payload), Encoding.UTF8, "application/json");
                    HttpResponseMessage response = client.SendAsync(request).Result;
                    string body = response.Content.ReadAsStringAsync().Result;
                    if (!response.IsSuccessStatusCode && string.IsNullOrWhiteSpace(body))
                        return ErrorResponse(((int)response.StatusCode).ToString(), response.ReasonPhrase);
                    return ReadResponse(body, dataType);
                }
            }
            catch (Exception ex)
            {
                LoggerHelper.Exception(Log, ex);
                return ErrorResponse(null, ex.InnerException != null ? ex.InnerException.Message : ex.Message);
            }
        }

        /// <summary>
        /// Reads an answer of the service: {"HasError", "ApiRefNumber", "Messages": [{"ErrorCode",
        /// "Message", "PropertyName"}], "Data"}, Data being read as the given type. An answer with
        /// messages but no HasError is an error when one of its messages has an error code.
        /// </summary>
        public static JCCRACResponseMessage ReadResponse(string json, Type dataType)
        {
            if (string.IsNullOrWhiteSpace(json))
                return ErrorResponse(null, "The SYRANOR service returned an empty answer.");

            JObject answer = JObject.Parse(json);
            var result = new JCCRACResponseMessage
            {
                ApiRefNumber = (string)answer["ApiRefNumber"],
                Messages = answer["Messages"] != null && answer["Messages"].Type == JTokenType.Array
                    ? answer["Messages"].ToObject<List<JCCRACErrorMessage>>()
                    : new List<JCCRACErrorMessage>()
            };
            JToken hasError = answer["HasError"];
            result.HasError = hasError != null && hasError.Type == JTokenType.Boolean
                ? (bool)hasError
                : result.Messages.Any(x => !string.IsNullOrEmpty(x.ErrorCode));

            JToken data = answer["Data"];
            if (data != null && data.Type != JTokenType.Null && dataType != null)
                result.Data = data.ToObject(dataType);
            return result;
        }

        private static JCCRACResponseMessage ErrorResponse(string code, string message)
        {
            return new JCCRACResponseMessage
            {
                HasError = true,
                Messages = new List<JCCRACErrorMessage> { new JCCRACErrorMessage { ErrorCode = code, Message = message } }
            };
        }

        /// <summary>
        /// Asks the token address for a token with the module's account (password grant), once per
        /// client.
        /// </summary>
        private string GetToken(HttpClient client)
        {
            if (m_Token != null)
                return m_Token;

            var form = new FormUrlEncodedContent(new Dictionary<string, string>
            {
                { "grant_type", "password" },
                { "client_id", m_Module.SYRANORClientID },
                { "username", m_Module.Username },
                { "password", m_Module.Password }
            });
            HttpResponseMessage response = client.PostAsync(m_Module.SYRANORServiceTokenURL, form).Result;
            string body = response.Content.ReadAsStringAsync().Result;
            if (!response.IsSuccessStatusCode)
                throw new InvalidOperationException("The SYRANOR service refused the account: " + body);
            m_Token = (string)JObject.Parse(body)["access_token"];
            return m_Token;
        }

        private static Logger Log
        {
            get
            {
                if (s_logger == null)
                    s_logger = Logger.GetLogger("JCCRAC");
                return s_logger;
            }
        }

        #endregion
    }
}
