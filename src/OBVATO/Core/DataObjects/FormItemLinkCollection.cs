using System;
using System.Linq;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// FormItemLink rows, built into their tree when read (children under their parent), ordered by rank.
    /// </summary>
    public class FormItemLinkCollection : HierarchicalBusinessObjectCollection<FormItemLink, FormItemLinkCollection>
    {
        public FormItemLinkCollection(Context context = null) : this(null, null, false, context)
        {
        }

        public FormItemLinkCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
            SortDescriptor.Add(BusinessEntity.FormItemLink, RankAttributes.Rank, SortOrder.Ascending);
        }

        protected override IBusinessObjectCreator<FormItemLink> InstanceCreator
        {
            get { return Singleton<FormItemLinkCreator>.Instance; }
        }

        /// <summary>
        /// A row added under a parent belongs to it.
        /// </summary>
        protected override void InitializeInstance(FormItemLink instance)
        {
            base.InitializeInstance(instance);
            if (Parent is Form)
                instance.FormId = Parent.Id;
            else if (Parent is FormItemLink)
            {
                instance.FormId = ((FormItemLink)Parent).FormId;
                instance.ParentId = Parent.Id;
            }
        }

        /// <summary>
        /// The rank that follows the highest one of the collection (1 when it is empty).
        /// </summary>
        public int NextRank()
        {
            return Count == 0 ? 1 : this.Max(x => x.Rank) + 1;
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAFormItemLink(Context.Storage);
        }
    }
}
