/*
 * Attaches a classification item to any object named by the pair ObjectClassId and ObjectId, with
 * a Rank for ordering through IRankableObject. The item id feeds a lazy reference resolved through
 * the ClassificationItemCreator singleton; changing the id resets it and raises a change notice
 * for ClassificationItem. ClassificationDefId and ToString both read through that reference.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The classification item given to an object of any class (ObjectClassId, ObjectId), ranked
    /// among the object's items.
    /// </summary>
    public class ClassificationItemLink : BusinessObject, IRankableObject
    {
        private LazyBusinessObject<ClassificationItem> m_ClassificationItem;

        public ClassificationItemLink(Context context = null) : base(context)
        {
        }

        public ClassificationItemLink(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public ClassificationItemLink(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            m_ClassificationItem = new LazyBusinessObject<ClassificationItem>(Singleton<ClassificationItemCreator>.Instance, this, ClassificationItemLinkAttributes.ClassificationItemId, false, Context);
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAClassificationItemLink(Context.Storage);
        }

        public override string ToString()
        {
            // Reading ClassificationItem may load it. With no item, the link shows as an empty
            // string.
            return ClassificationItem?.ToString() ?? string.Empty;
        }

        public int ClassificationItemId
        {
            get { return Convert.ToInt32(Attributes[ClassificationItemLinkAttributes.ClassificationItemId]); }
            set
            {
                // SetAttribute reports whether the value changed, and only then is the lazy item
                // reset and the notice raised.
                if (SetAttribute(ClassificationItemLinkAttributes.ClassificationItemId, value))
                {
                    m_ClassificationItem.Reset();
                    NotifyPropertyChanged(nameof(ClassificationItem));
                }
            }
        }

        public ClassificationItem ClassificationItem
        {
            get { return m_ClassificationItem.Value; }
            set { SetObjectProperty(nameof(ClassificationItem), m_ClassificationItem, value); }
        }

        /// <summary>
        /// The classification of the linked item.
        /// </summary>
        public int ClassificationDefId
        {
            // Read-only and not stored. It loads the item if needed and gives 0 when the reference
            // yields no item, for example when ClassificationItemId is 0.
            get { return ClassificationItem?.ClassificationDefId ?? 0; }
        }

        public int ObjectClassId
        {
            get { return Convert.ToInt32(Attributes[ClassificationItemLinkAttributes.ObjectClassId]); }
            set { SetAttribute(ClassificationItemLinkAttributes.ObjectClassId, value); }
        }

        public int ObjectId
        {
            get { return Convert.ToInt32(Attributes[ClassificationItemLinkAttributes.ObjectId]); }
            set { SetAttribute(ClassificationItemLinkAttributes.ObjectId, value); }
        }

        public int Rank
        {
            // Rank is stored under the shared RankAttributes key, not a link-specific one, and a
            // null value reads as 0.
            get { return Convert.ToInt32(Attributes[RankAttributes.Rank]); }
            set { SetAttribute(RankAttributes.Rank, value); }
        }
    }
}
