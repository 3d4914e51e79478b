using OBVATO.Core.DataAccess;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A service and the host that runs it now (BTServiceInfo.TryActivate hands it from host to
    /// host).
    /// </summary>
    public class ServiceInfo : BusinessObject
    {
        public ServiceInfo(Context context = null) : base(context)
        {
        }

        public ServiceInfo(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public ServiceInfo(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAServiceInfo(Context.Storage);
        }

        public override string ToString()
        {
            return Name ?? string.Empty;
        }

        #region Properties

        public string Name
        {
            get { return Attributes[ServiceInfoAttributes.Name] as string; }
            set { SetAttribute(ServiceInfoAttributes.Name, value); }
        }

        /// <summary>
        /// The name of the host that runs the service.
        /// </summary>
        public string Hostname
        {
            get { return Attributes[ServiceInfoAttributes.Hostname] as string; }
            set { SetAttribute(ServiceInfoAttributes.Hostname, value); }
        }

        #endregion
    }
}
