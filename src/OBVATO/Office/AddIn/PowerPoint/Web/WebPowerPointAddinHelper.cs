using System;
using OBVATO.Office.AddIn;
using Microsoft.Office.Interop.PowerPoint;

namespace OBVATO.Office.Addin.PowerPoint.Web
{
    /// <summary>
    /// The web sessions of the PowerPoint add-in, as WebExcelAddinHelper and WebWordAddinHelper keep those
    /// of theirs: a presentation is tied to its session by the id kept in its custom properties.
    /// </summary>
    public class WebPowerPointAddinHelper : WebAddinHelper
    {
        private const string c_regKey = "SOFTWARE\\IxdeVex\\Addins\\JE10WEB.Office.AddIn.PowerPoint.Web";
        private const string c_appKey = "YOUR_APP_KEY";

        public static bool ConnectSession(AddinWebSession wc, bool displayUI = true)
        {
            return WebAddinHelper.ConnectSession(wc, c_appKey, c_regKey, displayUI);
        }

        /// <summary>
        /// Ties the session to the presentation; a presentation without id gets a new one.
        /// </summary>
        public static void AttachSession(Presentation presentation, AddinWebSession wc)
        {
            if (string.IsNullOrEmpty(wc.DocId))
            {
                string id = PowerPointPropertiesHelper.GetCustomProperties(PowerPointPropertiesHelper.c_PropWorkbookID, presentation);
                if (string.IsNullOrEmpty(id))
                {
                    id = Guid.NewGuid().ToString();
                    PowerPointPropertiesHelper.SetCustomProperties(PowerPointPropertiesHelper.c_PropWorkbookID, presentation, id);
                }
                wc.DocId = id;
            }
            WebAddinHelper.m_Sessions[wc.DocId] = wc;
        }

        /// <summary>
        /// The session tied to the presentation, or null when it has none.
        /// </summary>
        public static AddinWebSession GetPresentationSession(Presentation presentation)
        {
            AddinWebSession session = null;
            string id = PowerPointPropertiesHelper.GetCustomProperties(PowerPointPropertiesHelper.c_PropWorkbookID, presentation);
            if (!string.IsNullOrEmpty(id) && !WebAddinHelper.m_Sessions.TryGetValue(id, out session))
            {
                session = null;
            }
            return session;
        }
    }
}
