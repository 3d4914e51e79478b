using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The taxes of tax groups; under a group, its taxes.
    /// </summary>
    public class TaxGroupItemCollection : BusinessObjectCollection<TaxGroupItem>
    {
        public TaxGroupItemCollection(Context context = null) : base(context)
        {
        }

        public TaxGroupItemCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<TaxGroupItem> InstanceCreator
        {
            get { return Singleton<TaxGroupItemCreator>.Instance; }
        }

        /// <summary>
        /// An item read under its parent refers to it without reading it again.
        /// </summary>
        protected override void InitializeInstance(TaxGroupItem instance)
        {
            if (Parent is TaxGroup)
                instance.TaxGroup = (TaxGroup)Parent;
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DATaxGroupItem(Context.Storage);
        }
    }
}
