/*
 * Holds one web-hook manager shared through the singleton. Get returns null until Register is
 * called, and a later Register replaces it.
 */
using OBVATO.Utilities;

namespace OBVATO.Core.Utils
{
    public class WebHookManagerFactory : Singleton<WebHookManagerFactory>
    {
        private IWebHookManager m_WebHookManager = null;

        public void Register(IWebHookManager webHookManager)
        {
            m_WebHookManager = webHookManager;
        }

        public IWebHookManager Get()
        {
            return m_WebHookManager;
        }

    }
}
