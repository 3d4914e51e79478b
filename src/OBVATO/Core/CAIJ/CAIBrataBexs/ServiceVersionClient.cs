/*
 * Calls the CAIJ version service over WCF: each method passes its arguments unchanged to the
 * channel that ClientBase opens from the binding and endpoint given to the constructor. It returns
 * what the service sends back, either directly or as a task.
 */
namespace OBVATO.Core.CAIJ.CAIBrataBexs
{
    /// <summary>
    /// WCF client of the CAIJ version service (the service is outside code).
    /// </summary>
    public class ServiceVersionClient : System.ServiceModel.ClientBase<IServiceVersion>, IServiceVersion
    {
        public ServiceVersionClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) :
                base(binding, remoteAddress)
        {
        }

        public VersionsList GetServiceVersions(string key, string serviceNamespace)
        {
            return base.Channel.GetServiceVersions(key, serviceNamespace);
        }

        public System.Threading.Tasks.Task<VersionsList> GetServiceVersionsAsync(string key, string serviceNamespace)
        {
            return base.Channel.GetServiceVersionsAsync(key, serviceNamespace);
        }
    }
}
