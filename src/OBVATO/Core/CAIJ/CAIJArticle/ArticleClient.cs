/*
 * Fetches CAIJ article data over WCF by sending every call straight to the ClientBase channel
 * built from the given binding and address. Both operations take the key, and GetHtmlOverview also
 * takes a law id, an article number and a version string. Each operation has a task-returning twin
 * that uses the same channel.
 */
namespace OBVATO.Core.CAIJ.CAIJArticle
{
    /// <summary>
    /// WCF client of the CAIJ article service (the service is outside code).
    /// </summary>
    public class ArticleClient : System.ServiceModel.ClientBase<IArticle>, IArticle
    {
        public ArticleClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) :
                base(binding, remoteAddress)
        {
        }

        public string GetCurrentVersion(string key)
        {
            return base.Channel.GetCurrentVersion(key);
        }

        public System.Threading.Tasks.Task<string> GetCurrentVersionAsync(string key)
        {
            return base.Channel.GetCurrentVersionAsync(key);
        }

        /// <summary>
        /// Returns the service's HTML text as it arrives; nothing here checks or changes the four
        /// strings it sends.
        /// </summary>
        public string GetHtmlOverview(string loiId, string noArticle, string key, string version)
        {
            return base.Channel.GetHtmlOverview(loiId, noArticle, key, version);
        }

        public System.Threading.Tasks.Task<string> GetHtmlOverviewAsync(string loiId, string noArticle, string key, string version)
        {
            return base.Channel.GetHtmlOverviewAsync(loiId, noArticle, key, version);
        }
    }
}
