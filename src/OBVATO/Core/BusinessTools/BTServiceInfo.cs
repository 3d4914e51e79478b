/*
 * Decides, inside a storage transaction and under a named database lock, whether the calling host
 * may run a service. TryActivate loads the ServiceInfo row for the service name. It then creates
 * the row, confirms that the caller already owns it, reclaims it when the row still names the host
 * stored in currentServiceInfo, or leaves it with another host. currentServiceInfo is both input
 * and output: its Hostname is read for the reclaim test, and in the last three cases it is
 * overwritten from the stored row.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;

namespace OBVATO.Core.BusinessTools
{
    public static class BTServiceInfo
    {
        public static bool TryActivate(string serviceName, string hostname, Context context, ServiceInfo currentServiceInfo)
        {
            // Captured by the lambda; it stays false when a step returns a non-Ok status before
            // the flag is set.
            bool isActivated = false;
            context.Storage.Transaction(() =>
            {
                Status st = context.Storage.SetLock(GetDBLockName(serviceName), true);
                if (st != Status.Ok)
                    return st;
                ServiceInfoCollection si = new ServiceInfoCollection(context);
                st = si.Load(new Criterion(ServicesEntities.ServiceInfo, ServiceInfoAttributes.Name, serviceName, Criterion.Operators.Equal));
                if (st != Status.Ok)
                    return st;
                if (si.Count == 0) // service inexistant => on le créé
                {
                    currentServiceInfo.Name = serviceName;
                    currentServiceInfo.Hostname = hostname;
                    st = currentServiceInfo.Save();
                    if (st != Status.Ok)
                        return st;
                    isActivated = true;
                }
                else if (si[0].Hostname == hostname) // mise à jour du serviceInfo
                {
                    currentServiceInfo.CopyFrom(si[0]);
                    isActivated = true;
                }
                else if (si[0].Hostname == currentServiceInfo.Hostname)
                {
                    // le service était actif sur ce serveur mais ce serveur a perdu la main
                    // on donne la main de nouveau à ce serveur
                    si[0].Hostname = hostname;
                    st = si.Save();
                    if (st != Status.Ok)
                        return st;
                    currentServiceInfo.CopyFrom(si[0]);
                    isActivated = true;
                }
                else
                {
                    // The row belongs to another host, so the caller receives its data but is not
                    // activated.
                    currentServiceInfo.CopyFrom(si[0]);
                    isActivated = false;
                }
                return st;
            }, false, false);
            return isActivated;
        }

        private static string GetDBLockName(string serviceName)
        {
            // Lowercasing lets differently cased names share one lock, e.g. "Mailer" and "mailer"
            // both lock "ServiceInfoLock_mailer". A null serviceName throws here.
            return "ServiceInfoLock_" + serviceName.ToLower();
        }
    }
}
