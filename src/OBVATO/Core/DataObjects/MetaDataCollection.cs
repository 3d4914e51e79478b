using System;
using System.Linq;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The metadata of an object (its parent): each item holds one BaseMetaData value, at most one
    /// per metadata type, stored with the parent's class id and id.
    /// </summary>
    public class MetaDataCollection : BusinessObjectCollection<MetaData>
    {
        public MetaDataCollection(Context context = null) : base(context)
        {
        }

        public MetaDataCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        /// <summary>
        /// The item holding a value of type T; null when there is none.
        /// </summary>
        public MetaData GetMetaData<T>() where T : BaseMetaData
        {
            return this.FirstOrDefault(x => x.MetaDataObject is T);
        }

        /// <summary>
        /// The value of type T; null when there is none.
        /// </summary>
        public T GetData<T>() where T : BaseMetaData
        {
            return GetMetaData<T>()?.MetaDataObject as T;
        }

        /// <summary>
        /// Replaces the value of type T, or adds an item for it.
        /// </summary>
        public void SetMetaData<T>(T value) where T : BaseMetaData
        {
            MetaData item = GetMetaData<T>();
            if (item == null)
            {
                item = CreateNew();
                item.MetaDataObject = value;
                Add(item);
            }
            else
            {
                item.MetaDataObject = value;
            }
        }

        /// <summary>
        /// Replaces the value of type T by the given item's value, or adds the item when the
        /// collection holds none of that type.
        /// </summary>
        public void SetMetaData<T>(MetaData value) where T : BaseMetaData
        {
            MetaData item = GetMetaData<T>();
            if (item == null)
                Add(value);
            else
                item.MetaDataObject = value.MetaDataObject;
        }

        /// <summary>
        /// A new item of the parent's metadata.
        /// </summary>
        private MetaData CreateNew()
        {
            var item = new MetaData(Context);
            InitializeInstance(item);
            return item;
        }

        protected override IBusinessObjectCreator<MetaData> InstanceCreator
        {
            get { return Singleton<MetaDataCreator>.Instance; }
        }

        protected override void InitializeInstance(MetaData instance)
        {
            if (Parent != null)
            {
                instance.ObjectClassId = Parent.ClassId;
                if (!Parent.IsNew)
                    instance.ObjectId = Parent.Id;
            }
        }

        /// <summary>
        /// The metadata of another class with the same id are not the parent's.
        /// </summary>
        protected override void AddDefaultWhere(QueryBuilder queryBuilder)
        {
            base.AddDefaultWhere(queryBuilder);
            if (Parent != null && ParentIdAttribute != null)
                queryBuilder += "AND " + ColumnName(MetaDataAttributes.ObjectClassId) + "=" + ComputeQueryValue(MetaDataAttributes.ObjectClassId, Parent.ClassId);
        }

        public override void SyncWithRelatedObject(BusinessObject relatedObject, Enum itemAttribute)
        {
            base.SyncWithRelatedObject(relatedObject, itemAttribute);
            if (relatedObject != null)
            {
                foreach (MetaData item in this)
                    item.ObjectClassId = relatedObject.ClassId;
            }
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAMetaData(Context.Storage);
        }
    }
}
