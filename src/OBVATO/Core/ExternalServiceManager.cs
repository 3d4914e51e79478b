using System;
using System.Collections.Generic;

namespace OBVATO.Core
{
    /// <summary>
    /// The external services (IExternalService) that the loaded parts register
    /// (ExternalServiceRegister), by name (the full name of the service class). A service is
    /// created by its creator when it is first asked for, then kept.
    /// </summary>
    public class ExternalServiceManager
    {
        private readonly object m_Lock = new object();
        private readonly Dictionary<string, Func<IExternalService>> m_Creators = new Dictionary<string, Func<IExternalService>>();
        private readonly Dictionary<string, IExternalService> m_Services = new Dictionary<string, IExternalService>();

        private ExternalServiceManager()
        {
        }

        /// <summary>
        /// Registers the creator of a service; a second registration under the same name replaces
        /// the first.
        /// </summary>
        public void Add(string name, Func<IExternalService> creator)
        {
            lock (m_Lock)
            {
                m_Creators[name] = creator;
                m_Services.Remove(name);
            }
        }

        /// <summary>
        /// The service registered under the name; null when none is.
        /// </summary>
        public IExternalService Get(string name)
        {
            lock (m_Lock)
            {
                if (m_Services.TryGetValue(name, out IExternalService service))
                    return service;
                if (!m_Creators.TryGetValue(name, out Func<IExternalService> creator) || creator == null)
                    return null;
                service = creator();
                m_Services[name] = service;
                return service;
            }
        }
    }
}
