/*
 * Stores a machine that runs services as one named record, read and written through DAServiceHost.
 * It has no references to load, so Name is its only value. ToString shows the name, or an empty
 * string when it is unset.
 */
using OBVATO.Core.DataAccess;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A machine that runs the services, known by its name (BTServiceHost.Get finds or creates it).
    /// </summary>
    public class ServiceHost : BusinessObject
    {
        public ServiceHost(Context context = null) : base(context)
        {
        }

        public ServiceHost(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public ServiceHost(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAServiceHost(Context.Storage);
        }

        public override string ToString()
        {
            return Name ?? string.Empty;
        }

        #region Properties

        public string Name
        {
            get { return Attributes[ServiceHostAttributes.Name] as string; }
            set { SetAttribute(ServiceHostAttributes.Name, value); }
        }

        #endregion
    }
}
