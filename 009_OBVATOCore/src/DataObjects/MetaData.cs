using System;
using System.ComponentModel;
using OBVATO.Core.DataAccess;
using OBVATO.Core.MetaData;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A meta data object (BaseMetaData, stored as JSON) attached to an object of any class
    /// (ObjectClassId, ObjectId). A change inside the meta data object counts as a change of this
    /// object, so it is saved with it.
    /// </summary>
    public class MetaData : BusinessObject
    {
        private BaseMetaData m_hookedObject;

        public MetaData(Context context = null) : base(context)
        {
        }

        public MetaData(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public MetaData(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAMetaData(Context.Storage);
        }

        public int ObjectClassId
        {
            get { return Convert.ToInt32(Attributes[MetaDataAttributes.ObjectClassId]); }
            set { SetAttribute(MetaDataAttributes.ObjectClassId, value); }
        }

        public int ObjectId
        {
            get { return Convert.ToInt32(Attributes[MetaDataAttributes.ObjectId]); }
            set { SetAttribute(MetaDataAttributes.ObjectId, value); }
        }

        /// <summary>
        /// Ties the meta data to the object it describes: its class and its id (the id through the
        /// related object, as the owner's other references are kept).
        /// </summary>
        public void SyncWithRelatedObject(BusinessObject relatedObject)
        {
            if (relatedObject == null)
                return;
            ObjectClassId = relatedObject.ClassId;
            SyncWithRelatedObject(relatedObject, MetaDataAttributes.ObjectId);
        }

        public BaseMetaData MetaDataObject
        {
            get
            {
                BaseMetaData metaDataObject = Attributes[MetaDataAttributes.MetaDataObject] as BaseMetaData;
                Hook(metaDataObject);
                return metaDataObject;
            }
            set
            {
                SetAttribute(MetaDataAttributes.MetaDataObject, value);
                Hook(value);
            }
        }

        /// <summary>
        /// Follows the changes of the meta data object held now, and no more those of the one
        /// held before.
        /// </summary>
        private void Hook(BaseMetaData metaDataObject)
        {
            if (ReferenceEquals(metaDataObject, m_hookedObject))
                return;

            RemoveHandler(m_hookedObject as INotifyPropertyChanged, OnMetaDataObjectChanged);
            m_hookedObject = metaDataObject;
            AddHandler(m_hookedObject as INotifyPropertyChanged, OnMetaDataObjectChanged);
        }

        private void OnMetaDataObjectChanged(object sender, PropertyChangedEventArgs e)
        {
            NotifyPropertyChanged(nameof(MetaDataObject));
        }
    }
}
