// Stand-in for the single sign-on browser flow (the identity provider's sign-in pages shown in a browser
// window): a sign-in service, not rebuilt. See WebBrowserWebSsoRequest beside this file.
namespace OBVATO.Business.UI
{
    /// <summary>
    /// Base of a single sign-on request; T is the request's own type, which WebSsoRequestCallback&lt;T&gt;
    /// hands back when the request ends. The callers use only the static calls of WebBrowserWebSsoRequest.
    /// </summary>
    public abstract class WebSsoRequestBase<T> where T : WebSsoRequestBase<T>
    {
    }
}
