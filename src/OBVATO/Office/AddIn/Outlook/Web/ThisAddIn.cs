using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Tools.Outlook;
using AlvoBex.Client;
using OBVATO.Office.Addin;
using OBVATO.Utilities.Logging;
using OBVATO.ValriRio.Outlook;
using Exception = System.Exception;

namespace OBVATO.Office.AddIn.Outlook.Web
{
    /// <summary>
    /// The Outlook add-in as Office loads it (Office, the host program, is not rebuilt): Office creates
    /// it with its Outlook application, then asks it once for its ribbon, whose document management
    /// works on Outlook's mails. A mail sent with "save on sent" is filed once its sent copy lands in
    /// the folder registered for it.
    /// </summary>
    public partial class ThisAddIn
    {
        private const string c_PropSaveOnSentWeb = "JCSaveOnSentWeb";

        private readonly List<IFormRegion> m_FormRegions = new List<IFormRegion>();
        // The Items of each watched folder are kept: an Items object that is collected stops its events.
        private readonly Dictionary<string, Items> m_SentFolders = new Dictionary<string, Items>();
        private AddinWebInformations m_AddinInfo;
        private WebOutlookDocumentManagement m_DocumentManagement;
        private Logger m_logger;

        public ThisAddIn(Microsoft.Office.Interop.Outlook.Application application)
        {
            Application = application;
            Globals.ThisAddIn = this;
        }

        /// <summary>
        /// The Outlook application that loaded the add-in.
        /// </summary>
        internal Microsoft.Office.Interop.Outlook.Application Application { get; private set; }

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Office.AddIn.Outlook.Web.ThisAddIn");
                return m_logger;
            }
        }

        public IRibbonExtensibility CreateRibbonExtensibilityObject()
        {
            if (m_AddinInfo == null)
            {
                m_AddinInfo = new AddinWebInformations();
                WebRibbon ribbon = new WebRibbon { Context = m_AddinInfo };
                m_DocumentManagement = new WebOutlookDocumentManagement(m_AddinInfo);
                ribbon.DocumentManagement = m_DocumentManagement;
                m_AddinInfo.AddinRibbon = ribbon;
            }
            return m_AddinInfo.AddinRibbon;
        }

        /// <summary>
        /// The add-in's form regions (it declares none).
        /// </summary>
        internal IList<IFormRegion> GetFormRegions()
        {
            return m_FormRegions;
        }

        /// <summary>
        /// The form regions shown in a window, as a collection of the type asked for.
        /// </summary>
        internal object GetFormRegions(Explorer explorer, Type collectionType)
        {
            return Activator.CreateInstance(collectionType, new object[] { m_FormRegions });
        }

        internal object GetFormRegions(Inspector inspector, Type collectionType)
        {
            return Activator.CreateInstance(collectionType, new object[] { m_FormRegions });
        }

        /// <summary>
        /// Watches the folder where a mail's sent copy lands, once for each folder.
        /// </summary>
        internal void RegisteredSendFolder(MAPIFolder folder)
        {
            if (folder == null || m_SentFolders.ContainsKey(folder.FolderPath))
                return;

            Items items = folder.Items;
            items.ItemAdd += SentItemAdded;
            m_SentFolders.Add(folder.FolderPath, items);
        }

        /// <summary>
        /// A sent copy that carries the document it was saved as ("id:physicalKey") is sent to that
        /// document as its content.
        /// </summary>
        private void SentItemAdded(object item)
        {
            MailItem mail = item as MailItem;
            if (mail == null || m_DocumentManagement == null)
                return;

            string value = OutlookPropertiesHelper.GetCustomProperties(c_PropSaveOnSentWeb, mail);
            string[] doc = string.IsNullOrEmpty(value) ? null : value.Split(new[] { ':' }, 2);
            if (doc == null || doc.Length != 2)
                return;

            AddinWebSession session = m_DocumentManagement.GetOutlookExplorerSession();
            if (session == null || !session.IsConnected)
                return;

            string tempFile = Path.GetTempFileName();
            try
            {
                mail.SaveAs(tempFile, OlSaveAsType.olMSG);
                using (FileStream stream = new FileStream(tempFile, FileMode.Open, FileAccess.Read))
                {
                    session.Api.UploadJaltetroDoc(doc[0], doc[1], stream);
                }
            }
            catch (Exception exc)
            {
                Log.Error(exc.Message);
            }
            finally
            {
                File.Delete(tempFile);
            }
        }
    }
}
