/*
 * Finds a service host by name, ignoring case, and can create it when asked. Callers get null when
 * an argument is missing, when nothing is found and creation is off, or when the save fails.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Utilities;

namespace OBVATO.Core.BusinessTools
{
    public static class BTServiceHost
    {
        public static ServiceHost Get(string hostName, Context context, bool createIfNotExists = false)
        {
            // A null context or a blank or whitespace-only hostName fails the check, so the method
            // returns null before any storage access.
            if (!Preconditions.Create()
                .Requires(context != null, "Context is not defined.")
                .Requires(!string.IsNullOrWhiteSpace(hostName), "hostName is not defined.")
                .CheckNoThrowException())
                return null;
            ServiceHost serviceHost = new ServiceHost(context);
            if (serviceHost.Load(new Criterion(ServicesEntities.ServiceHost, ServiceHostAttributes.Name, hostName, Criterion.Operators.EqualIgnoreCase)) != Status.Ok)
            {
                // Any non-Ok load status leads here, not only a missing row. The new host keeps
                // the name exactly as passed, including its casing.
                if (createIfNotExists) // si pas trouvé, le créer
                {
                    serviceHost.Name = hostName;
                    if (serviceHost.Save() != Status.Ok)
                    {
                        return null;
                    }
                }
                else return null;
            }
            return serviceHost;
        }
    }
}
