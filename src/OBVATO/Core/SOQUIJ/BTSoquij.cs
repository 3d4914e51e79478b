using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.SOQUIJ.GetConsultationService;
using OBVATO.Core.SOQUIJ.GetVersion;
using OBVATO.Core.SOQUIJ.LoginService;
using OBVATO.Core.SOQUIJ.Resources;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.ServiceModel;
using System.Text;
using System.Xml.Linq;

namespace OBVATO.Core.SOQUIJ
{
    /// <summary>
    /// The SOQUIJ service tools: the check of the service version against the one this program
    /// supports, the opening of a session, the service's operation notices, and the import of
    /// the consultations billed to the users' SOQUIJ accounts as external outlays.
    /// </summary>
    public static class BTSoquij
    {
        /// <summary>
        /// Source and activity code of the outlays imported from the consultations (the code of
        /// the system activity SysCodeSoquij).
        /// </summary>
        public const string c_OutlaySource = "SOQUIJ";

        private static Logger s_logger;

        private static Logger Log
        {
            get
            {
                if (s_logger == null)
                    s_logger = Logger.GetLogger($"{nameof(BTSoquij)}");

                return s_logger;
            }
        }

        /// <summary>
        /// Asks the version service for its version and compares it with the version the module
        /// supports. errorMsg tells why when it is not supported or cannot be read.
        /// </summary>
        public static bool IsSoquibrataBexSupported(Context context, ref string errorMsg)
        {
            SOQUIJModule module = SOQUIJModule.GetSOQUIJModule(context);
            if (module == null)
            {
                errorMsg = SoquijStrings.ErrorSoquijModule;
                return false;
            }

            string version;
            try
            {
                version = Call<_versionSoap, string>(module.VersionServiceURL, x => x.GetVersion(new GetVersionRequest())?.GetVersionResult);
            }
            catch (Exception e)
            {
                Log.Error(e, "SOQUIJ version service");
                errorMsg = SoquijStrings.SoquijUnableToConnect;
                return false;
            }

            string supported = module.SupportedSOQUIBrataBex;
            if (string.Equals(version?.Trim(), supported?.Trim(), StringComparison.OrdinalIgnoreCase))
                return true;

            errorMsg = string.Format(SoquijStrings.SoquijVersionNotSupported, version, supported);
            return false;
        }

        /// <summary>
        /// Reads the service's operation notices (the module's OperationMessageURL). An RSS feed
        /// is given as an HTML page of its items, empty when it has none; another page is given
        /// as it is. The content is empty when the notices cannot be read.
        /// </summary>
        public static JCSoquijHtmlFile GetOperationServiceHtmlFile(Context context)
        {
            SOQUIJModule module = SOQUIJModule.GetSOQUIJModule(context);
            string url = module?.OperationMessageURL?.Trim() ?? string.Empty;
            if (url.Length == 0)
                return new JCSoquijHtmlFile(url, string.Empty);

            try
            {
                using (var client = new WebClient { Encoding = Encoding.UTF8 })
                {
                    return new JCSoquijHtmlFile(url, ToHtml(client.DownloadString(url)));
                }
            }
            catch (Exception e)
            {
                Log.Warn("SOQUIJ operation notices not read from {0}: {1}", url, e.Message);
                return new JCSoquijHtmlFile(url, string.Empty);
            }
        }

        /// <summary>
        /// Opens a session of the service (LoginClient at the module's LoginServiceURL) for the
        /// SOQUIJ account userName of the organism, billed to the matter and to the current user
        /// as the court-record lookups are. Gives the address of the session, null when the login
        /// is refused or the service cannot be reached.
        /// </summary>
        public static string LoginClient(Context context, string userName, string password, string matterNumber)
        {
            SOQUIJModule module = SOQUIJModule.GetSOQUIJModule(context);
            if (module == null)
                return null;

            var body = new LoginClientRequestBody
            {
                pAcces = userName,
                pMotPasse = password,
                pOrganismeID = module.OrganismId,
                pDossier = matterNumber,
                pUtilisateur = context.CurrentUserCode
            };
            try
            {
                string url = Call<_8dab1a8f462841a4b5b0771d4be511a7Soap, string>(module.LoginServiceURL, x => x.LoginClient(new LoginClientRequest(body))?.Body?.LoginClientResult);
                return string.IsNullOrWhiteSpace(url) ? null : url.Trim();
            }
            catch (Exception e)
            {
                Log.Error(e, "SOQUIJ login service");
                return null;
            }
        }

        /// <summary>
        /// The date from which the consultations of the login's SOQUIJ account are imported: the
        /// date of its last import, null when it has none.
        /// </summary>
        public static DateTime? GetStartConsultationDate(int loginId, SOQUIJModule soquijModule)
        {
            if (soquijModule == null)
                return null;

            UserLogin login = loginId > 0 ? Singleton<UserLoginCreator>.Instance.Create(loginId, soquijModule.Context) : null;
            return soquijModule.GetLastStatementImport(login?.ActorId ?? 0);
        }

        /// <summary>
        /// Imports, for every enabled login whose actor has a SOQUIJ account, the consultations
        /// billed since its last import as external outlays (matched to their matter by the
        /// reference number), then moves its last import date to now. importedCounts gives the
        /// number of outlays of each account. The status is not Success, with the message to
        /// show, when the module, the logins or the service cannot be reached or an outlay cannot
        /// be saved; the accounts imported before stay imported.
        /// </summary>
        public static Tuple<Status, string> ImportStatement(Context context, out List<Tuple<UserLogin, int>> importedCounts)
        {
            importedCounts = new List<Tuple<UserLogin, int>>();

            SOQUIJModule module = SOQUIJModule.GetSOQUIJModule(context);
            if (module == null)
                return Tuple.Create(Status.NotFound, SoquijStrings.ErrorSoquijModule);

            var logins = new UserLoginCollection(context);
            Status status = logins.Load();
            if (status != Status.Success)
                return Tuple.Create(status, CoreStringsHelper.GetStatusString(status));

            // A login without an actor has no account of its own (actor 0 holds the module's).
            foreach (UserLogin login in logins.Where(x => x.IsEnabled && x.ActorId > 0).ToList())
            {
                string userName = module.GetUsername(login.ActorId);
                if (string.IsNullOrEmpty(userName))
                    continue;

                DateTime importedOn = DateTime.Now;
                DateTime startDate = module.GetLastStatementImport(login.ActorId) ?? DateTime.Today;
                SoquijConsultation[] consultations;
                try
                {
                    var request = new GetConsultationRequest(userName, module.GetPassword(login.ActorId), module.OrganismId, startDate);
                    consultations = Call<_5997fd5f1a514d1b8847d2c228d59c3dSoap, SoquijConsultation[]>(module.ConsultationServiceURL, x => x.GetConsultation(request)?.GetConsultationResult);
                }
                catch (FaultException e)
                {
                    return Tuple.Create(Status.UnableToConnect, e.Message);
                }
                catch (Exception e)
                {
                    Log.Error(e, "SOQUIJ consultation service");
                    return Tuple.Create(Status.UnableToConnect, SoquijStrings.SoquijUnableToConnect);
                }

                List<ExternalOutlay> outlays = (consultations ?? new SoquijConsultation[0]).Select(x => new ExternalOutlay(context)
                {
                    Source = c_OutlaySource,
                    ExternalId = x.Id,
                    MatterNumber = x.Reference?.Trim() ?? string.Empty,
                    ActivityCode = c_OutlaySource,
                    ActivityDescription = x.Description,
                    OccurredOn = x.Date,
                    Quantity = 1,
                    Price = x.Amount,
                    Amount = x.Amount,
                    ActorId = login.ActorId
                }).ToList();

                status = BTExternalOutlay.SynchronizeExternalOutlays(context, outlays);
                if (status != Status.Success)
                    return Tuple.Create(status, CoreStringsHelper.GetStatusString(status));

                module.SetLastStatementImport(importedOn, login.ActorId);
                importedCounts.Add(Tuple.Create(login, outlays.Count));
            }

            return Tuple.Create(Status.Success, string.Empty);
        }

        /// <summary>
        /// Calls an operation of a SOAP service of the given address (HTTPS secured by transport).
        /// </summary>
        private static TResult Call<TChannel, TResult>(string url, Func<TChannel, TResult> operation)
        {
            var address = new Uri(url);
            var binding = new BasicHttpBinding(address.Scheme == Uri.UriSchemeHttps ? BasicHttpSecurityMode.Transport : BasicHttpSecurityMode.None);
            var factory = new ChannelFactory<TChannel>(binding, new EndpointAddress(address));
            try
            {
                TChannel channel = factory.CreateChannel();
                TResult result = operation(channel);
                factory.Close();
                return result;
            }
            catch
            {
                factory.Abort();
                throw;
            }
        }

        /// <summary>
        /// An RSS feed as an HTML list of its items (title, date, description), empty when it has
        /// no item; any other text as it is.
        /// </summary>
        private static string ToHtml(string text)
        {
            XDocument feed;
            try
            {
                feed = XDocument.Parse(text);
            }
            catch (Exception)
            {
                return text;
            }

            if (feed.Root == null || feed.Root.Name.LocalName != "rss")
                return text;

            var items = feed.Root.Elements("channel").Elements("item").ToList();
            if (items.Count == 0)
                return string.Empty;

            var html = new StringBuilder("<html><head><meta charset=\"utf-8\" /></head><body>");
            foreach (XElement item in items)
            {
                html.Append("<h3>").Append(WebUtility.HtmlEncode((string)item.Element("title") ?? string.Empty)).Append("</h3>");
                string date = (string)item.Element("pubDate");
                if (!string.IsNullOrEmpty(date))
                    html.Append("<p><i>").Append(WebUtility.HtmlEncode(date)).Append("</i></p>");
                // The description of an item is HTML text itself.
                html.Append("<div>").Append((string)item.Element("description") ?? string.Empty).Append("</div>");
            }
            return html.Append("</body></html>").ToString();
        }
    }
}
