using System;
using System.Collections.Generic;
using Microsoft.Exchange.WebServices.Data;
using Microsoft.Exchange.WebServices.Autodiscover;
using System.IO;
using System.Configuration;
using Microsoft.Identity.Client;

namespace OBVATO.Utilities.Helpers
{
    /// <summary>
    /// Reads one mailbox over EWS with an app-only token. The constructor waits synchronously for
    /// the token, so a failed sign-in surfaces as an exception from the constructor.
    /// </summary>
    public class ExchangeMailExtension
    {
        // locals
        private ExchangeService m_Service;

        // connect to exchange Online => https://docs.microsoft.com/en-us/exchange/client-developer/exchange-web-services/how-to-configure-an-ews-application-for-oauth-with-the-microsoft-identity-platform-or-adal-for-net
        public ExchangeMailExtension(string exchangeCredentialsID, string exchangeCredentialsPassword, string exchangeAutodiscoverUrl, string EWSServiceUrl = null)
        {
            //Exchange stuff
            m_Service = new ExchangeService(Microsoft.Exchange.WebServices.Data.ExchangeVersion.Exchange2010_SP2);

            // Configure the MSAL client as a confidential client
            var confidentialClientApplication = ConfidentialClientApplicationBuilder
                .Create(ConfigurationManager.AppSettings["appId"])
                .WithClientSecret(exchangeCredentialsPassword)
                .WithTenantId(ConfigurationManager.AppSettings["tenantId"])
                .Build();

            // The ".default" scope asks for every application permission already granted to the
            // app for this resource, as the client-credential flow requires.
            string[] scopes = new string[] { "https://outlook.office365.com/.default" };
            // Make the token request
            var result = confidentialClientApplication.AcquireTokenForClient(scopes).ExecuteAsync().Result;

            // The token is acquired only once, here, for the lifetime of this instance.
            m_Service.Credentials = new OAuthCredentials(result.AccessToken);
            // An app-only token carries no user, so impersonation by SMTP address selects the
            // mailbox every call acts on.
            m_Service.ImpersonatedUserId = new ImpersonatedUserId(ConnectingIdType.SmtpAddress, exchangeCredentialsID);

            // An explicit EWS URL skips autodiscover; otherwise the lookup runs against
            // exchangeAutodiscoverUrl and follows only https redirects.
            if (EWSServiceUrl == null)
                m_Service.AutodiscoverUrl(exchangeAutodiscoverUrl, RedirectionUrlValidationCallback);
            else
                m_Service.Url = new Uri(EWSServiceUrl);
        }

        /// <summary>
        /// Find email in Exchange
        /// </summary>
        /// <param name="searchFilter">Searching parameters</param>
        /// <returns>A list of matching EmailMessage</returns>
        public List<EmailMessage> FindEmails(SearchFilter searchFilter)
        {
            // Collect matching email
            List<EmailMessage> matchingEmail = new List<EmailMessage>();
            
            // Initialize values for the offset and the number of emails to retrieve per page.
            int offset = 0;
            // With 50 per page, a 120-item result takes three calls, at offsets 0, 50 and 100.
            int pageSize = 50;
            bool haveEmails = true;

            // Set up the paging view to allow us to page through results 50 emails at a time.
            ItemView view = new ItemView(pageSize, offset, OffsetBasePoint.Beginning);
            
            //Load received date only, newest first
            view.PropertySet = new PropertySet(ItemSchema.DateTimeReceived);
            // Only the received date is loaded, so callers must load any other property before
            // reading it.
            view.OrderBy.Add(ItemSchema.DateTimeReceived, SortDirection.Descending);             

            while (haveEmails)
            {
                //Get my email
                FindItemsResults<Item> results = m_Service.FindItems(WellKnownFolderName.Inbox, searchFilter, view);

                //Collect the email of this page
                foreach (var item in results.Items)
                {
                    // Every item found must be an EmailMessage; any other item type makes this
                    // cast throw.
                    matchingEmail.Add((EmailMessage)item);
                }

                //More?
                haveEmails = results.MoreAvailable;
                if (haveEmails)
                    view.Offset += pageSize;
            }           
                        
            return  matchingEmail;
        }

        public List<FileAttachment> GetFileAttachments(EmailMessage email)
        {
            List<FileAttachment> fileAttachments = new List<FileAttachment>();
            // A null message gives an empty list. Load fetches the full message, including its
            // attachment collection.
            if (email != null)
            {
                //load email
                email.Load();

                // Get files attachment
                foreach (var attachment in email.Attachments)
                {
                    // Attached items such as forwarded messages are left out; only file
                    // attachments are returned.
                    if (attachment is FileAttachment)
                    {
                        FileAttachment fileAttachment = attachment as FileAttachment;
                        fileAttachments.Add(fileAttachment);
                    }
                }               
            }
            return fileAttachments;            
        }

        /// <summary>
        /// Look if inbox is empty
        /// </summary>
        /// <returns>true if empty</returns>
        public bool IsInboxEmpty()
        {
            // A null filter matches every item, so this pages through the whole inbox to count it.
            return FindEmails(null).Count == 0;
        }

        /// <summary>
        /// Redirection callback policy
        /// </summary>
        /// <param name="redirectionUrl">Required redirection</param>
        /// <returns>true if the redirection uses https</returns>
        private bool RedirectionUrlValidationCallback(string redirectionUrl)
        {
            // The default for the validation callback is to reject the URL.
            bool result = false;

            // Throws UriFormatException on a malformed URL. Uri.Scheme is lower case, so any
            // casing of https passes.
            Uri redirectionUri = new Uri(redirectionUrl);

            // Validate the contents of the redirection URL. In this simple validation
            // callback, the redirection URL is considered valid if it is using HTTPS
            // to encrypt the authentication credentials. 
            if (redirectionUri.Scheme == "https")
            {
                result = true;
            }
            return result;
        }
    }    
}
