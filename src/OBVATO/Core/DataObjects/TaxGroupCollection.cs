/*
 * Loads tax groups through DATaxGroup, each built by TaxGroupCreator, either on their own or tied
 * to a parent object through the parent id attribute; loaded groups are left as read, since
 * InitializeInstance adds nothing to them.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Tax groups.
    /// </summary>
    public class TaxGroupCollection : BusinessObjectCollection<TaxGroup>
    {
        public TaxGroupCollection(Context context = null) : base(context)
        {
        }

        public TaxGroupCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<TaxGroup> InstanceCreator
        {
            get { return Singleton<TaxGroupCreator>.Instance; }
        }

        protected override void InitializeInstance(TaxGroup instance)
        {
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DATaxGroup(Context.Storage);
        }
    }
}
