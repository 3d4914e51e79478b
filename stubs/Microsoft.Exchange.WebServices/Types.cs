// Stand-in for the EWS Managed API types that the program uses (Microsoft.Exchange.WebServices.Data, not
// served): versions, credentials, impersonation, views, property sets, items and attachments.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Exchange.WebServices.Data
{
    public enum ExchangeVersion { Exchange2007_SP1, Exchange2010, Exchange2010_SP1, Exchange2010_SP2, Exchange2013 }

    public enum ConnectingIdType { PrincipalName, SID, SmtpAddress }

    /// <summary>
    /// Only four folders exist here, while the EWS Managed API's WellKnownFolderName also names
    /// Calendar, Contacts, JunkEmail, Outbox and many more.
    /// </summary>
    public enum WellKnownFolderName { Inbox, SentItems, Drafts, DeletedItems }

    public enum OffsetBasePoint { Beginning, End }

    public enum SortDirection { Ascending, Descending }

    public delegate bool AutodiscoverRedirectionUrlValidationCallback(string redirectionUrl);

    public abstract class ExchangeCredentials
    {
        internal abstract void Apply(System.Net.Http.HttpRequestMessage request);
    }

    /// <summary>An OAuth access token, sent as a bearer token.</summary>
    public class OAuthCredentials : ExchangeCredentials
    {
        private readonly string m_Token;

        public OAuthCredentials(string token)
        {
            m_Token = token;
        }

        internal override void Apply(System.Net.Http.HttpRequestMessage request)
        {
            request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", m_Token);
        }
    }

    public class ImpersonatedUserId
    {
        public ImpersonatedUserId(ConnectingIdType idType, string id)
        {
            IdType = idType;
            Id = id;
        }

        public ConnectingIdType IdType { get; private set; }

        public string Id { get; private set; }
    }

    public abstract class PropertyDefinitionBase
    {
        internal abstract string FieldUri { get; }
    }

    public class PropertyDefinition : PropertyDefinitionBase
    {
        private readonly string m_FieldUri;

        internal PropertyDefinition(string fieldUri)
        {
            m_FieldUri = fieldUri;
        }

        internal override string FieldUri
        {
            get { return m_FieldUri; }
        }
    }

    public static class ItemSchema
    {
        public static readonly PropertyDefinition DateTimeReceived = new PropertyDefinition("item:DateTimeReceived");
    }

    /// <summary>The properties to load besides the item ids.</summary>
    public class PropertySet
    {
        public PropertySet(params PropertyDefinitionBase[] additionalProperties)
        {
            Properties = new List<PropertyDefinitionBase>(additionalProperties);
        }

        internal List<PropertyDefinitionBase> Properties { get; private set; }
    }

    /// <summary>A search restriction, written as its EWS Restriction element's content.</summary>
    public abstract class SearchFilter
    {
        internal abstract string ToRestrictionXml();
    }

    public class OrderByCollection
    {
        internal List<KeyValuePair<PropertyDefinitionBase, SortDirection>> Items { get; } = new List<KeyValuePair<PropertyDefinitionBase, SortDirection>>();

        public void Add(PropertyDefinitionBase property, SortDirection direction)
        {
            Items.Add(new KeyValuePair<PropertyDefinitionBase, SortDirection>(property, direction));
        }
    }

    /// <summary>One page of a search: at most PageSize items from Offset.</summary>
    public class ItemView
    {
        public ItemView(int pageSize, int offset, OffsetBasePoint offsetBasePoint)
        {
            PageSize = pageSize;
            Offset = offset;
            OffsetBasePoint = offsetBasePoint;
        }

        public int PageSize { get; set; }

        public int Offset { get; set; }

        public OffsetBasePoint OffsetBasePoint { get; set; }

        public PropertySet PropertySet { get; set; }

        public OrderByCollection OrderBy { get; } = new OrderByCollection();
    }

    /// <summary>
    /// Unlike the EWS Managed API's class, this one has no TotalCount or NextPageOffset, only the
    /// page's items and MoreAvailable.
    /// </summary>
    public class FindItemsResults<TItem> : IEnumerable<TItem>
    {
        internal FindItemsResults(List<TItem> items, bool moreAvailable)
        {
            Items = items.AsReadOnly();
            MoreAvailable = moreAvailable;
        }

        public System.Collections.ObjectModel.ReadOnlyCollection<TItem> Items { get; private set; }

        public bool MoreAvailable { get; private set; }

        public IEnumerator<TItem> GetEnumerator()
        {
            return Items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class Item
    {
        internal Item(ExchangeService service, string id, string changeKey)
        {
            Service = service;
            Id = id;
            ChangeKey = changeKey;
        }

        internal ExchangeService Service { get; private set; }

        public string Id { get; private set; }

        internal string ChangeKey { get; private set; }

        /// <summary>
        /// A value that was never loaded reads as DateTime.MinValue here; the EWS Managed API
        /// throws ServiceObjectPropertyException instead.
        /// </summary>
        public DateTime DateTimeReceived { get; internal set; }

        public AttachmentCollection Attachments { get; } = new AttachmentCollection();

        /// <summary>Loads the item's attachments (their ids, names, types and sizes) from the server.</summary>
        public void Load()
        {
            Service.LoadItem(this);
        }
    }

    public class EmailMessage : Item
    {
        internal EmailMessage(ExchangeService service, string id, string changeKey) : base(service, id, changeKey)
        {
        }
    }

    public abstract class Attachment
    {
        public string Id { get; internal set; }

        public string Name { get; internal set; }

        public string ContentType { get; internal set; }

        public int Size { get; internal set; }
    }

    /// <summary>
    /// This class has no Content or Load, so attachment bytes cannot be fetched, unlike the EWS
    /// Managed API's FileAttachment.
    /// </summary>
    public class FileAttachment : Attachment
    {
    }

    public class ItemAttachment : Attachment
    {
    }

    public class AttachmentCollection : IEnumerable<Attachment>
    {
        internal List<Attachment> Items { get; } = new List<Attachment>();

        public int Count
        {
            get { return Items.Count; }
        }

        public IEnumerator<Attachment> GetEnumerator()
        {
            return Items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// This exception carries only a message; the EWS Managed API's version also exposes the
    /// server's ErrorCode and Response.
    /// </summary>
    public class ServiceResponseException : Exception
    {
        public ServiceResponseException(string message) : base(message)
        {
        }
    }

    public class AutodiscoverLocalException : Exception
    {
        public AutodiscoverLocalException(string message) : base(message)
        {
        }
    }
}
