// Stand-in for Microsoft.Exchange.WebServices.Data.ExchangeService (EWS Managed API, not served): finds items
// of a well-known folder a page at a time (FindItem), loads an item's attachment list (GetItem) and locates the
// service by POX autodiscover, through SOAP requests to the Exchange Web Services endpoint.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security;
using System.Text;
using System.Xml.Linq;

namespace Microsoft.Exchange.WebServices.Data
{
    public class ExchangeService
    {
        private static readonly XNamespace s_Types = "http://schemas.microsoft.com/exchange/services/2006/types";
        private static readonly XNamespace s_Messages = "http://schemas.microsoft.com/exchange/services/2006/messages";

        public ExchangeService(ExchangeVersion requestedServerVersion)
        {
            RequestedServerVersion = requestedServerVersion;
        }

        public ExchangeVersion RequestedServerVersion { get; private set; }

        public Uri Url { get; set; }

        public ExchangeCredentials Credentials { get; set; }

        public ImpersonatedUserId ImpersonatedUserId { get; set; }

        /// <summary>
        /// Sets Url from the POX autodiscover answer for the address's domain (or for the autodiscover URL given
        /// in its place). Redirections are followed only when the callback accepts them.
        /// </summary>
        public void AutodiscoverUrl(string emailAddress, AutodiscoverRedirectionUrlValidationCallback validateRedirectionUrlCallback)
        {
            var candidates = new List<string>();
            // An HTTPS URL is accepted here in place of an e-mail address. Otherwise only two
            // HTTPS POX endpoints are tried. The EWS Managed API also tries SOAP autodiscover, the
            // plain-HTTP redirect endpoint and a DNS SRV lookup before it gives up.
            if (Uri.TryCreate(emailAddress, UriKind.Absolute, out Uri direct) && direct.Scheme == Uri.UriSchemeHttps)
            {
                candidates.Add(direct.ToString());
            }
            else
            {
                string domain = emailAddress.Substring(emailAddress.IndexOf('@') + 1);
                candidates.Add("https://" + domain + "/autodiscover/autodiscover.xml");
                candidates.Add("https://autodiscover." + domain + "/autodiscover/autodiscover.xml");
            }
            string body = "<Autodiscover xmlns=\"http://schemas.microsoft.com/exchange/autodiscover/outlook/requestschema/2006\"><Request><EMailAddress>"
                + SecurityElement.Escape(emailAddress) + "</EMailAddress><AcceptableResponseSchema>http://schemas.microsoft.com/exchange/autodiscover/outlook/responseschema/2006a</AcceptableResponseSchema></Request></Autodiscover>";
            using (var client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }))
            {
                foreach (var candidate in candidates)
                {
                    string url = candidate;
                    for (int hop = 0; hop < 10 && url != null; hop++)
                    {
                        HttpResponseMessage response;
                        try
                        {
                            response = Send(client, url, body, "text/xml");
                        }
                        catch (HttpRequestException)
                        {
                            break;
                        }
                        if (response.StatusCode >= HttpStatusCode.MultipleChoices && response.StatusCode < HttpStatusCode.BadRequest && response.Headers.Location != null)
                        {
                            string next = new Uri(new Uri(url), response.Headers.Location).ToString();
                            url = validateRedirectionUrlCallback != null && validateRedirectionUrlCallback(next) ? next : null;
                            continue;
                        }
                        if (response.IsSuccessStatusCode)
                        {
                            var ewsUrl = XDocument.Parse(response.Content.ReadAsStringAsync().GetAwaiter().GetResult()).Descendants().FirstOrDefault(x => x.Name.LocalName == "EwsUrl");
                            if (ewsUrl != null)
                            {
                                Url = new Uri(ewsUrl.Value);
                                return;
                            }
                        }
                        break;
                    }
                }
            }
            throw new AutodiscoverLocalException("The Autodiscover service couldn't be located.");
        }

        public FindItemsResults<Item> FindItems(WellKnownFolderName parentFolderName, SearchFilter searchFilter, ItemView view)
        {
            // Every search asks for IdOnly plus the view's extra properties, so subject, sender
            // and other first-class properties stay unset. In the EWS Managed API a PropertySet
            // starts from FirstClassProperties, and FindItems loads those when the view names no
            // set.
            var shape = new StringBuilder("<m:ItemShape><t:BaseShape>IdOnly</t:BaseShape>");
            if (view.PropertySet != null && view.PropertySet.Properties.Count > 0)
                shape.Append("<t:AdditionalProperties>").Append(string.Concat(view.PropertySet.Properties.Select(x => "<t:FieldURI FieldURI=\"" + x.FieldUri + "\"/>"))).Append("</t:AdditionalProperties>");
            shape.Append("</m:ItemShape>");
            string page = string.Format(CultureInfo.InvariantCulture, "<m:IndexedPageItemView MaxEntriesReturned=\"{0}\" Offset=\"{1}\" BasePoint=\"{2}\"/>", view.PageSize, view.Offset, view.OffsetBasePoint);
            string restriction = searchFilter == null ? string.Empty : "<m:Restriction>" + searchFilter.ToRestrictionXml() + "</m:Restriction>";
            string order = view.OrderBy.Items.Count == 0 ? string.Empty : "<m:SortOrder>" + string.Concat(view.OrderBy.Items.Select(x =>
                "<t:FieldOrder Order=\"" + x.Value + "\"><t:FieldURI FieldURI=\"" + x.Key.FieldUri + "\"/></t:FieldOrder>")) + "</m:SortOrder>";
            string folder = "<m:ParentFolderIds><t:DistinguishedFolderId Id=\"" + FolderId(parentFolderName) + "\"/></m:ParentFolderIds>";

            // Traversal is always Shallow here, while the EWS Managed API's ItemView lets a caller
            // choose other traversals through its Traversal property.
            XElement message = Call("<m:FindItem Traversal=\"Shallow\">" + shape + page + restriction + order + folder + "</m:FindItem>", "FindItemResponseMessage");
            XElement root = message.Element(s_Messages + "RootFolder");
            var items = new List<Item>();
            foreach (var element in root?.Element(s_Types + "Items")?.Elements() ?? Enumerable.Empty<XElement>())
                items.Add(ReadItem(element));
            bool last = root == null || (string)root.Attribute("IncludesLastItemInRange") != "false";
            return new FindItemsResults<Item>(items, !last);
        }

        internal void LoadItem(Item item)
        {
            XElement message = Call("<m:GetItem><m:ItemShape><t:BaseShape>IdOnly</t:BaseShape><t:AdditionalProperties><t:FieldURI FieldURI=\"item:Attachments\"/>"
                + "<t:FieldURI FieldURI=\"item:DateTimeReceived\"/></t:AdditionalProperties></m:ItemShape><m:ItemIds><t:ItemId Id=\"" + SecurityElement.Escape(item.Id) + "\"/></m:ItemIds></m:GetItem>",
                "GetItemResponseMessage");
            XElement loaded = message.Element(s_Messages + "Items")?.Elements().FirstOrDefault();
            item.Attachments.Items.Clear();
            if (loaded == null)
                return;
            ReadReceived(loaded, item);
            foreach (var element in loaded.Element(s_Types + "Attachments")?.Elements() ?? Enumerable.Empty<XElement>())
            {
                Attachment attachment = element.Name.LocalName == "FileAttachment" ? (Attachment)new FileAttachment() : new ItemAttachment();
                attachment.Id = (string)element.Element(s_Types + "AttachmentId")?.Attribute("Id");
                attachment.Name = (string)element.Element(s_Types + "Name");
                attachment.ContentType = (string)element.Element(s_Types + "ContentType");
                attachment.Size = (int?)element.Element(s_Types + "Size") ?? 0;
                item.Attachments.Items.Add(attachment);
            }
        }

        private Item ReadItem(XElement element)
        {
            XElement id = element.Element(s_Types + "ItemId");
            // Only Message elements become EmailMessage; appointments, contacts and other kinds
            // come back as a plain Item, where the EWS Managed API returns their own classes.
            Item item = element.Name.LocalName == "Message"
                ? new EmailMessage(this, (string)id?.Attribute("Id"), (string)id?.Attribute("ChangeKey"))
                : new Item(this, (string)id?.Attribute("Id"), (string)id?.Attribute("ChangeKey"));
            ReadReceived(element, item);
            return item;
        }

        private static void ReadReceived(XElement element, Item item)
        {
            var received = element.Element(s_Types + "DateTimeReceived");
            if (received != null)
                item.DateTimeReceived = DateTime.Parse(received.Value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal).ToLocalTime();
        }

        private static string FolderId(WellKnownFolderName folder)
        {
            switch (folder)
            {
                case WellKnownFolderName.SentItems: return "sentitems";
                case WellKnownFolderName.Drafts: return "drafts";
                case WellKnownFolderName.DeletedItems: return "deleteditems";
                default: return "inbox";
            }
        }

        /// <summary>Sends one operation and returns its response message; an error response throws.</summary>
        private XElement Call(string operation, string responseMessage)
        {
            // The EWS Managed API throws ServiceLocalException for a missing Url, not
            // InvalidOperationException.
            if (Url == null)
                throw new InvalidOperationException("The Url property on the ExchangeService object must be set.");
            string header = "<t:RequestServerVersion Version=\"" + RequestedServerVersion + "\"/>";
            if (ImpersonatedUserId != null)
                header += "<t:ExchangeImpersonation><t:ConnectingSID><t:" + ImpersonatedUserId.IdType + ">" + SecurityElement.Escape(ImpersonatedUserId.Id)
                    + "</t:" + ImpersonatedUserId.IdType + "></t:ConnectingSID></t:ExchangeImpersonation>";
            string envelope = "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:t=\"" + s_Types + "\" xmlns:m=\"" + s_Messages + "\">"
                + "<soap:Header>" + header + "</soap:Header><soap:Body>" + operation + "</soap:Body></soap:Envelope>";
            using (var client = new HttpClient())
            {
                HttpResponseMessage response = Send(client, Url.ToString(), envelope, "text/xml");
                string text = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                XDocument document;
                try
                {
                    document = XDocument.Parse(text);
                }
                catch (System.Xml.XmlException)
                {
                    // A reply that is not XML gives ServiceResponseException here, where the EWS
                    // Managed API raises ServiceRequestException for failed HTTP requests.
                    throw new ServiceResponseException("The server answered " + (int)response.StatusCode + " " + response.ReasonPhrase + ".");
                }
                var fault = document.Descendants().FirstOrDefault(x => x.Name.LocalName == "faultstring");
                if (fault != null)
                    throw new ServiceResponseException(fault.Value);
                XElement message = document.Descendants(s_Messages + responseMessage).FirstOrDefault();
                if (message == null)
                    throw new ServiceResponseException("The response holds no " + responseMessage + ".");
                if ((string)message.Attribute("ResponseClass") == "Error")
                    throw new ServiceResponseException((string)message.Element(s_Messages + "MessageText") ?? (string)message.Element(s_Messages + "ResponseCode"));
                return message;
            }
        }

        private HttpResponseMessage Send(HttpClient client, string url, string body, string contentType)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, url) { Content = new StringContent(body, Encoding.UTF8, contentType) };
            Credentials?.Apply(request);
            return client.SendAsync(request).GetAwaiter().GetResult();
        }
    }
}
