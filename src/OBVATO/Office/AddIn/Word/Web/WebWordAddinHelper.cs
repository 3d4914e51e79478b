/*
 * Links Word documents to AddinWebSession objects held in the shared m_Sessions map, keyed by a
 * document id stored as a custom property of the document. GetWordDocSession is the entry point:
 * it looks up that id, builds a session through CreateDocSource and UpdateDocSource when none is
 * registered, and refreshes an existing one only when the document carries an update flag.
 * UpdateDocSource fills the session from the document's custom properties, falls back to the last
 * session read under the registry key, and reuses an Api already held by another session for the
 * same user and entity. It ends by registering the session through AttachSession. RemoveSession
 * undoes this, and the connect, reset and settings methods forward to base helpers with this
 * add-in's fixed keys.
 */
using OBVATO.ValriRio.Word;
using OBVATO.Utilities.Logging;
using Microsoft.Office.Interop.Word;
using System;
using System.Linq;

namespace OBVATO.Office.AddIn.Word.Web
{
    public class WebWordAddinHelper : WebAddinHelper
    {
        /// <summary>
        /// Registry path passed to every base helper, so the last session and the add-in settings
        /// are read from and written to the same key.
        /// </summary>
        private const string c_regKey = @"SOFTWARE\IxdeVex\Addins\JE10WEB.Office.AddIn.Word.Web";
        private const string c_appKey = "YOUR_APP_KEY";
        /// <summary>
        /// Created on first use by the Log property.
        /// </summary>
        private static Logger m_logger;

        /// <summary>
        /// Initialisation d'une connexion au serveur: connexion automatique ou è laide de la boite de dialogue
        /// </summary>
        public static bool ConnectSession(AddinWebSession wc, bool displayUI = true)
        {
            return ConnectSession(wc, c_appKey, c_regKey, displayUI, null);
        }

        /// <summary>
        /// Reinitialise la derniere session dans la base de registre
        /// </summary>
        public static void ResetLastSession(AddinWebSession currentSession)
        {
            ResetLastSession(currentSession, c_regKey);
        }

        /// <summary>
        /// Applique les parametres de l'addin aux variables en cours
        /// </summary>
        public static void SetAddinSettings(AddinWebSession settings)
        {
            SetAddinSettings(settings, c_regKey);
        }

        /// <summary>
        /// Association d'une session au document
        /// </summary>
        public static void AttachSession(Document doc, AddinWebSession wc)
        {
            // A session that already has a DocId keeps it, so calling this again on the same
            // session only re-registers it under that id.
            if (string.IsNullOrEmpty(wc.DocId))
            {
                var id = WordPropertiesHelper.GetCustomProperties("JEWJCDocID", doc);
                if (string.IsNullOrEmpty(id))
                {
                    // A document without the id property gets a new GUID, and it is written back
                    // to the document so later lookups in GetWordDocSession find the same key.
                    id = Guid.NewGuid().ToString();
                    WordPropertiesHelper.SetCustomProperties("JEWJCDocID", doc, id);
                }
                wc.DocId = id;
            }
            // The indexer replaces any session already registered under this id instead of failing
            // on a duplicate key.
            m_Sessions[wc.DocId] = wc;
        }

        /// <summary>
        /// Suppression de la session de tous les documents qui utilisent la meme combinaison appi/document
        /// </summary>
        public static void RemoveSession(Document doc, Documents allOpenDocuments)
        {
            // If the document has no registered session, this call creates and registers one
            // before the checks below.
            var docuWSession = GetWordDocSession(doc);
            if (docuWSession != null)
            {
                foreach (Microsoft.Office.Interop.Word.Document doc2 in allOpenDocuments)
                {
                    if (doc2 != doc)
                    {
                        var docuWSession2 = GetWordDocSession(doc2);
                        // For example, with three open documents where a second one shares the
                        // Api, the method returns here, and neither the disconnect nor the map
                        // removal happens.
                        if (docuWSession2 != null && docuWSession2.Api == docuWSession.Api)
                            //a document can use the same api (i.e session handler) as another document remove the session handler only if an api cluster is not found
                            return;
                    }
                }
                // Only reached when no other open document uses an equal Api, so disconnecting
                // here cannot cut off a session another document still depends on.
                DisconnectSession(docuWSession);
                m_Sessions.Remove(docuWSession.DocId);
            }
        }

        /// <summary>
        /// Creation du modèle de document depuis les proprietés personnalisées du document
        /// </summary>
        public static AddinWebSession CreateDocSource(Document doc)
        {
            using (LoggerHelper.CreateMethodLogger(Log, "CreateDocSource"))
            {
                var docSource = new AddinWebSession();
                // UpdateDocSource also calls AttachSession, so the new session is already in
                // m_Sessions when it is returned.
                UpdateDocSource(doc, docSource);
                return docSource;
            }
        }

        /// <summary>
        /// Mise a jour des valeur plus susceptibles de changer dans le document
        /// </summary>
        public static void UpdateDocSource(Document doc, AddinWebSession docModel)
        {
            using (LoggerHelper.CreateMethodLogger(Log, "UpdateDocSource"))
            {
                // Values from the last session are used wherever the document's own properties are
                // empty.
                var lastSession = GetLastSession(c_regKey);
                var matterIdStr = WordPropertiesHelper.GetCustomProperties("JCDocMatterID", doc);
                var matterId = 0;
                var jaltetroDocIdStr = WordPropertiesHelper.GetCustomProperties("JCJaltetroDocId", doc);
                var jaltetroDocId = 0;
                var matterDesc = WordPropertiesHelper.GetCustomProperties("JCDocMatterNumber", doc);
                var authURL = WordPropertiesHelper.GetCustomProperties("JCDocAuthURL", doc);
                var sessionCode = WordPropertiesHelper.GetCustomProperties("JCDocExistingSessionCode", doc);
                var templateIdStr = WordPropertiesHelper.GetCustomProperties("JCTemplateId", doc);
                var isEditingModelStr = WordPropertiesHelper.GetCustomProperties("JCIsEditingTemplate", doc);
                var templateLastModifiedDateStr = WordPropertiesHelper.GetCustomProperties("JCDocLastModifiedDate", doc);
                var entity = WordPropertiesHelper.GetCustomProperties("JCEntity", doc);
                var formatStr = WordPropertiesHelper.GetCustomProperties("JCSaveFormat", doc);

                docModel.CurrentDocName = doc.FullName;


                if (string.IsNullOrEmpty(lastSession.DefaultUserName))
                {
                    lastSession.DefaultUserName = WordPropertiesHelper.GetCustomProperties("JCUserName", doc); //Cas des 1er appel de la session, on retrouve l'utilisateur appelant
                }
                if (string.IsNullOrEmpty(authURL))
                {
                    authURL = lastSession.AuthentificationURL;
                }
                if (string.IsNullOrEmpty(sessionCode))
                {
                    sessionCode = lastSession.ExistingSessionCode;
                }

                if (string.IsNullOrEmpty(entity))
                {
                    entity = lastSession.DefaultEntity;
                }

                if (int.TryParse(matterIdStr, out matterId))
                {
                    // The description is only replaced when the id changes. For example, with "42"
                    // in the property and MatterId already 42, MatterDescription keeps its current
                    // value.
                    if (docModel.MatterId != matterId)
                    {
                        docModel.MatterId = matterId;
                        docModel.MatterDescription = matterDesc; //Si on a pas recup l'id, on recup pas le matter dans ce cas on aura la description récupérée ici
                    }
                }
                // An empty or non-numeric property fails TryParse and leaves TemplateId unchanged.
                // The same holds for the boolean and date properties below.
                if (int.TryParse(templateIdStr, out matterId))
                {
                    docModel.TemplateId = matterId;
                }

                if (bool.TryParse(isEditingModelStr, out bool isEditingModel))
                {
                    docModel.IsEditingModel = isEditingModel;
                }

                if (DateTime.TryParse(templateLastModifiedDateStr, out DateTime lastDate))
                {
                    docModel.TemplateLastModifiedDate = lastDate;
                }


                // Recup de l'api
                var apiSrc = m_Sessions.Values.FirstOrDefault(x => x.Api != null && x.Api.UserName == lastSession.DefaultUserName && x.Api.EntityKey == entity);
                // The Api is only reused from a session with the same user name and entity key.
                // When none matches, docModel keeps whatever Api it already had.
                if (apiSrc != null)
                {
                    docModel.Api = apiSrc.Api;
                }

                if (int.TryParse(jaltetroDocIdStr, out jaltetroDocId) && docModel.JaltetroDocId != jaltetroDocId)
                {
                    docModel.JaltetroDocId = jaltetroDocId;
                }
                var saveFormat = 0;
                // "3" sets SaveFormat to 3, while an empty or non-numeric value leaves the
                // previous format in place.
                if (!string.IsNullOrEmpty(formatStr) && int.TryParse(formatStr, out saveFormat))
                {
                    docModel.SaveFormat = saveFormat;
                }

                // These fields are always overwritten, unlike the parsed ones above, which change
                // only on a successful parse.
                docModel.AuthentificationURL = authURL;
                docModel.ExistingSessionCode = sessionCode;
                docModel.DefaultUserName = lastSession.DefaultUserName;
                docModel.LastValidPassword = lastSession.LastValidPassword;
                docModel.DefaultEntity = entity;
                docModel.EntityName = lastSession.EntityName;
                docModel.DocSaved = doc.Saved;

                // The setting is read again from the registry on each update, so a change made
                // while the document is open takes effect at the next refresh.
                docModel.OverrideSave = GetAddinSettings(c_regKey).OverrideSave; //Les options peuvent changer au cours de la vie du document

                LoadDataDescriptions(docModel);

                // Registering last means the session is in the map only once all of its fields are
                // filled.
                AttachSession(doc, docModel);
            }
        }

        /// <summary>
        /// Vérifie si il faut mettre a jour l'objet papier deja attaché au document
        /// </summary>
        public static bool MustUpdateDocSource(Document doc)
        {
            using (LoggerHelper.CreateMethodLogger(Log, "MustUpdateDocSource"))
            {
                var mustBreakSession = false;
                // This property acts as a one-shot flag for refreshing a session that is already
                // attached.
                var str = WordPropertiesHelper.GetCustomProperties("JCMustUpdateDocSource", doc);
                if (!string.IsNullOrEmpty(str))
                {
                    // A value that does not parse, such as "yes", leaves the result false, but the
                    // flag is still cleared below.
                    bool.TryParse(str, out mustBreakSession);
                    // Clearing the flag means that after "true" is read once, the next call
                    // returns false until the property is set again.
                    WordPropertiesHelper.SetCustomProperties("JCMustUpdateDocSource", doc, "");
                }


                return mustBreakSession;
            }
        }

        /// <summary>
        /// Recupere la session du document et la cree si elle n'existe pas
        /// </summary>
        public static AddinWebSession GetWordDocSession(Document doc)
        {
            AddinWebSession docuWSession = null;
            using (LoggerHelper.CreateMethodLogger(Log, "GetWordDocModel"))
            {
                // The id written by AttachSession is the key into m_Sessions.
                var str = WordPropertiesHelper.GetCustomProperties("JEWJCDocID", doc);
                if (!string.IsNullOrEmpty(str))
                {
                    // An id with no registered session, for example from a document reopened after
                    // the add-in restarted, falls through to creating a new session.
                    if (!m_Sessions.TryGetValue(str, out docuWSession)) //On ne reprend pas la même session pour plusieurs documents différents pour le moment
                        docuWSession = null;
                }
                if (docuWSession == null) //Le document Word vient d'etre charge
                {
                    docuWSession = CreateDocSource(doc);
                }
                else if (MustUpdateDocSource(doc))
                {
                    // An existing session is only refreshed on request, which avoids reading every
                    // property and the registry on each lookup.
                    UpdateDocSource(doc, docuWSession);
                }
            }
            return docuWSession;
        }

        /// <summary>
        /// Fonction pour loggues les access et les erreurs
        /// </summary>
        private static Logger Log
        {
            get
            {
                // The logger is fetched once and then cached in the static field.
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Office.AddIn.Word.Web.WebWordAddinHelper");
                }
                return m_logger;
            }
        }
    }
}
