/*
 * Host-level helpers that list and count hosts, build database contexts from stored host
 * connection info, detect a duplicate address and port, choose a host, and register new hosts.
 * CreateContext fetches the host's DBInfo from the store returned by HostDBInfoStoreFactory and
 * passes its credentials and address to ContextHelper. On a remote infra, InitializeNewHost first
 * registers the host with the hub through its web API, then saves the host locally and
 * synchronizes it.
 */
using System;
using System.Diagnostics;
using System.Linq;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.MultiEntities.Interface;
using OBVATO.Core.MultiEntities.utils;
using OBVATO.Core.Storage;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;
using OBVATO.WebApi.Client;

namespace OBVATO.Core.MultiEntities.BusinessTools
{
    #region BTHost
    public class BTHost
    {
        #region Methods

		#region Get array of host
		/// <summary>
		/// Returns null, not an empty array, when loading fails; when there are no hosts it returns
		/// an empty array.
		/// </summary>
		public static Host[] GetHosts(Context context)
		{
			HostCollection hosts = new HostCollection(context);
			if (hosts.Load() == Status.NoError)
			{
				Host[] aHost = new Host[hosts.Count];
				for (int i = 0; i < aHost.Length; ++i)
					aHost[i] = hosts[i];
				return aHost;
			}
			return null;
		}
		#endregion
        #region Create Context function
        /// <summary>
        /// Connects to the postgres database by default and throws when the store holds no info for
        /// hostId.
        /// </summary>
        public static Context CreateContext(int hostId, string databaseName = "postgres", string[] schemaNames = null)
		{
			IHostDBInfoStore dBInfoStore = Singleton<HostDBInfoStoreFactory>.Instance.Get();
			DBInfo dBInfo = dBInfoStore.Get(hostId);

			if (dBInfo == null)
			{
				throw new Exception(string.Format("Unable to get host info from hostId {0}", hostId));
			}

			return ContextHelper.CreateContext(dBInfo.DbUserName, dBInfo.DbUserPassword,
				dBInfo.AsUser, dBInfo.Address, dBInfo.Port, new PostgresDb(databaseName, true), schemas: schemaNames);
		}

		/// <summary>
		/// Does the same lookup, but the caller supplies the whole database descriptor and no
		/// schema names are passed.
		/// </summary>
		public static Context CreateContext(int hostId, DatabaseDescriptor dbdesc)
		{
			IHostDBInfoStore dBInfoStore = Singleton<HostDBInfoStoreFactory>.Instance.Get();
			DBInfo dBInfo = dBInfoStore.Get(hostId);

			return ContextHelper.CreateContext(dBInfo.DbUserName, dBInfo.DbUserPassword, dBInfo.AsUser, dBInfo.Address, dBInfo.Port, dbdesc);
		}
        #endregion
		#region AlreadyExists function
		public static bool AlreadyExists(string address, int port, Context context, int hostID = 0)
		{
		    Debug.Assert(context != null || Singleton<Contexts>.Instance.CurrentContext != null, "context is not defined!");
          
			if (context == null)
				context = Singleton<Contexts>.Instance.CurrentContext;

				HostCollection hosts = new HostCollection(context);
				Criteria criteria = new Criteria();
				// A positive hostID is excluded, so a host that is being edited does not match its
				// own address and port.
				if (hostID > 0)
					criteria.Add(new Criterion(MultiEntitiesEnum.Host, StandardAttributes.Id, hostID, Criterion.Operators.Different));
				criteria.Add(new Criterion(MultiEntitiesEnum.Host, HostAttributes.Address, address, Criterion.Operators.Equal),
					Criteria.LogicalOperartors.And);
				criteria.Add(new Criterion(MultiEntitiesEnum.Host, HostAttributes.Port, port, Criterion.Operators.Same),
					Criteria.LogicalOperartors.And);
				// True when at least one other host has the same address and port.
				return hosts.QueryCount(criteria) > 0;
		}
		#endregion
        #region GetLessOccupiedHostId method
        public static int GetLessOccupiedHostId(Context context)
		{
            Infra currentInfra = BTInfra.GetByKey(context.GetMultiEntitiesConfig().CurrentInfraKey, context);
            // Falls back to infra id 1 when the current infra key matches no infra.
            int infraId = (currentInfra?.Id ?? 1);
            return new DAHost(context.Storage).GetLessOccupiedHostId(infraId);
        }
		#endregion
		#region CountHosts method
		public static long CountHosts(Context context)
		{
			HostCollection hosts = new HostCollection(context);
			return hosts.QueryCount();
		}
		#endregion
		#region FindHostForInfra method
		internal static int? FindHostForInfra(int infraId, Context multiDBContext)
		{
            // An infraId of 0 gives null without running a query.
            if (infraId == 0)
            {
                return null;
            }
            else
            {
                // get host with minimum num entities
                HostCollection hosts = new HostCollection(multiDBContext);
                // The ascending sort on NumEntities puts the least loaded host of the infra first;
                // for example, hosts with 5 and 2 entities give the one with 2.
                hosts.SortDescriptor.Add(MultiEntitiesEnum.Host, HostAttributes.NumEntities, SortOrder.Ascending);
                Criteria criteria = new Criteria();
                criteria.Add(new Criterion(MultiEntitiesEnum.Host, HostAttributes.InfraId, infraId));
                Status res = hosts.Load(criteria, 0, 1);
                // A failed load, or an infra without hosts, gives null.
                if (res != Status.NoError)
                    return null;

                Host host = (from Host h in hosts select h).FirstOrDefault<Host>();
                if (host == null)
                    return null;

                return host.Id;
            }
        }
		#endregion
		#region InitializeNewHost method
		public static bool InitializeNewHost(Host host)
		{
			// A null remote-infra flag counts as not remote.
			if (host.Context.GetIsRemoteInfra() ?? false)
			{ 
				using (var webClient = GetHubWebClient(host.Context))
				{
					// Hub failures are logged and return false before anything is saved locally.
					if (webClient == null)
					{
						Log.Error("Unbale to initialize the infra in the main hub.");
						return false;
					}
					var hostModel = ATHostForServices.InitializeNewHost(webClient, InfraSynchHelper.CreateSynchHostForm(host));
					if (hostModel == null)
					{
						Log.Error("Unbale to initialize the host in the main hub.");
						return false;
					}
					// The host saved locally takes the id returned by the hub, so both sides share
					// that id.
					host.Id = hostModel.Id;
				
				}
				
			}
			
			if (host.Save() != Status.NoError)
				return false;

			// Synchronization runs only after a successful save.
			InfraSynchHelper.Synchronize(host, true);

			return true;
		}

		static WebAPIClient GetHubWebClient(Context context)
		{
			if (context == null)
				return null;

			return new WebAPIClient(context.GetMultiEntitiesConfig().HubApiURL);
		}

		#endregion

        private static Logger Log
        {
            get
            {
                // The logger named BTHost is created on first access and then kept in m_logger.
                if (m_logger == null)
                    m_logger = Logger.GetLogger("BTHost");
                    return m_logger;
            }
        }
        #endregion

        #region Members
        static private Logger m_logger;
        #endregion
    }
    #endregion
}
