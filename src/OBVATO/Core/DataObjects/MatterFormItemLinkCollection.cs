/*
 * Builds MatterFormItemLink rows read for a form or for an answer, using the
 * MatterFormItemLinkCreator singleton and a DAMatterFormItemLink on the context's storage. Each
 * new row is stamped with the form and the parent answer it belongs to.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// MatterFormItemLink rows, built into their tree when read (children under their parent).
    /// </summary>
    public class MatterFormItemLinkCollection : HierarchicalBusinessObjectCollection<MatterFormItemLink, MatterFormItemLinkCollection>
    {
        public MatterFormItemLinkCollection(Context context = null) : base(context)
        {
        }

        public MatterFormItemLinkCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<MatterFormItemLink> InstanceCreator
        {
            get { return Singleton<MatterFormItemLinkCreator>.Instance; }
        }

        /// <summary>
        /// A row added under a parent belongs to it.
        /// </summary>
        protected override void InitializeInstance(MatterFormItemLink instance)
        {
            // The base setup runs first, so the values set below take precedence.
            base.InitializeInstance(instance);
            // Under a MatterForm only the form id is set and ParentId stays empty, which makes the
            // row top-level; under answer 42 of form 7, a row gets MatterFormId 7 and ParentId 42.
            if (Parent is MatterForm)
                instance.MatterFormId = Parent.Id;
            else if (Parent is MatterFormItemLink)
            {
                instance.MatterFormId = ((MatterFormItemLink)Parent).MatterFormId;
                instance.ParentId = Parent.Id;
            }
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAMatterFormItemLink(Context.Storage);
        }
    }
}
