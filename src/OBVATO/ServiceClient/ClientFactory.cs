using System;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Channels;
using OBVATO.Core.DataObjects;
using OBVATO.Service.Common;

namespace OBVATO.ServiceClient
{
    /// <summary>
    /// Creates the WCF clients of the program's services (JCServices): the service's address is the
    /// services base address of the context's ServicesModule, then the version folder taken from the
    /// contract's namespace (".../1/0" gives "1.0") and the contract's name.
    /// </summary>
    public static class ClientFactory
    {
        /// <summary>
        /// T is a ClientBase of the service contract with a (Binding, EndpointAddress) constructor.
        /// Throws when the context has no services module or no services base address.
        /// </summary>
        public static T CreateClient<T>(Context context, Binding binding) where T : class
        {
            ServicesModule module = ServicesModule.Get(context);
            if (module == null || string.IsNullOrEmpty(module.ServicesBaseAddress))
            {
                throw new InvalidOperationException("No services address is set for " + typeof(T).Name + ".");
            }

            Type contract = GetContract(typeof(T));
            ServiceContractAttribute attribute = contract.GetCustomAttribute<ServiceContractAttribute>();
            string name = attribute != null && !string.IsNullOrEmpty(attribute.Name) ? attribute.Name : contract.Name;
            string serviceNamespace = attribute != null ? attribute.Namespace : null;

            EndpointAddress address = new EndpointAddress(ServicesHelper.GetServiceUri(module.ServicesBaseAddress, name, serviceNamespace));
            return (T)Activator.CreateInstance(typeof(T), binding, address);
        }

        /// <summary>
        /// The channel type of the ClientBase that the client type derives from.
        /// </summary>
        private static Type GetContract(Type clientType)
        {
            for (Type type = clientType; type != null; type = type.BaseType)
            {
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(ClientBase<>))
                {
                    return type.GetGenericArguments().First();
                }
            }
            throw new ArgumentException(clientType.Name + " is no WCF client.");
        }
    }
}
