/*
 * Reads the CAIJ law list over WCF. Every method hands its arguments to the ClientBase channel
 * built from the constructor's binding and address, then returns the reply unchanged, either
 * directly or as a task.
 */
namespace OBVATO.Core.CAIJ.CAIJLoi
{
    using System.Collections.Generic;

    /// <summary>
    /// WCF client of the CAIJ law list service (the service is outside code).
    /// </summary>
    public class LoiClient : System.ServiceModel.ClientBase<ILoi>, ILoi
    {
        public LoiClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) :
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
        /// Sends the key and version as given and returns the service's dictionary unchanged; the
        /// version can be one that GetCurrentVersion returned.
        /// </summary>
        public Dictionary<string, string> GetAll(string key, string version)
        {
            return base.Channel.GetAll(key, version);
        }

        public System.Threading.Tasks.Task<Dictionary<string, string>> GetAllAsync(string key, string version)
        {
            return base.Channel.GetAllAsync(key, version);
        }
    }
}
