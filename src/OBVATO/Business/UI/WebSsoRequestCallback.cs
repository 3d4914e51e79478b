/*
 * Callback given a web SSO request and a canceled flag; T must derive from WebSsoRequestBase<T>.
 */
namespace OBVATO.Business.UI
{
    public delegate void WebSsoRequestCallback<T>(T webSsoRequest, bool canceled) where T : WebSsoRequestBase<T>;
}
