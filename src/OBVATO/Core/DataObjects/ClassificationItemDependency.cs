/*
 * Pairs a classification item with the item it depends on. Each is given by an id attribute and a
 * lazy reference resolved through the ClassificationItemCreator singleton. Setting either id
 * resets only its own reference and raises a change notice for the matching object property, while
 * assigning an object goes through SetObjectProperty. ClassificationItemDependencyCollection fills
 * ClassificationItem with the parent item when loading under one.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A classification item that is offered only with another (e.g. an item offered for one
    /// matter type): the item depends on DependsOnItem.
    /// </summary>
    public class ClassificationItemDependency : BusinessObject
    {
        /// <summary>
        /// Both lazy fields read ClassificationItem objects but from different attributes, so each
        /// one resolves its own id.
        /// </summary>
        private LazyBusinessObject<ClassificationItem> m_ClassificationItem;
        private LazyBusinessObject<ClassificationItem> m_DependsOnItem;

        public ClassificationItemDependency(Context context = null) : base(context)
        {
        }

        public ClassificationItemDependency(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public ClassificationItemDependency(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        protected override void Initialize()
        {
            // Both references are built after the base is set up, not in any constructor, and they
            // share the same creator and context.
            base.Initialize();
            m_ClassificationItem = new LazyBusinessObject<ClassificationItem>(Singleton<ClassificationItemCreator>.Instance, this, ClassificationItemDependencyAttributes.ClassificationItemId, false, Context);
            m_DependsOnItem = new LazyBusinessObject<ClassificationItem>(Singleton<ClassificationItemCreator>.Instance, this, ClassificationItemDependencyAttributes.DependsOnItemId, false, Context);
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAClassificationItemDependency(Context.Storage);
        }

        public int ClassificationItemId
        {
            // A null attribute gives 0 through Convert.ToInt32.
            get { return Convert.ToInt32(Attributes[ClassificationItemDependencyAttributes.ClassificationItemId]); }
            set
            {
                if (SetAttribute(ClassificationItemDependencyAttributes.ClassificationItemId, value))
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

        public int DependsOnItemId
        {
            get { return Convert.ToInt32(Attributes[ClassificationItemDependencyAttributes.DependsOnItemId]); }
            set
            {
                // m_DependsOnItem is touched only when SetAttribute reports a change, so
                // reassigning the same id leaves it as it is.
                if (SetAttribute(ClassificationItemDependencyAttributes.DependsOnItemId, value))
                {
                    m_DependsOnItem.Reset();
                    NotifyPropertyChanged(nameof(DependsOnItem));
                }
            }
        }

        public ClassificationItem DependsOnItem
        {
            // Reading may load the item through the creator, which gives null when the read fails.
            get { return m_DependsOnItem.Value; }
            set { SetObjectProperty(nameof(DependsOnItem), m_DependsOnItem, value); }
        }
    }
}
