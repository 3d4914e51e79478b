using System;
using Newtonsoft.Json;
using OBVATO.Classes;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.ThirdParty.DataAccess;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.ThirdParty.DataObjects
{
    /// <summary>
    /// A request made to an outside service (registry orders, name searches, incorporations,
    /// imports, signatures, reports...), kept in third_party.data: its class (Type) and its data
    /// (ObjectData), a metadata object stored as JSON. Each save keeps the request list
    /// (IndexedRequest) up to date.
    /// </summary>
    public class ThirdPartyData : BusinessObject
    {
        private BaseMetaData m_ObjectData;

        public ThirdPartyData(Context context = null)
            : this(0, context)
        {
        }

        public ThirdPartyData(int internalId, Context context = null)
            : base(internalId, context)
        {
        }

        public ThirdPartyData(JCAttributeCollection attributes, Context context = null)
            : base(attributes, context)
        {
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAThirdPartyData(Context.Storage);
        }

        /// <summary>
        /// A new request is stamped with the class id of its type, which its creator reads back.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            if (IsNew && Attributes[ThirdPartyDataAttributes.Type] == null)
                Attributes[ThirdPartyDataAttributes.Type] = ClassIds.Get(GetType());
        }

        /// <summary>
        /// The data is read again from storage on the next access.
        /// </summary>
        internal override void FinishLoad()
        {
            base.FinishLoad();
            m_ObjectData = null;
        }

        /// <summary>
        /// Class id of the request's type.
        /// </summary>
        public int TypeId
        {
            get { return Attributes[ThirdPartyDataAttributes.Type].CastTo<int>(); }
        }

        /// <summary>
        /// The request's data, read from its JSON on first access; null when none is stored.
        /// </summary>
        public BaseMetaData ObjectData
        {
            get
            {
                if (m_ObjectData == null)
                {
                    string json = Attributes[ThirdPartyDataAttributes.ObjectData].CastTo<string>();
                    if (!string.IsNullOrEmpty(json))
                        m_ObjectData = JsonConvert.DeserializeObject<BaseMetaData>(json, new MetaDataConverter());
                }
                return m_ObjectData;
            }
            set
            {
                if (m_ObjectData != value)
                {
                    m_ObjectData = value;
                    WriteObjectData();
                    NotifyPropertyChanged(nameof(ObjectData));
                }
            }
        }

        /// <summary>
        /// The data is written back to its attribute before the save, since it may have been
        /// changed in place; the request list entry follows the saved request.
        /// </summary>
        public override Status DoSave()
        {
            if (m_ObjectData != null)
                WriteObjectData();

            Status result = base.DoSave();
            if (result == Status.Ok && !IsDeleted)
            {
                IndexedObject<ThirdPartyData> indexedItem = Singleton<IndexedRequestCreator>.Instance.Create(Id, Context) ?? new IndexedRequest(0, Context);
                indexedItem.SyncFrom(this);
            }
            return result;
        }

        public override Status DoDelete()
        {
            Status result = base.DoDelete();
            if (result == Status.Ok)
            {
                IndexedObject<ThirdPartyData> indexedItem = Singleton<IndexedRequestCreator>.Instance.Create(Id, Context);
                if (indexedItem != null)
                {
                    IsDeleted = true;
                    indexedItem.SyncFrom(this);
                }
            }
            return result;
        }

        private void WriteObjectData()
        {
            string json = m_ObjectData == null ? null : JsonConvert.SerializeObject(m_ObjectData);
            SetAttribute(ThirdPartyDataAttributes.ObjectData, json, nameof(ObjectData));
        }
    }
}
