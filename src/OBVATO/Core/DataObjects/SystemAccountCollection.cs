/*
 * Loads system accounts through DASystemAccount, each built by SystemAccountCreator, either on
 * their own or tied to a parent object through the given parent id attribute; loaded accounts get
 * nothing from that parent, since InitializeInstance is empty.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// System accounts (the accounts that hold the ledger's roles).
    /// </summary>
    public class SystemAccountCollection : BusinessObjectCollection<SystemAccount>
    {
        public SystemAccountCollection(Context context = null) : base(context)
        {
        }

        public SystemAccountCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<SystemAccount> InstanceCreator
        {
            get { return Singleton<SystemAccountCreator>.Instance; }
        }

        protected override void InitializeInstance(SystemAccount instance)
        {
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DASystemAccount(Context.Storage);
        }
    }
}
