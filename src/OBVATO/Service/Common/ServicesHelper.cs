/*
 * Builds the WCF endpoint addresses and bindings for the services, and reads version numbers out
 * of namespaces and type names. A service address is the base address followed by
 * "major.minor/serviceName". The version comes from the caller if given; otherwise from the last
 * two '/'-separated segments of the namespace; otherwise it is "1.0". GetBinding chooses a
 * named-pipe binding for private use and a WSHttp binding otherwise, with transport security only
 * when isSecure is set. The job database name is read from a config file under the common
 * application data folder, with a built-in default as fallback.
 */
using OBVATO.Core;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Extensions;
using System;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml;

namespace OBVATO.Service.Common
{
    public static class ServicesHelper
    {
        const string c_servicebase = "http://{0}:{1}/JCServices/";
        const string c_servicebaseHttps = "https://{0}:{1}/JCServices/";
        const string c_serviceNamedPipeBase = "net.pipe://localhost/JCServices/";
        public static string BuildBaseAddress(string host, int port, bool isSecure = false)
        {
            return string.Format((isSecure? c_servicebaseHttps: c_servicebase), host, port);
        }

        public static string GetBaseNamedPipeAddress()
        {
            return c_serviceNamedPipeBase;
        }

        /// <summary>
        /// Plain concatenation, so baseAddress must already end with '/', as the addresses built
        /// above do.
        /// </summary>
        public static string GetServiceAddress(string baseAddress, string serviceName, string serviceNamespace, Version version = null)
        {
            return baseAddress + GetServiceRelativePath(serviceName, serviceNamespace, version);
        }
        public static Uri GetServiceUri(string baseAddress, string serviceName, string serviceNamespace, Version version = null)
        {
            return new Uri(GetServiceAddress(baseAddress, serviceName, serviceNamespace, version));
        }

        public static Binding GetBinding(bool isPrivate, bool isSecure = false)
        {
            Binding binding = null;
            // Every quota in XmlDictionaryReaderQuotas.Max is at its largest value. These quotas
            // are applied only to the HTTP binding; the named-pipe binding keeps its defaults.
            XmlDictionaryReaderQuotas readerquotas = XmlDictionaryReaderQuotas.Max;
            if (isPrivate)
            {
                binding = new NetNamedPipeBinding();
                (binding as NetNamedPipeBinding).Security.Mode = NetNamedPipeSecurityMode.None;
            }
            else
            {
                binding = new WSHttpBinding();
                (binding as WSHttpBinding).ReaderQuotas = readerquotas;
                // MaxReceivedMessageSize is then taken from the maximal string quota, so the HTTP
                // binding accepts messages as large as that quota allows.
                if (isSecure)
                    (binding as WSHttpBinding).Security.Mode = SecurityMode.Transport;
                else
                    (binding as WSHttpBinding).Security.Mode = SecurityMode.None;

                (binding as WSHttpBinding).MaxReceivedMessageSize = readerquotas.MaxStringContentLength;
            }

            return binding;
        }

        public static Version GetVersionFromNamespace(string nameSpace)
        {
            Version version = null;

            if (!string.IsNullOrWhiteSpace(nameSpace))
            {
                var splits = nameSpace.Split('/');
                if (splits.Length > 2 && splits[splits.Length - 2].IsInteger() && splits[splits.Length - 1].IsInteger())
                {
                    version = new Version(string.Format("{0}.{1}", splits[splits.Length - 2], splits[splits.Length - 1]));
                }
            }

            return version;
        }

        public static System.Version GetVersionFromTypeName(string typeName)
        {
            System.Version version = null;

            if (!string.IsNullOrWhiteSpace(typeName))
            {
                // Needs at least two underscores. "BaseSchema_1_9" splits into three parts and
                // gives 1.9, while "1_9" has only two parts and gives null.
                var splits = typeName.Split('_');
                if (splits.Length > 2)
                {
                    int major = 0;
                    int minor = 0;
                    if (int.TryParse(splits[splits.Length - 2], out major) && int.TryParse(splits[splits.Length - 1], out minor))
                    {
                        version = new System.Version(major, minor);
                    }
                }
            }

            return version;
        }

        public static string GetServiceJobDBName()
        {
            // The built-in default is returned when the config file is missing or cannot be
            // loaded. Otherwise the configured DatabaseName is returned as is.
            string databaseName = ServicesSettings1_0.c_DefaultServiceJobDatabaseName;

            var file = GetServiceJobConfigPath();

            if (!File.Exists(file)) return databaseName;

            var context = ApplicationConfig.CreateInstance(file);

            if (context == null) return databaseName;


            return context.DatabaseName;
        }

        public static string GetServiceJobConfigPath()
        {
            // SpecialFolderOption.Create creates the common application data folder if it does not
            // exist yet.
            var appData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData, Environment.SpecialFolderOption.Create);

           return Path.Combine(appData, "FenmeRo", "jcservice.cfg");
        }
        public static string GetApplicationId()
        {
            #pragma warning disable S1075
             return "{687DB893-6523-48AA-B95F-D0BFE330DB06}";
        }
        private static string GetServiceRelativePath(string serviceName, string serviceNamespace, Version version)
        {
            string versionFolder = "1.0";

            if (version == null)
            {
                version = GetVersionFromNamespace(serviceNamespace);
            }

            // ToString(2) keeps only major and minor, so version 2.1.5 becomes "2.1".
            if (version != null)
                versionFolder = version.ToString(2);


            return versionFolder + "/" + serviceName;
                    
       }
    }
}
