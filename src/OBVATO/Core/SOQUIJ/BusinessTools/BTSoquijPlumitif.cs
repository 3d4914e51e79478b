/*
 * Looks up a Quebec court file in the Plumitif REST service by trying several queries in turn
 * until one succeeds: first the municipal query, then a provincial query whose type is guessed
 * from the court number, then the other of civil and penal. Each query POSTs a JSON body holding
 * the current user code, the matter number and the court number, with a bearer token taken from
 * the SOQUIJ module of the given context. A successful body is turned into a JCSoquijResponse by
 * ToSoquijResp. A failed status, an empty result or an exception comes back as a response with
 * HasError set, and nothing is thrown. A 401 also resets the module's token. The HTTP calls block
 * on Result, so every public method here is synchronous.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.SOQUIJ.REST;
using OBVATO.Core.SOQUIJ.Resources;
using OBVATO.Core.Types;
using OBVATO.Utilities.Logging;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.ServiceModel;
using System.Text;

namespace OBVATO.Core.SOQUIJ.BusinessTools
{
    public static class BTSoquijPlumitif
    {        
        /// <summary>
        /// Relative operation paths, each joined to module.PlumitifURL with a slash; these fields
        /// are public and writable, so changing one redirects every later call.
        /// </summary>
        public static string OpDossierProvinciaux = "Provinciaux/DossierProvinciaux";
        public static string OpDossierMunicipal = "Municipaux/DossierMunicipaux";
        #region SOQUIJ CONSULTATION
        /// <summary>
        /// Returns the first response without HasError. If the municipal query fails and the court
        /// number does not parse, the municipal error is returned. Otherwise, when both provincial
        /// attempts fail, the response of the second attempt is returned.
        /// </summary>
        public static JCSoquijResponse ConsultSoquij(string matterNumber, string courtNumberTxt, int matterType, Context context)
        {
            // Holds whichever response was produced last, so the caller sees the error of the
            // final attempt made.
            JCSoquijResponse errorResp=null;
            var cn = new JCQuebecCourtNumber(courtNumberTxt);
            //1- Municipial
            errorResp = ConsultSoquijMunicipal(matterNumber, courtNumberTxt, matterType, context);
            // A municipal hit ends the search and no provincial query is sent.
            if (!errorResp.HasError)
                return errorResp;
            if (!cn.IsValid) return errorResp;
            // Yields Municipal when the number does not match the 3-2-6-3 digit layout.
            // ConsultSoquijProvincial then falls back to the penal query, and the swap below tries
            // civil next.
            var type = GetSoquijTypeFromCourtNumber(cn);
            //2-provincial
            errorResp = ConsultSoquijProvincial(matterNumber, cn.ToString(), matterType, context, type);
            if (!errorResp.HasError)
                return errorResp;
            // Swaps to the other provincial type. For example, Civil becomes Penal, while both
            // Penal and Municipal become Civil, so an unmatched number gets penal and then civil.
            type = type == SoquijMatterType.Civil ? SoquijMatterType.Penal : SoquijMatterType.Civil;
            var res = ConsultSoquijProvincial(matterNumber, cn.ToString(), matterType, context, type);
            if (!res.HasError)
            {
                return res;

            }
            return res;


        }

        #region CONSULT ROLE
        /// <summary>
        /// Uses the CivilRole type, which queries AgendaPratique first and retries with
        /// AgendDetaille on error or when the response says the matter is not a role.
        /// </summary>
        public static JCSoquijResponse ConsultRoleProvincial(string matterNumber, string courtNumberTxt, int matterType, Context context)
        {
            return ConsultSoquijProvincial(matterNumber, courtNumberTxt, matterType, context, SoquijMatterType.CivilRole);

        }
        #endregion
        #region CONSULT MUNIXIPALAL
        /// <summary>
        /// Returns error responses for a missing module or a null court number before any HTTP
        /// call. Unlike the provincial query, the criteria carry only CleDossier, with no Type.
        /// </summary>
        private static JCSoquijResponse ConsultSoquijMunicipal(string matterNumber, string courtNumberTxt, int matterType, Context context)
        {
            var module = SOQUIJModule.GetSOQUIJModule(context);
            if (module == null) return new JCSoquijResponse { Message = SoquijStrings.ErrorSoquijModule, HasError = true };
            if (courtNumberTxt == null)
            {
                return new JCSoquijResponse { Message = SoquijStrings.InvalidCourtNumber, HasError = true };
            }
            using (var log = LoggerHelper.CreateMethodLogger(Log, "ConsultSoquijMunicipal"))
            {
                try
                {

                    // Identifies the requesting user and the matter the lookup is made for.
                    var auth = new SoquijAuthentification
                    {
                        Utilisateur = context.CurrentUserCode,
                        Dossier = matterNumber
                    };

                    var critere = new SoquijOpDosProvCriteria() {CleDossier = courtNumberTxt};
                    var request = new SoquijRequest {authentification = auth, critere = critere };
                    var json = JsonConvert.SerializeObject(request);
                    var data = new StringContent(json, Encoding.UTF8, "application/json");
                    SoquijOpDossierResult result = null;
                    using (HttpClient httpClient = new HttpClient())
                    {
                        string url = module.PlumitifURL+"/"+OpDossierMunicipal;
                        using (HttpRequestMessage requestMsg = new HttpRequestMessage())
                        {
                            requestMsg.Content = data;
                            requestMsg.Method = HttpMethod.Post;
                            requestMsg.RequestUri = new Uri(url);
                            // A token is requested from the module on every call, so a token reset
                            // after a 401 affects the next request.
                            requestMsg.Headers.Add("Authorization", "Bearer " +module.GetAuthToken(true));
                            requestMsg.Headers.Add("Accept", "*/*");
                            requestMsg.Headers.Add("User-Agent", "IxdeVex");
                            // Blocks until the response arrives. Network failures surface as
                            // exceptions and are handled by the catch below.
                            var res = httpClient.SendAsync(requestMsg);
                            var rrr = res.Result;
                            if (rrr.IsSuccessStatusCode)
                            {
                                var str = rrr.Content.ReadAsStringAsync().Result;
                                result = JsonConvert.DeserializeObject<SoquijOpDossierResult>(str);
                                // A body such as "null" deserializes to null, and this branch
                                // turns that into an error response, so ToSoquijResp below is only
                                // reached with a non-null result.
                                if (result == null)
                                {
                                    var ex = new Exception("Unable to deserialize service response as SoquijOpDossierResult");
                                    LoggerHelper.Exception(Log, ex, Logger.Level.Exception);
                                    return new JCSoquijResponse(ex);
                                }
                            }
                            else
                            {
                                // On 401 the cached token is dropped so the next call obtains a
                                // fresh one. The body is read as SoquijErrorResult so its message
                                // and redirect URL reach the caller, and SoquijUnableToConnect is
                                // used when it does not parse.
                                if (rrr.StatusCode == HttpStatusCode.Unauthorized)
                                {
                                    module.ResetAuthToken();
                                    var erroStr = rrr.Content.ReadAsStringAsync().Result;
                                    var errorObj =JsonConvert.DeserializeObject<SoquijErrorResult>(erroStr);
                                    return new JCSoquijResponse
                                    {
                                        HasError = true,
                                        Status = ConnectionStatus.InvalidLogin,
                                        Message = errorObj != null?errorObj.Message: SoquijStrings.SoquijUnableToConnect,
                                        UrlToRedirect = errorObj?.UrlToRedirect
                                    };
                                }
                                // For any other failed status the body is read but not used, and a
                                // generic unknown-error response is returned. The token is kept in
                                // this case.
                                var str = rrr.Content.ReadAsStringAsync().Result;
                                return new JCSoquijResponse { HasError = true, Message = SoquijStrings.SoquijUnknownError };
                            }
                        }
                    }
                    return result.ToSoquijResp();
                }
                catch (Exception ex)
                {
                    // Any exception, including a failed deserialization of an error body, is
                    // logged and wrapped in the response instead of being rethrown.
                    LoggerHelper.Exception(Log, ex, Logger.Level.Exception);
                    return new JCSoquijResponse(ex);
                }
            }
        }
        #endregion
        /// <summary>
        /// Sends one provincial query. consultationType is the integer value of a PlumitifTypeV4
        /// member and goes into the criteria Type field. The request and error handling mirror the
        /// municipal query, except for token handling on other failures.
        /// </summary>
        private static JCSoquijResponse DoConsultSoquijProvincial(int consultationType, SOQUIJModule module,string matterNumber,string courtNumber, Context context)
        {
            using (var log = LoggerHelper.CreateMethodLogger(Log, "DoConsultSoquijProvincial"))
            {
                try
                {

                    var auth = new SoquijAuthentification
                    {
                        Utilisateur = context.CurrentUserCode,
                        Dossier = matterNumber
                    };
                    var critere = new SoquijOpDosProvCriteria              
                    {
                        CleDossier = courtNumber,
                        Type=consultationType                        
                    };
                    var request = new SoquijRequest
                    {
                        authentification = auth,
                        critere = critere
                    };
                    var json = JsonConvert.SerializeObject(request);
                    var data = new StringContent(json, Encoding.UTF8, "application/json");
                    SoquijOpDossierResult result=null;
                    using (HttpClient httpClient = new HttpClient())
                    {
                        string url =module.PlumitifURL+"/"+OpDossierProvinciaux;
                        using (HttpRequestMessage requestMsg = new HttpRequestMessage())
                        {
                            requestMsg.Content = data;
                            requestMsg.Method = HttpMethod.Post;
                            requestMsg.RequestUri = new Uri(url);
                            requestMsg.Headers.Add("Authorization", "Bearer " +module.GetAuthToken(true));
                            requestMsg.Headers.Add("Accept", "*/*");
                            requestMsg.Headers.Add("User-Agent", "IxdeVex");
                            var res = httpClient.SendAsync(requestMsg);
                            var rrr = res.Result;
                            if (rrr.IsSuccessStatusCode)
                            {
                                var str = rrr.Content.ReadAsStringAsync().Result;
                                result = JsonConvert.DeserializeObject<SoquijOpDossierResult>(str);
                                if (result == null)
                                {
                                    var ex = new Exception("Unable to deserialize service response as SoquijResult");
                                    LoggerHelper.Exception(Log, ex, Logger.Level.Exception);
                                    return new JCSoquijResponse(ex);
                                }
                            }
                            else
                            {
                                if (rrr.StatusCode == HttpStatusCode.Unauthorized)
                                {
                                    module.ResetAuthToken();
                                    var erroStr = rrr.Content.ReadAsStringAsync().Result;
                                    var errorObj= JsonConvert.DeserializeObject<SoquijErrorResult>(erroStr);                                    
                                    return new JCSoquijResponse
                                    {
                                        HasError = true, 
                                        Status = ConnectionStatus.InvalidLogin, 
                                        Message = errorObj!=null?errorObj.Message:
                                            SoquijStrings.SoquijUnableToConnect,
                                        UrlToRedirect = errorObj?.UrlToRedirect
                                    };
                                }
                                else
                                {
                                    // Here every failed status other than 401 also resets the
                                    // token before the generic error is returned.
                                    module.ResetAuthToken();
                                    var str1 = rrr.Content.ReadAsStringAsync().Result;
                                }
                                return new JCSoquijResponse { HasError = true, Message = SoquijStrings.SoquijUnknownError };
                            }
                        }
                    }
                    return result.ToSoquijResp();
                }
                catch (Exception ex)
                {
                    LoggerHelper.Exception(Log, ex, Logger.Level.Exception);
                    return new JCSoquijResponse(ex);
                }
            }
        }
        /// <summary>
        /// Maps the caller's category to the service's query type and delegates to
        /// DoConsultSoquijProvincial. Module and null checks happen here, once, even when a retry
        /// follows.
        /// </summary>
        private static JCSoquijResponse ConsultSoquijProvincial(string matterNumber, string courtNumber, int matterType, Context context,SoquijMatterType soquijType)
        {
            var module = SOQUIJModule.GetSOQUIJModule(context);
            if (module == null) return new JCSoquijResponse { Message = SoquijStrings.ErrorSoquijModule, HasError = true };
            if (courtNumber == null)
            {
                return new JCSoquijResponse { Message = SoquijStrings.InvalidCourtNumber, HasError = true };
            }
            // Categories without a case below, such as Municipal, keep this PlumitifPenal default.
            PlumitifTypeV4 consultationType = PlumitifTypeV4.PlumitifPenal;
            switch (soquijType)
            {
                case SoquijMatterType.Penal:
                    consultationType = PlumitifTypeV4.PlumitifPenal; 
                    break;
                case SoquijMatterType.Civil:
                    consultationType= PlumitifTypeV4.PlumitifCivil;
                    break;
                case SoquijMatterType.CivilRole:
                    consultationType = PlumitifTypeV4.AgendaPratique;
                    break;
            }
            var resp = DoConsultSoquijProvincial((int)consultationType, module, matterNumber, courtNumber, context);
            // Only role lookups get a second attempt. Penal and civil queries return their first
            // response unchanged.
            if ((resp.HasError || resp.MatterIsNotRole) && soquijType == SoquijMatterType.CivilRole)
            {
                consultationType = PlumitifTypeV4.AgendDetaille;
                resp=DoConsultSoquijProvincial((int)consultationType, module, matterNumber, courtNumber, context);
            }
            return resp;
        }
        /// <summary>
        /// Classifies a court number by its dash-separated form. For example, "500-17-012345-123"
        /// has four numeric parts of lengths 3, 2, 6 and 3, and 17 is not in the penal list, so the
        /// result is Civil. "500-01-012345-123" gives Penal, and any other shape gives Municipal.
        /// </summary>
        private static SoquijMatterType GetSoquijTypeFromCourtNumber(JCQuebecCourtNumber courtNumber)
        {
            var district = courtNumber.JudicialDistrictNumber;
            var jurisdiction = courtNumber.JurisdictionNumber;
            var matterNumber = courtNumber.MatterNumber;
            var parts = courtNumber.ToString().Split(new[] { '-' });
            SoquijMatterType type = SoquijMatterType.Municipal;
            if (parts.Count() == c_dossier_parts.Count())
            {
                bool dossiersOK = true;
                for (int i = 0; i < c_dossier_parts.Count(); i++)
                {
                    // A part passes only if it is non-blank, parses as an Int32 and has exactly
                    // the expected length, so "500-7-..." fails on the second part.
                    if (!string.IsNullOrWhiteSpace(parts[i]) && Int32.TryParse(parts[i], out var x)
                        && parts[i].Length == c_dossier_parts[i]) continue;
                    dossiersOK = false;
                    break;
                }
                if (dossiersOK)
                {
                    // Safe to convert without a check because the loop already parsed this part.
                    int juridiction = Convert.ToInt32(parts[1]);
                    if (c_juridictions_penal.Contains(juridiction)) type = SoquijMatterType.Penal;
                    else type = SoquijMatterType.Civil;
                }
            }
            return type;
        }
        /// <summary>
        /// Builds a SOAP binding with receive and read limits raised to Int32.MaxValue, which is
        /// 2147483647, and with transport-level security, so the endpoint must be HTTPS.
        /// </summary>
        private static BasicHttpBinding GetBindings()
        {
            var httpBinding = new BasicHttpBinding();             
            httpBinding.MaxReceivedMessageSize = 2147483647;
            httpBinding.ReaderQuotas.MaxStringContentLength = Int32.MaxValue;
            httpBinding.ReaderQuotas.MaxBytesPerRead = Int32.MaxValue;
            httpBinding.Security.Mode = BasicHttpSecurityMode.Transport;
            return httpBinding;
        }
        #endregion
        private static Logger m_logger;
        /// <summary>
        /// Creates the logger on first use and reuses it for every later log call in this class.
        /// </summary>
        private static Logger Log
        {
            get
            {
                if (m_logger == null) m_logger = Logger.GetLogger("OBVATO.Core.Soquij.BTSoquijPlumitif");
                return m_logger;
            }
        }
        /// <summary>
        /// Expected digit count of each dash-separated court-number part, in order, as checked by
        /// GetSoquijTypeFromCourtNumber.
        /// </summary>
        private static int[] c_dossier_parts = new[] { 3, 2, 6, 3 };
        /// <summary>
        /// Values of the second court-number part that classify a file as penal; any other
        /// well-formed value means civil.
        /// </summary>
        private static int[] c_juridictions_penal = { 0, 1, 27, 72, 73 };
        /// <summary>
        /// Integer values sent as the Type criterion, so each must match the service's numbering.
        /// This class sends only PlumitifCivil, PlumitifPenal, AgendaPratique and AgendDetaille.
        /// </summary>
        public enum PlumitifTypeV4
        {
            PlumitifCivil=0,
            ImpliqueCivil =1,
            PlumitifPenal=2,
            ImpliquePenal= 3,
            StatutaireDetaille=4,
            AgendaPratique=5,
            AgendDetaille=6
        }
    }
}
