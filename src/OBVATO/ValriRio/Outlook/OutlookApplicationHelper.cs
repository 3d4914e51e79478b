/*
 * Static helpers that drive a running or newly started Outlook through COM interop: they get the
 * Application object, edit category strings, open prefilled HTML draft mails, and read SMTP
 * addresses and attachment names from mail and report items. Both mail-building methods go through
 * the OutlookApplication property, which repeats its COM lookup on every access instead of caching
 * the object. The category methods share ListDelimiter, which is read once from the user's
 * regional list separator and kept in a static field. The four read methods catch COM exceptions
 * and return an empty string or a partial list instead of throwing.
 */
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Logging;
using AlvoBex.Client;
using Microsoft.CSharp.RuntimeBinder;
using Microsoft.Office.Interop.Outlook;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using OBVATO.Utilities;
using OBVATO.Core.UI;
using OBVATO.Core.Utils;
namespace OBVATO.ValriRio.Outlook
{
    public static class OutlookApplicationHelper
    {
        /// <summary>
        /// Backing field for ListDelimiter; it stays empty until the first access of that property.
        /// </summary>
        private static string m_ListDelimiter;

        #region OutLook MAPI Properties
        /// <summary>
        /// Schema names passed to PropertyAccessor.GetProperty: PR_SMTP_ADDRESS is read from each
        /// recipient, PR_SENDER_SMTP_ADDRESS from report items and PR_ATTACH_FLAGS from
        /// attachments.
        /// </summary>
        private const String PR_SMTP_ADDRESS = "http://schemas.microsoft.com/mapi/proptag/0x39FE001E";
        private const String PR_SENDER_SMTP_ADDRESS = "http://schemas.microsoft.com/mapi/proptag/0x5D01001F";
        private const String PR_SENT_REPRESENTING_SMTP_ADDRESS = "http://schemas.microsoft.com/mapi/proptag/0x5D02001F";
        private const String PR_ATTACH_CONTENT_ID = "http://schemas.microsoft.com/mapi/proptag/0x0FF70003";
        private const String PR_ATTACH_FLAGS = "http://schemas.microsoft.com/mapi/proptag/0x37140003";

        #endregion
        #region Properties
        public static DateTime EmptyOutlookDate = new DateTime(4501, 1, 1);
        #endregion
        #region Methods
        #region OutLook App
        /// <summary>
        /// Backing field for Log, created on first use.
        /// </summary>
        private static OBVATO.Utilities.Logging.Logger m_logger;
        /// <summary>
        /// Returns null when no instance is registered as running, because GetActiveObject throws
        /// in that case and the empty catch discards the exception.
        /// </summary>
        [System.Diagnostics.DebuggerStepThrough]
        private static Microsoft.Office.Interop.Outlook.Application GetCurrentOutlookApplication()
        {
            Microsoft.Office.Interop.Outlook.Application outlook = null;
            try
            {
                outlook = Marshal.GetActiveObject("Outlook.Application") as Microsoft.Office.Interop.Outlook.Application;
            }
            catch
            {
            }
            return outlook;
        }
        public static Microsoft.Office.Interop.Outlook.Application OutlookApplication
        {
            get
            {
                // There is no cached field, so each get first looks for a running instance and
                // only then creates one.
                Microsoft.Office.Interop.Outlook.Application outlook = GetCurrentOutlookApplication();

                if (outlook == null)
                {
                    try
                    {
                        outlook = (Microsoft.Office.Interop.Outlook.Application)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("0006F03A-0000-0000-C000-000000000046")));
                    }
                    catch
                    {
                    }
                }
                // The second attempt waits 500 ms and is not wrapped in a try, so if creation
                // fails again the exception reaches the caller.
                if (outlook == null)
                {
                    Thread.Sleep(500);
                    outlook = (Microsoft.Office.Interop.Outlook.Application)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("0006F03A-0000-0000-C000-000000000046")));
                }
                return outlook;
            }
        }
        #endregion
        private static string ListDelimiter
        {
            get
            {
                // Because the test is IsNullOrEmpty, only a non-empty value stays cached; the
                // default ";" remains when the key or value is missing or the registry read
                // throws.
                if (String.IsNullOrEmpty(m_ListDelimiter))
                {
                    m_ListDelimiter = ";";
                    try
                    {
                        Microsoft.Win32.RegistryKey iRegKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Control Panel\\International");
                        if (iRegKey != null)
                        {
                            object o = iRegKey.GetValue("sList");
                            if (o != null)
                                m_ListDelimiter = o.ToString();
                        }
                    }
                    catch
                    {
                    }
                }
                return m_ListDelimiter;

            }
        }

        /// <summary>
        /// The duplicate check compares whole trimmed entries, so a category is treated as already
        /// present only when an existing entry equals it.
        /// </summary>
        public static String AddCategorie(String existing, String newCateg)
        {
            // Example with delimiter ";": existing "Red; Blue" splits and trims to "Red" and
            // "Blue", so "Blue" returns existing unchanged, while "Green" returns "Red;
            // Blue;Green". newCateg itself is not trimmed before the comparison.
            if (String.IsNullOrEmpty(existing))
                return newCateg;
            else if (!existing.Split(new char[] { ListDelimiter[0] }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim()).Contains(newCateg))
                return existing + ListDelimiter + newCateg;
            else
                return existing;

        }

        public static String RemoveCategorie(String existing, String delCateg)
        {

            // An exact match of the whole string, or an empty input, gives an empty result without
            // splitting.
            if (String.IsNullOrEmpty(existing) || existing == delCateg)
                return "";
            else if (existing.Contains(delCateg))
            {
                // Example with delimiter ";": "Red; Blue;Green" with "Blue" gives the list Red,
                // Blue, Green; Remove drops the first "Blue" and the join yields "Red;Green".
                var categs = existing.Split(new char[] { ListDelimiter[0] }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim()).ToList();

                categs.Remove(delCateg);
                // Entries were trimmed before the join, so any spaces after separators in the
                // input are lost even when nothing was removed.
                return String.Join(ListDelimiter, categs.ToArray());

            }
            return existing;
        }

        /// <summary>
        /// Builds a new draft, tags it with custom properties, adds recipients and file
        /// attachments, shows it, and then merges the caller's HTML into the body Outlook produced
        /// for the displayed draft.
        /// </summary>
        public static void CreateHtmlEmail(IEnumerable<string> sendToList, IEnumerable<string> sendCCList,
                                            string subject, string html, IEnumerable<string> attachs, Context context, int matterId)
        {
            MailItem outlookMail = OutlookApplication.CreateItem(OlItemType.olMailItem) as MailItem;
            // The custom properties, including the matter id, are written only when a context is
            // supplied.
            if (context != null)
            {
                var item = context.GetCurrentUserLogin();
                string userName = item.UserName;
                OutlookPropertiesHelper.SetCustomProperties("JCEmailUserName", outlookMail, userName);
                OutlookPropertiesHelper.SetCustomProperties("JCInstance", outlookMail, JCPathHelper.GetInstanceFromContext(context));
                OutlookPropertiesHelper.SetCustomProperties("JCEmailMatterID", outlookMail, matterId.ToString());
                OutlookPropertiesHelper.SetCustomProperties("JCMustUpdateEmailSource", outlookMail, true.ToString());

            }
            foreach (string to in sendToList)
            {
                Recipient recipient = outlookMail.Recipients.Add(to);
                recipient.Type = (int)OlMailRecipientType.olTo;
            }
            foreach (string to in sendCCList)
            {
                Recipient recipient = outlookMail.Recipients.Add(to);
                recipient.Type = (int)OlMailRecipientType.olCC;
            }
            // Resolution runs once, after every To and CC entry has been added.
            outlookMail.Recipients.ResolveAll();

            foreach (string attach in attachs)
            {
                // Type.Missing lets Outlook use its defaults for the attachment type, position and
                // display name.
                outlookMail.Attachments.Add(attach, Type.Missing, Type.Missing, Type.Missing);
            }

            outlookMail.Subject = subject;
            outlookMail.BodyFormat = OlBodyFormat.olFormatHTML;
            // The draft is activated and shown without blocking before the body is edited, so the
            // HTMLBody read below is the markup of the displayed draft.
            outlookMail.GetInspector.Activate();
            outlookMail.Display(false);
            if (!String.IsNullOrEmpty(html))
            {
                string htmlBody = outlookMail.HTMLBody;
                // Example: for "<html><body lang=en><p>x</p></body>", "<body" is found at index 6,
                // and adding the offset of the next ">" plus one moves the index just past that
                // tag, so the new HTML goes in front of "<p>x</p>".
                int insertIndex = htmlBody.IndexOf("<body");

                // A result of 0 or -1 means "<body" was not found after the start of the text, and
                // the caller's HTML then replaces the whole body. The search is case-sensitive.
                if (insertIndex > 0)
                {
                    insertIndex += htmlBody.Substring(insertIndex).IndexOf(">") + 1;
                    // Only these exact uppercase tags are removed; lowercase or attributed tags in
                    // the caller's HTML are kept.
                    html = html.Replace("<BODY>", "").Replace("</BODY>", "").Replace("<HTML>", "").Replace("</HTML>", "");
                    html = htmlBody.Insert(insertIndex, html);
                    outlookMail.HTMLBody = html;
                }
                else
                {
                    outlookMail.HTMLBody = html;
                }
            }
        }

        /// <summary>
        /// Follows the same flow as CreateHtmlEmail, but stores the API user, server URLs, a
        /// session code and the entity key instead of context data, and attaches files by value.
        /// </summary>
        public static void CreateWebHtmlEmail(AlvoBexClient api, IEnumerable<string> sendToList, IEnumerable<string> sendCCList,
                                            string subject, string html, IEnumerable<string> attachs, int matterId)
        {
            MailItem outlookMail = OutlookApplication.CreateItem(OlItemType.olMailItem) as MailItem;

            if (api != null)
            {

                OutlookPropertiesHelper.SetCustomProperties("JCEmailUserName", outlookMail, api.UserName);
                OutlookPropertiesHelper.SetCustomProperties("JCEmailAuthURL", outlookMail, api.AuthenticationAPI.ServerURL);
                OutlookPropertiesHelper.SetCustomProperties("JCEmailApiURL", outlookMail, api.ServerURL);
                OutlookPropertiesHelper.SetCustomProperties("JCEmailExistingSessionCode", outlookMail, OBVATO.AuthenticationApi.Client.ATHubUser.RequestExistingSessionCode(api.AuthenticationAPI));
                OutlookPropertiesHelper.SetCustomProperties("JCEmailEntity", outlookMail, api.EntityKey);

            }
            // Unlike CreateHtmlEmail, the matter id is written even when no API client is given.
            OutlookPropertiesHelper.SetCustomProperties("JCEmailMatterID", outlookMail, matterId.ToString());

            foreach (string to in sendToList)
            {
                Recipient recipient = outlookMail.Recipients.Add(to);
                recipient.Type = (int)OlMailRecipientType.olTo;
            }
            foreach (string to in sendCCList)
            {
                Recipient recipient = outlookMail.Recipients.Add(to);
                recipient.Type = (int)OlMailRecipientType.olCC;
            }
            outlookMail.Recipients.ResolveAll();

            foreach (string attach in attachs)
            {
                outlookMail.Attachments.Add(attach, OlAttachmentType.olByValue, Type.Missing, Type.Missing);
            }

            outlookMail.Subject = subject;
            outlookMail.BodyFormat = OlBodyFormat.olFormatHTML;
            outlookMail.GetInspector.Activate();
            outlookMail.Display(false);
            if (!String.IsNullOrEmpty(html))
            {
                string htmlBody = outlookMail.HTMLBody;
                int insertIndex = htmlBody.IndexOf("<body");

                if (insertIndex > 0)
                {
                    insertIndex += htmlBody.Substring(insertIndex).IndexOf(">") + 1;
                    html = html.Replace("<BODY>", "").Replace("</BODY>", "").Replace("<HTML>", "").Replace("</HTML>", "");
                    html = htmlBody.Insert(insertIndex, html);
                    outlookMail.HTMLBody = html;
                }
                else
                {
                    outlookMail.HTMLBody = html;
                }
            }
        }

        /// <summary>
        /// For senders of type "ex" the address is resolved through the MAPI namespace to the
        /// Exchange user's primary SMTP address; other senders return SenderEmailAddress with
        /// single quotes removed. Any exception, including a null Exchange user, yields an empty
        /// string.
        /// </summary>
        public static String GetSenderSMTP(this _MailItem mail)
        {
            String emailAddress = "";
            try
            {
                if (mail != null && mail.SenderEmailType != null && mail.SenderEmailType.ToLower() == "ex")
                {
                    Recipient recip = mail.Application.GetNamespace("MAPI").CreateRecipient(mail.SenderEmailAddress);
                    ExchangeUser exchUser = recip.AddressEntry.GetExchangeUser();
                    emailAddress = exchUser.PrimarySmtpAddress;
                }
                else
                    if (mail != null && mail.SenderEmailAddress != null)
                    emailAddress = mail.SenderEmailAddress.Replace("'","");
            }
            catch
            {
            }
            return emailAddress;
        }

        /// <summary>
        /// Reads the sender's SMTP address straight from the report's MAPI property and returns an
        /// empty string if the read fails.
        /// </summary>
        public static String GetSenderSMTP(ReportItem report)
        {
            String emailAddress = "";
            try
            {
                PropertyAccessor pa = report.PropertyAccessor;
                emailAddress = pa.GetProperty(PR_SENDER_SMTP_ADDRESS).ToString();
            }
            catch
            {
            }
            return emailAddress;
        }

        /// <summary>
        /// Reads each recipient's SMTP address through its PropertyAccessor instead of the Address
        /// property.
        /// </summary>
        public static List<String> GetRecipientsSMTP(this _MailItem mail)
        {
            List<String> emailsAddress = new List<string>();
            try
            {
                foreach (Recipient recip in mail.Recipients)
                {
                    // Each read has its own try, so one failing recipient is skipped and the rest
                    // are still returned; the list can be shorter than Recipients.
                    try
                    {
                        PropertyAccessor pa = recip.PropertyAccessor;
                        var address = pa.GetProperty(PR_SMTP_ADDRESS).ToString();
                        emailsAddress.Add(address);
                    }
                    catch
                    { }
                }
            }
            catch
            {
            }
            return emailsAddress;
        }

        /// <summary>
        /// Returns attachment file names, leaving out attachments on HTML mail whose flags property
        /// has the 4 bit set.
        /// </summary>
        public static List<String> GetAttachementsName(this _MailItem mail)
        {
            var attachs = new List<String>();
            try
            {
                foreach (Attachment att in mail.Attachments)
                {
                    bool isCID = false;
                    try
                    {

                        // The flag is read only for HTML bodies, so every attachment on plain-text
                        // or RTF mail is listed.
                        if (mail.BodyFormat == OlBodyFormat.olFormatHTML)
                        {
                            PropertyAccessor pa = att.PropertyAccessor;

                            var flags = pa.GetProperty(PR_ATTACH_FLAGS);


                            // If reading the flags throws, isCID stays false and the attachment is
                            // listed.
                            if (flags != null && ((flags & 4) == 4))
                                isCID = true;
                        }
                    }
                    catch
                    { }
                    if (!isCID)
                    {
                        attachs.Add(att.FileName);
                    }
                }
            }
            catch
            {
            }
            return attachs;
        }

        #endregion

        /// <summary>
        /// Creates the logger on first access and reuses it afterwards.
        /// </summary>
        private static OBVATO.Utilities.Logging.Logger Log { get { if (m_logger == null) m_logger = Logger.GetLogger("OBVATO.ValriRio.Outlook.OutlookApplicationHelper"); return m_logger; } }
    }
}
