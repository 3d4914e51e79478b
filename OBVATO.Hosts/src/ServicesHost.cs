using System;
using OBVATO.Core.Utils;
using OBVATO.Service.Common;
using OBVATO.Utilities;

namespace OBVATO.Hosts
{
    /// <summary>
    /// The host of OBVATO.Service.Common (the JCServices Windows service, not in this source) does this: it starts the
    /// services module from its settings file (jcservice.cfg in the common application data unless one is
    /// given), which logs in to the configured PostgreSQL and registers the module, then it reads where its
    /// services are published and which database holds the jobs. The source has no service of its own to
    /// publish there, so nothing more is opened.
    /// </summary>
    public static class ServicesHost
    {
        public static int Run(string[] args)
        {
            string configFile = args.Length > 0 ? args[0] : ServicesHelper.GetServiceJobConfigPath();
            ServicesModule module = new ServicesModule(configFile, string.Empty);
            if (!module.Initialize())
            {
                Console.Error.WriteLine("The services module did not start with " + configFile + ".");
                return 1;
            }
            // The jobs run here send their web hooks through it.
            Singleton<WebHookManagerFactory>.Instance.Register(new WebHookManager());
            Console.WriteLine("Services module {0} on {1}:{2}/{3}", module.Id, module.Context.Configuration.Host,
                module.Context.Configuration.Port, module.Context.Configuration.DatabaseName);
            Console.WriteLine("Base address: {0}; local address: {1}", module.ServicesBaseAddress, ServicesHelper.GetBaseNamedPipeAddress());
            Console.WriteLine("Job database: {0}", module.ServiceJobDBName);
            return 0;
        }
    }
}
