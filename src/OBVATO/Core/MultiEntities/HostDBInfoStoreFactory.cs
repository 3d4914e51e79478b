using OBVATO.Core.MultiEntities.Interface;
using OBVATO.Utilities;

namespace OBVATO.Core.MultiEntities
{
    /// <summary>
    /// Holds the store of the hosts' connection details that the program registers at its start
    /// (a HubHostDBInfoStore on the hub's configuration); Get returns null before that.
    /// </summary>
    public class HostDBInfoStoreFactory : Singleton<HostDBInfoStoreFactory>
    {
        private IHostDBInfoStore m_store;

        public void Register(IHostDBInfoStore store)
        {
            m_store = store;
        }

        public IHostDBInfoStore Get()
        {
            return m_store;
        }
    }
}
