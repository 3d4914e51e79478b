// Stand-in for the single sign-on browser flow (the identity provider's sign-in and sign-out pages shown in a
// browser window): a sign-in service, not rebuilt. Written from its callers (OBVATO.Business.UI.WebLoginView,
// OBVATO.Office.AddIn.AddinWebSession, OBVATO.Office.AddIn.Outlook.Web.WebOutlookAddinHelper,
// JEWebClient.BTWebApiClient). No identity provider can be had here, so a sign-in through it is refused; a
// sign-out sends the request to the logout address that the server gave.
using System;
using System.Net;
using System.Windows;

namespace OBVATO.Business.UI
{
    public sealed class WebBrowserWebSsoRequest : WebSsoRequestBase<WebBrowserWebSsoRequest>
    {
        /// <summary>
        /// Signs in through the identity provider ssoId; login(grant_type, ref) receives the provider's answer.
        /// The stand-in has no provider page to show: it refuses, and login is never called.
        /// </summary>
        public static void PingFederateSSO(string ssoId, Func<string, string, bool> login)
        {
            throw new InvalidOperationException(string.Format(
                "Single sign-on \"{0}\" is not available: this build has no identity provider sign-in page.", ssoId));
        }

        /// <summary>
        /// Ends the single sign-on session at logoutUrl. Without a browser window (owner) the stand-in sends
        /// the sign-out request itself; a failed request throws.
        /// </summary>
        public static void PingFederateSLO(string logoutUrl, Window owner = null)
        {
            using (WebClient client = new WebClient())
            {
                client.DownloadString(logoutUrl);
            }
        }
    }
}
