/*
 * Connects KeywordLink to the generic BusinessObjectCollection through the KeywordLinkCreator
 * singleton and a DAKeywordLink on the context's storage. The parent constructor forwards its
 * arguments to the base, and InitializeInstance stamps each item with the parent's class.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class KeywordLinkCollection : BusinessObjectCollection<KeywordLink>
    {
        public KeywordLinkCollection(Context context = null) : base(context)
        {
        }

        public KeywordLinkCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<KeywordLink> InstanceCreator
        {
            get { return Singleton<KeywordLinkCreator>.Instance; }
        }

        /// <summary>
        /// A link read under a parent is of that parent's class.
        /// </summary>
        protected override void InitializeInstance(KeywordLink instance)
        {
            // Without a parent the class id stays as the item has it; the object id is never set
            // here.
            if (Parent != null)
                instance.BOClassId = Parent.ClassId;
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAKeywordLink(Context.Storage);
        }
    }
}
