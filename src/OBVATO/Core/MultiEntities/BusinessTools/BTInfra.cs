/*
 * Looks up infrastructure records by key, lists the infrastructures other than the current one,
 * and registers new ones. For a remote infrastructure, InitializeNewInfra first registers it with
 * the hub through a web API client and adopts the Id the hub returns. It then saves locally and
 * synchronizes, so the local record and the hub share the same Id.
 */
using OBVATO.Classes;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.MultiEntities.utils;
using OBVATO.WebApi.Client;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;
using System.Linq;

namespace OBVATO.Core.MultiEntities.BusinessTools
{
    public static class BTInfra
    {
        static Logger m_logger;

        /// <summary>
        /// Returns null for a blank key or when the load fails.
        /// </summary>
        public static Infra GetByKey(string key, Context context)
        {
            if (string.IsNullOrWhiteSpace(key))
                return null;
            Infra infra = new Infra(context);
            Status status = infra.Load(
                new Criterion(MultiEntitiesEnum.Infra, InfraAttributes.Key, key));
            if (status != Status.OK)
                return null;
            return infra;
        }

        public static Infra GetCurrentInfra(Context context)
        {
            return GetByKey(context.GetMultiEntitiesConfig().CurrentInfraKey, context);
        }

        /// <summary>
        /// Loads every infrastructure whose key differs from the configured current key, with
        /// offset 0 and limit 0. A failed load returns null.
        /// </summary>
        public static Infra[] GetOtherInfras(Context context)
        {
            var infraCollection = new InfraCollection(context);
            Criterion criterion = new Criterion(
                    MultiEntitiesEnum.Infra,
                    InfraAttributes.Key,
                    context.GetMultiEntitiesConfig().CurrentInfraKey,
                    Criterion.Operators.IsNot);
            Status status = infraCollection.Load(criterion, offset: 0, limit: 0);
            if (status != Status.OK)
                return null;
            return infraCollection.ToArray();
        }

        /// <summary>
        /// A non-remote infrastructure skips the hub step and goes straight to save and
        /// synchronize. Returns false on a hub failure or a failed save.
        /// </summary>
        public static bool InitializeNewInfra(Infra infra)
        {
            if (infra.Context.GetIsRemoteInfra() == true)
            {
                // The client is disposed when the block ends, including on the early returns.
                using (WebAPIClient client = GetHubWebClient(infra.Context))
                {
                    if (client == null)
                    {
                        Log.Error("Unbale to initialize the infra in the main hub.");
                        return false;
                    }
                    var returnInfra = ATInfraForServices.InitializeNewInfra(client, InfraSynchHelper.CreateSynchInfraForm(infra));
                    if (returnInfra == null)
                    {
                        Log.Error("Unbale to initialize the infra in the main hub.");
                        return false;
                    }
                    // The hub-assigned Id is copied before Save, so the local record is stored
                    // under the hub's Id.
                    infra.Id = returnInfra.Id;
                }
            }
            Status status = infra.Save();
            if (status != Status.OK)
                return false;
            InfraSynchHelper.Synchronize(infra);
            return true;
        }

        /// <summary>
        /// Returns null when there is no infrastructure or it has no SynchronizeApi address.
        /// </summary>
        public static WebAPIClient GetApiWebClient(OBVATO.Core.DataObjects.Infra infra)
        {
            if (infra == null || string.IsNullOrWhiteSpace(infra.SynchronizeApi))
                return null;
            return new WebAPIClient(infra.SynchronizeApi);
        }

        /// <summary>
        /// The hub address comes from the multi-entities configuration. A null context is the only
        /// case that yields null here.
        /// </summary>
        static WebAPIClient GetHubWebClient(Context context)
        {
            if (context == null)
            { return null; }
            return new WebAPIClient(context.GetMultiEntitiesConfig().HubApiURL);
        }

        /// <summary>
        /// Creates the logger on first use and reuses it afterwards.
        /// </summary>
        static Logger Log
        {
            get { if (m_logger == null) m_logger = Logger.GetLogger("BTInfra"); return m_logger; }
        }
    }
}
