using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using OBVATO.Core.DataAccess;
using OBVATO.Core.MetaData;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A meta data object (BaseMetaData, stored as JSON) attached to an object of any class
    /// (ObjectClassId, ObjectId). A change inside the meta data object counts as a change of this
    /// object, so it is saved with it.
    /// </summary>
    public class MetaData : BusinessObject
    {
        private BaseMetaData m_hookedObject;

        public MetaData(Context context = null) : base(context)
        {
        }

        public MetaData(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public MetaData(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAMetaData(Context.Storage);
        }

        public int ObjectClassId
        {
            get { return Convert.ToInt32(Attributes[MetaDataAttributes.ObjectClassId]); }
            set { SetAttribute(MetaDataAttributes.ObjectClassId, value); }
        }

        public int ObjectId
        {
            get { return Convert.ToInt32(Attributes[MetaDataAttributes.ObjectId]); }
            set { SetAttribute(MetaDataAttributes.ObjectId, value); }
        }

        /// <summary>
        /// Ties the meta data to the object it describes: its class and its id (the id through the
        /// related object, as the owner's other references are kept).
        /// </summary>
        public void SyncWithRelatedObject(BusinessObject relatedObject)
        {
            if (relatedObject == null)
                return;
            ObjectClassId = relatedObject.ClassId;
            SyncWithRelatedObject(relatedObject, MetaDataAttributes.ObjectId);
        }

        public BaseMetaData MetaDataObject
        {
            get
            {
                BaseMetaData metaDataObject = Attributes[MetaDataAttributes.MetaDataObject] as BaseMetaData;
                Hook(metaDataObject);
                return metaDataObject;
            }
            set
            {
                SetAttribute(MetaDataAttributes.MetaDataObject, value);
                Hook(value);
            }
        }

        /// <summary>
        /// Follows the changes of the meta data object held now, and no more those of the one
        /// held before.
        /// </summary>
        private void Hook(BaseMetaData metaDataObject)
        {
            if (ReferenceEquals(metaDataObject, m_hookedObject))
                return;

            RemoveHandler(m_hookedObject, OnMetaDataObjectChanged);
            m_hookedObject = metaDataObject;
            AddHandler(m_hookedObject, OnMetaDataObjectChanged);
        }

        private void OnMetaDataObjectChanged(object sender, PropertyChangedEventArgs e)
        {
            NotifyPropertyChanged(nameof(MetaDataObject));
        }

        /// <summary>
        /// The message properties of an e-mail file, read with the MsgReader package: an Outlook
        /// message (.msg) or a MIME message (.eml). Keys: MsgTitle (subject), MsgDate (send date, local
        /// time, in the current culture), MsgFromName, MsgFromAddress, MsgToName and MsgToAddress (the
        /// To recipients, ';'-separated, names and addresses in the same order) and MsgCC (the Cc
        /// addresses, ';'-separated); a property the message lacks has no key. Other files have no
        /// message properties (empty dictionary). A file that can't be read (still locked...) throws.
        /// </summary>
        public static Dictionary<string, string> GetDocProperties(string fileName)
        {
            var properties = new Dictionary<string, string>();
            string extension = Path.GetExtension(fileName ?? String.Empty).ToLowerInvariant();
            if (extension == ".msg")
            {
                using (var message = new MsgReader.Outlook.Storage.Message(fileName, FileAccess.Read))
                {
                    AddDocProperty(properties, "MsgTitle", message.Subject);
                    AddDocProperty(properties, "MsgDate", message.SentOn?.LocalDateTime.ToString());
                    AddDocProperty(properties, "MsgFromName", message.Sender?.DisplayName);
                    AddDocProperty(properties, "MsgFromAddress", message.Sender?.Email);
                    var recipients = message.Recipients ?? new List<MsgReader.Outlook.Storage.Recipient>();
                    var to = recipients.Where(x => x.Type == MsgReader.Outlook.RecipientType.To).ToList();
                    if (to.Count > 0)
                    {
                        properties["MsgToName"] = String.Join(";", to.Select(x => x.DisplayName ?? String.Empty));
                        properties["MsgToAddress"] = String.Join(";", to.Select(x => x.Email ?? String.Empty));
                    }
                    AddDocProperty(properties, "MsgCC", String.Join(";", recipients.Where(x => x.Type == MsgReader.Outlook.RecipientType.Cc).Select(x => x.Email)));
                }
            }
            else if (extension == ".eml")
            {
                MsgReader.Mime.Header.MessageHeader headers = MsgReader.Mime.Message.Load(new FileInfo(fileName)).Headers;
                AddDocProperty(properties, "MsgTitle", headers.Subject);
                if (headers.DateSent != DateTimeOffset.MinValue)
                    AddDocProperty(properties, "MsgDate", headers.DateSent.LocalDateTime.ToString());
                AddDocProperty(properties, "MsgFromName", headers.From?.DisplayName);
                AddDocProperty(properties, "MsgFromAddress", headers.From?.Address);
                if (headers.To != null && headers.To.Count > 0)
                {
                    properties["MsgToName"] = String.Join(";", headers.To.Select(x => x.DisplayName ?? String.Empty));
                    properties["MsgToAddress"] = String.Join(";", headers.To.Select(x => x.Address ?? String.Empty));
                }
                if (headers.Cc != null)
                    AddDocProperty(properties, "MsgCC", String.Join(";", headers.Cc.Select(x => x.Address)));
            }
            return properties;
        }

        private static void AddDocProperty(Dictionary<string, string> properties, string key, string value)
        {
            if (!String.IsNullOrEmpty(value))
                properties[key] = value;
        }
    }
}
