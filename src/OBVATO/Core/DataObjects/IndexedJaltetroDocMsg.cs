using System;
using System.IO;
using System.Linq;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The mail data of a document that is an e-mail (.msg or .eml), in table indexed_data.gdedocmsg
    /// under the id of the document: sender, recipients (To, Cc), send date, subject and whether it
    /// has attachments, which the document lists show and filter on. SyncMsg and SyncEML read them
    /// from the file (MsgReader package).
    /// </summary>
    public class IndexedJaltetroDocMsg : BusinessObject
    {
        private Logger m_logger;

        public IndexedJaltetroDocMsg(Context context = null)
            : this(0, context)
        {
        }

        public IndexedJaltetroDocMsg(int internalId, Context context = null)
            : base(internalId, context)
        {
        }

        public IndexedJaltetroDocMsg(JCAttributeCollection attributes, Context context = null)
            : base(attributes, context)
        {
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAIndexedJaltetroDocMsg(Context.Storage);
        }

        /// <summary>
        /// Reads the mail data of an Outlook message (.msg) from the stream, which stays open.
        /// False when the stream is not a message that can be read.
        /// </summary>
        public bool SyncMsg(Stream stream)
        {
            try
            {
                using (MsgReader.Outlook.Storage.Message message = new MsgReader.Outlook.Storage.Message(stream, FileAccess.Read, false))
                {
                    Sender = message.Sender?.Email ?? message.Sender?.DisplayName;
                    ToRecipients = message.GetEmailRecipients(MsgReader.Outlook.RecipientType.To, false, false);
                    CcRecipients = message.GetEmailRecipients(MsgReader.Outlook.RecipientType.Cc, false, false);
                    SentOn = message.SentOn?.LocalDateTime;
                    Subject = message.Subject;
                    Attachment = message.Attachments != null && message.Attachments.Count > 0;
                }
                return true;
            }
            catch (Exception e)
            {
                Log.Warn("The message could not be read: {0}", e.Message);
                return false;
            }
        }

        /// <summary>
        /// Reads the mail data of a MIME message (.eml) from the file. False when the file is not a
        /// message that can be read.
        /// </summary>
        public bool SyncEML(string fileName)
        {
            try
            {
                MsgReader.Mime.Message message = MsgReader.Mime.Message.Load(new FileInfo(fileName));
                if (message == null || message.Headers == null)
                    return false;

                Sender = message.Headers.From?.Address ?? message.Headers.From?.DisplayName;
                ToRecipients = message.Headers.To != null ? string.Join("; ", message.Headers.To.Select(x => x.ToString())) : null;
                CcRecipients = message.Headers.Cc != null ? string.Join("; ", message.Headers.Cc.Select(x => x.ToString())) : null;
                SentOn = message.Headers.DateSent == DateTimeOffset.MinValue ? (DateTime?)null : message.Headers.DateSent.LocalDateTime;
                Subject = message.Headers.Subject;
                Attachment = message.Attachments != null && message.Attachments.Count > 0;
                return true;
            }
            catch (Exception e)
            {
                Log.Warn("The message could not be read: {0}", e.Message);
                return false;
            }
        }

        #region Properties

        public string Sender
        {
            get { return Attributes[IndexedJaltetroDocMsgAttributes.Sender] as string; }
            set { SetAttribute(IndexedJaltetroDocMsgAttributes.Sender, value); }
        }

        public string ToRecipients
        {
            get { return Attributes[IndexedJaltetroDocMsgAttributes.ToRecipients] as string; }
            set { SetAttribute(IndexedJaltetroDocMsgAttributes.ToRecipients, value); }
        }

        public string CcRecipients
        {
            get { return Attributes[IndexedJaltetroDocMsgAttributes.CcRecipients] as string; }
            set { SetAttribute(IndexedJaltetroDocMsgAttributes.CcRecipients, value); }
        }

        public DateTime? SentOn
        {
            get { return Attributes[IndexedJaltetroDocMsgAttributes.SentOn].CastTo<DateTime?>(); }
            set { SetNullableAttribute(IndexedJaltetroDocMsgAttributes.SentOn, value); }
        }

        public string Subject
        {
            get { return Attributes[IndexedJaltetroDocMsgAttributes.Subject] as string; }
            set { SetAttribute(IndexedJaltetroDocMsgAttributes.Subject, value); }
        }

        /// <summary>
        /// Whether the message has attachments.
        /// </summary>
        public bool Attachment
        {
            get { return Attributes[IndexedJaltetroDocMsgAttributes.Attachment].CastTo<bool?>().GetValueOrDefault(); }
            set { SetAttribute(IndexedJaltetroDocMsgAttributes.Attachment, value); }
        }

        #endregion

        private Logger Log => m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.IndexedJaltetroDocMsg"));
    }
}
