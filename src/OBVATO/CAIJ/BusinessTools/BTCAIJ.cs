using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.ServiceModel;
using OBVATO.Classes;
using OBVATO.Core.CAIJ;
using OBVATO.Core.CAIJ.CAIJArticle;
using OBVATO.Core.CAIJ.CAIBrataBexs;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.ThirdParty.DataObjects;
using OBVATO.Licensing;
using OBVATO.Utilities.Logging;

namespace OBVATO.CAIJ.BusinessTools
{
    /// <summary>
    /// Métier pour JurisECS
    /// </summary>
    public static class BTCAIJ
    {
        const string c_DefaultArticleSearchURL = "http://unik.caij.qc.ca/recherche#q={0}&m=search";

        public const string c_SearchUnik = "Recherche UNIK"; // Pour les droits
        public const string c_SearchCode = "Recherche"; // I.D.

        static Logger m_logger;

        #region _Web Services_

        /// <summary>
        /// Mettre à jour la présence du Module (Url, Service et Namespace)
        /// </summary>
        /// <param name="Module"></param>
        /// <returns></returns>
        public static bool InitialiseCaijService(CAIJModule Module)
        {
            string myCaijArticleUrl = string.Empty; // Url plus a jour (Lors de l'appel au service CAIBrataBex)
            using (LoggerHelper.CreateMethodLogger(Log, "InitialiseCaijService"))
            {
                try
                {
                    // Obtenir l'Url présentement associé au service (SOAP)
                    BasicHttpBinding myHttpBinding = new BasicHttpBinding();
                    EndpointAddress myEndpointAddress = new EndpointAddress(Module.ServiceURL);
                    ServiceVersionClient myWebService
                        = new ServiceVersionClient(myHttpBinding, myEndpointAddress);
                    myWebService.Open();

                    // Aller chercher les valeurs associé au Namespace recherché
                    VersionsList myCollection = myWebService.GetServiceVersions(Module.OrganismId, Module.CAIJServiceNameSpace);

                    List<VersionItem> myServices = new List<VersionItem>(myCollection.VersionItems);
                    // The match needs both the exact name "<namespace>.Article" and the exact
                    // configured version; any other version listed by the service is ignored.
                    VersionItem tempItem = myServices.Find(x => x.Name == Module.CAIJServiceNameSpace + ".Article"
                        && x.Version == Module.SupportedCAIBrataBex);
                    if (tempItem != null)
                    {
                        Module.ArticleURL = tempItem.Url; // Url Mise a jour (Unikaij ou eloi)
                        // Returning here skips Close(), so the client stays open when a matching
                        // version is found; only the no-match path closes it.
                        return true;
                    }
                    myWebService.Close();
                }
                catch (Exception ex)
                {
                    LoggerHelper.Exception(Log, ex, Logger.Level.Normal);
                    return false;
                }
            }
            return false;
        }

        #endregion


        public static CAIJData BuildDefaultCAIJData(Context context)
        {
            // Vérifier si le droit est activé
            if (LicensingRights.IsAllowed("JECS", false, context).Successful)
            {
                // Obtenir un CAIJData avec les Codes de loi mise a jour!
                ThirdPartyDataCollection AllCAIJData = new ThirdPartyDataCollection(context);
                if (AllCAIJData.Load(new Criterion(ThirdPartyEntity.ThirdPartyData, ThirdPartyDataAttributes.Classification, ClassIds.Get(typeof (CAIJData)))) == Status.OK &&
                    AllCAIJData.Count > 0)
                {
                    CAIJData myCAIJData = AllCAIJData.First() as CAIJData;

                    // // Mettre à jour les noms d'article s'ils n'ont pas été branché dans la dernière journée.
                    if (myCAIJData.LastUpdate == null || myCAIJData.LastUpdate.Value.DayOfYear != DateTime.Now.DayOfYear)
                        UpdateArticles(myCAIJData, context);

                    // Ajouter le Codes de recherche Unikaij (il faut un code pour les droits). Uniquement pour les codes!
                    myCAIJData.Articles.Add(new Tuple<string, string>(c_SearchCode, c_SearchUnik));

                    return myCAIJData;
                }
                else
                {
                    // Construire automatiquement
                    CAIJData myCAIJData = new CAIJData(context);
                    UpdateArticles(myCAIJData, context);
                    myCAIJData.Articles.Add(new Tuple<string, string>(c_SearchCode, c_SearchUnik));
                    return myCAIJData;
                }
            }
            // Null is returned when the licence right is not granted; callers must handle it.
            return null;
        }

        /// <summary>
        /// Obtenir l'Html de l'article à partager
        /// </summary>
        /// <param name="loiId"></param>
        /// <param name="noArticle"></param>
        /// <param name="context"></param>
        /// <param name="Module"></param>
        /// <returns></returns>
        public static string DoGetArticleHTML(string loiId, string noArticle, Context context, CAIJModule Module = null)
        {
            if (Module == null)
            {
                Module = new CAIJModule(context);
                Module.Initialize();
            }

            string html = "";
            // Checked after the module has been built, so a missing argument still pays for the
            // module initialisation.
            if (string.IsNullOrEmpty(noArticle) || string.IsNullOrEmpty(loiId))
                return string.Empty;

            try
            {
                BasicHttpBinding myHttpBinding = new BasicHttpBinding();
                EndpointAddress myEndpointAddress = new EndpointAddress(Module.ArticleURL);
                ArticleClient myArticle
                    = new ArticleClient(myHttpBinding, myEndpointAddress);

                myArticle.Open();

                // Appel au service CAIJArticle
                html = myArticle.GetHtmlOverview(loiId, noArticle, Module.OrganismId, Module.SupportedCAIBrataBex);

                myArticle.Close();
            }
            catch (Exception ex)
            {
                // Erreur affichée en HTML (impossible de catcher)
                html = @"<head></head>";
                html += @"<body>";
                // The article number, the law id and the exception text are HTML-encoded because
                // they are placed straight into the page.
                html += String.Format("Requête de l'article {0} de la loi {1}", WebUtility.HtmlEncode(noArticle), WebUtility.HtmlEncode(loiId)) + Environment.NewLine + Environment.NewLine;
                html += @"L'appel au service a retourné l'erreur : " + Environment.NewLine;
                if (string.IsNullOrEmpty(ex.Message))
                    html += @"Erreur inconnue";
                else
                    html += WebUtility.HtmlEncode(ex.Message);
                html += @"</body>";
            }

            return FormatArticleHTML(html);
        }

        /// <summary>
        /// Obtenir l'Html de l'article d'introduction
        /// </summary>
        /// <returns></returns>
        public static string GetIntroArticleHTML()
        {
            string html = OBVATO.Business.UI.Resource.CAIJ.CAIJResources.WelcomeCaij;
            return FormatArticleHTML(html);
        }

        #region _Private_

        /// <summary>
        /// Mise a jour des noms d'article
        /// </summary>
        /// <param name="CAIJData"></param>
        /// <param name="context"></param>
        private static void UpdateArticles(CAIJData CAIJData, Context context)
        {
            List<Tuple<string, string>> myNewList = GetDefaultCodes(context);
            // A null list means the service call failed; the stored data then keeps its old codes
            // and old date, so the next call retries.
            if (myNewList != null)
            {
                CAIJData.ArticleSearchURL = c_DefaultArticleSearchURL;
                CAIJData.Articles = myNewList;
                CAIJData.LastUpdate = DateTime.Now;
                CAIJData.Save();
            }
        }

        /// <summary>
        /// Utiliser les services web de CAIJ pour obtenir les noms d'article disponibles
        /// </summary>
        private static List<Tuple<string, string>> GetDefaultCodes(Context context)
        {
            CAIJModule Module = new CAIJModule(context);
            Module.Initialize();
            var result = new List<Tuple<string, string>>();
            using (LoggerHelper.CreateMethodLogger(Log, "GetDefaultCodes"))
            {
                try
                {
                    #region CallCaijArticle

                    BasicHttpBinding myHttpBinding = new BasicHttpBinding();
                    EndpointAddress myEndpointAddress = new EndpointAddress(Module.AvailaibleLawURL);
                    OBVATO.Core.CAIJ.CAIJLoi.LoiClient LawServiceClient
                        = new OBVATO.Core.CAIJ.CAIJLoi.LoiClient(myHttpBinding, myEndpointAddress);

                    LawServiceClient.Open();

                    // Valider la version... pour comparer avec la version supportée du fichier de config.
                    string caibrataBex = LawServiceClient.GetCurrentVersion(Module.OrganismId);
                    if (CAIBrataBexIsSupported(caibrataBex, Module.SupportedCAIBrataBex))
                    {
                        Dictionary<string, string> listeId = LawServiceClient.GetAll(Module.OrganismId, Module.SupportedCAIBrataBex);

                        // When the service version is too old or the list is empty, an empty list
                        // comes back and still replaces the stored codes.
                        if (listeId.Count > 0)
                        {
                            // Trier par libellé
                            List<KeyValuePair<string, string>> listeToSort = listeId.OrderBy(x => x.Value).ToList();
                            foreach (var item in listeToSort)
                            {
                                result.Add(new Tuple<string, string>(item.Key, item.Value));
                            }
                        }
                    }
                    LawServiceClient.Close();

                    #endregion
                }
                catch (Exception ex)
                {
                    LoggerHelper.Exception(Log, ex, Logger.Level.Normal);
                    // Null rather than an empty list lets the caller tell a failed call apart from
                    // a service that returned no codes.
                    return null;
                }
            }
            return result;
        }

        /// <summary>
        /// Comparer les versions du webservice CAIJ par rapport a ce qui est supporté par le fichier de config
        /// </summary>
        /// <param name="CAIBrataBex"></param>
        /// <param name="JCSupportedVersion"></param>
        /// <returns></returns>
        private static bool CAIBrataBexIsSupported(string CAIBrataBex, string JCSupportedVersion)
        {
            Version supportedVersion = null;
            Version caibrataBex = null;
            // A string that Version.TryParse rejects (empty, null, a single number such as "2")
            // leaves the value null and makes the check fail.
            Version.TryParse(JCSupportedVersion, out supportedVersion);
            Version.TryParse(CAIBrataBex, out caibrataBex);
            if (supportedVersion == null || caibrataBex == null)
                return false;

            // A newer service version is accepted, not only an equal one: with "2.1" configured, a
            // service reporting "2.3" passes and "2.0" fails.
            if (supportedVersion <= caibrataBex)
                return true;

            return false;
        }

        private static string FormatArticleHTML(string html)
        {
            // Style pour la fenêtre de l'article
            string searchMeta = "http-equiv='Content-Type'";
            string headerMeta = @"<meta http-equiv='Content-Type' content='text/html;charset=UTF-8'>";
            int posHead = 0;
            int posBody = 0;
            string styleBody;
            // The charset meta is added only when the page has no Content-Type meta and has a
            // closing head tag; otherwise the HTML is left as is.
            if (html.IndexOf(searchMeta) < 0)
            {
                posHead = html.IndexOf("</head>");
                if (posHead >= 0)
                {
                    html = html.Insert(posHead, headerMeta);
                }
            }

            styleBody = @" style=""overflow:hidden"" oncontextmenu=""return false;""";
            posBody = html.IndexOf("<body");
            if (posBody >= 0)
            {
                // Adding 5 skips the five characters of "<body" so the attributes land inside the
                // opening tag, before any existing attributes.
                html = html.Insert(posBody + 5, styleBody);
            }
            return html;
        }

        #endregion

        private static Logger Log
        {
            get
            {
                // Built lazily on first use; the check is not locked, so two threads can each
                // create the logger.
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.CAIJ.BTCAIJArticles");
                return m_logger;
            }
        }

    }
}
