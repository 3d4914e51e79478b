using OBVATO.Core.DataAccess;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// An agent or attorney of a corporation for a period (the actor, its jurisdiction, the
    /// person responsible and its function). Its rows are read by the corporate agent report;
    /// the type itself carries the permissions and the class of its function classification.
    /// </summary>
    public class CorpoAgent : LifetimeBusinessObject
    {
        public CorpoAgent(Context context = null) : base(context)
        {
        }

        public CorpoAgent(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public CorpoAgent(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DACorpoAgent(Context.Storage);
        }
    }
}
