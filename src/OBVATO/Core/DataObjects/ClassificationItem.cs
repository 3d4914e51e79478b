using System;
using OBVATO.Core.DataAccess;
using OBVATO.Core.MetaData;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// An item of a classification (ClassificationDef): a value of the classification item value
    /// list, placed in the tree of the classification's items, with its code, system id, rank and
    /// color. Its meta data may define a matter type (MatterTypeDef).
    /// </summary>
    public class ClassificationItem : HierarchicalBusinessObject<ClassificationItem, ClassificationItemCollection>
    {
        private LazyBusinessObject<ClassificationDef> m_Definition;
        private LazyBusinessObjectCollection<MetaDataCollection> m_MetaDataCollection;
        private LazyBusinessObjectCollection<ClassificationItemDependencyCollection> m_Dependencies;
        private LazyBusinessObjectCollection<RoleObjectLinkCollection> m_RoleObjectLinks;
        private LocalizableString m_Value;

        public ClassificationItem(Context context = null) : base(0, context)
        {
        }

        public ClassificationItem(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public ClassificationItem(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            m_Definition = new LazyBusinessObject<ClassificationDef>(Singleton<ClassificationDefCreator>.Instance, this, ClassificationItemAttributes.ClassificationDefId, false, Context);
            m_MetaDataCollection = CreateLazyDependency(Singleton<MetaDataCollectionCreator>.Instance, MetaDataAttributes.ObjectId);
            m_Dependencies = CreateLazyDependency(Singleton<ClassificationItemDependencyCollectionCreator>.Instance, ClassificationItemDependencyAttributes.ClassificationItemId);
            m_RoleObjectLinks = CreateLazyDependency(Singleton<RoleObjectLinkCollectionCreator>.Instance, RoleObjectLinkAttributes.ObjectId);
        }

        protected override LazyBusinessObject<ClassificationItem> CreateLazyParent()
        {
            return new LazyBusinessObject<ClassificationItem>(Singleton<ClassificationItemCreator>.Instance, this, HierarchicalAttributes.ParentId, false, Context);
        }

        protected override LazyBusinessObjectCollection<ClassificationItemCollection> CreateLazyChildrenCollection()
        {
            return CreateLazyDependency(Singleton<ClassificationItemCollectionCreator>.Instance, HierarchicalAttributes.ParentId, false);
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAClassificationItem(Context.Storage);
        }

        public override string StringValue
        {
            get { return Value?.Value ?? string.Empty; }
        }

        public override string ToString()
        {
            return StringValue;
        }

        #region Properties

        public int ClassificationDefId
        {
            get { return Convert.ToInt32(Attributes[ClassificationItemAttributes.ClassificationDefId]); }
            set
            {
                if (SetAttribute(ClassificationItemAttributes.ClassificationDefId, value))
                {
                    m_Definition.Reset();
                    NotifyPropertyChanged(nameof(Definition));
                }
            }
        }

        public ClassificationDef Definition
        {
            get { return m_Definition.Value; }
            set { SetObjectProperty(nameof(Definition), m_Definition, value); }
        }

        public LocalizableString Value
        {
            get
            {
                if (m_Value == null && Attributes[ClassificationItemAttributes.Value] != null)
                    m_Value = Singleton<LocalizableStringManager>.Instance.GetLocalizableString(ListTypeNames.ClassificationItemValue, Convert.ToInt32(Attributes[ClassificationItemAttributes.Value]), Context);
                return m_Value;
            }
            set
            {
                if (SetAttribute(ClassificationItemAttributes.Value, value, ref m_Value))
                    NotifyPropertyChanged(nameof(StringValue));
            }
        }

        public int? ParentId
        {
            get { return Attributes[HierarchicalAttributes.ParentId] as int?; }
            set
            {
                if (SetNullableAttribute(HierarchicalAttributes.ParentId, value))
                {
                    m_Parent.Reset();
                    NotifyPropertyChanged(nameof(Parent));
                }
            }
        }

        public bool IsActive
        {
            get { return Attributes[ClassificationItemAttributes.IsActive] == null || Convert.ToBoolean(Attributes[ClassificationItemAttributes.IsActive]); }
            set { SetAttribute(ClassificationItemAttributes.IsActive, value); }
        }

        public int ExternalId
        {
            get { return Convert.ToInt32(Attributes[ClassificationItemAttributes.ExternalId]); }
            set { SetAttribute(ClassificationItemAttributes.ExternalId, value); }
        }

        public string Code
        {
            get { return Attributes[ClassificationItemAttributes.Code] as string; }
            set { SetAttribute(ClassificationItemAttributes.Code, value); }
        }

        /// <summary>
        /// The code, or the id when the item has none.
        /// </summary>
        public string CodeOrId
        {
            get { return string.IsNullOrEmpty(Code) ? Id.ToString() : Code; }
        }

        /// <summary>
        /// The id by which the program knows a system item (0 for the items made by users).
        /// </summary>
        public int SystemId
        {
            get { return Convert.ToInt32(Attributes[ClassificationItemAttributes.SystemId]); }
            set { SetAttribute(ClassificationItemAttributes.SystemId, value); }
        }

        /// <summary>
        /// The system item that a user item was made from.
        /// </summary>
        public int? BasedOnSystemId
        {
            get { return Attributes[ClassificationItemAttributes.BasedOnSystemId] as int?; }
            set { SetNullableAttribute(ClassificationItemAttributes.BasedOnSystemId, value); }
        }

        public bool IsImmutable
        {
            get { return Convert.ToBoolean(Attributes[ClassificationItemAttributes.IsImmutable]); }
            set { SetAttribute(ClassificationItemAttributes.IsImmutable, value); }
        }

        public string Color
        {
            get { return Attributes[ClassificationItemAttributes.Color] as string; }
            set { SetAttribute(ClassificationItemAttributes.Color, value); }
        }

        public int? GroupId
        {
            get { return Attributes[ClassificationItemAttributes.GroupId] as int?; }
            set { SetNullableAttribute(ClassificationItemAttributes.GroupId, value); }
        }

        public int Rank
        {
            get { return Convert.ToInt32(Attributes[ClassificationItemAttributes.Rank]); }
            set { SetAttribute(ClassificationItemAttributes.Rank, value); }
        }

        public bool IsDefaultRank
        {
            get { return Convert.ToBoolean(Attributes[ClassificationItemAttributes.IsDefaultRank]); }
            set { SetAttribute(ClassificationItemAttributes.IsDefaultRank, value); }
        }

        /// <summary>
        /// The items under this one.
        /// </summary>
        public new ClassificationItemCollection Children
        {
            get { return (ClassificationItemCollection)base.Children; }
            set { base.Children = value; }
        }

        /// <summary>
        /// The profiles (roles) the item is kept for; none means every profile may use it.
        /// </summary>
        public RoleObjectLinkCollection RoleObjectLinks
        {
            get { return m_RoleObjectLinks.Value; }
        }

        /// <summary>
        /// True when one of the profiles may use the item: no profile given, the system
        /// administrator among them, the item kept for no profile, or kept for one of them (as
        /// BusinessObjectCollection.AppendRoleObjectLinkQuery filters the stored items).
        /// </summary>
        public bool HasPermission(System.Collections.Generic.IEnumerable<int> profileIds)
        {
            var profiles = profileIds == null ? new System.Collections.Generic.List<int>() : new System.Collections.Generic.List<int>(profileIds);
            if (profiles.Count == 0)
                return true;
            if (profiles.Contains(BusinessTools.BTRole.GetId(OBVATO.Classes.RoleSystemId.SystemAdmin, Context)))
                return true;

            RoleObjectLinkCollection links = RoleObjectLinks;
            if (links == null || links.Count == 0)
                return true;
            foreach (RoleObjectLink link in links)
            {
                if (!link.IsDeleted && profiles.Contains(link.RoleId))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The items this one is offered with.
        /// </summary>
        public new ClassificationItemDependencyCollection Dependencies
        {
            get { return m_Dependencies.Value; }
        }

        public MetaDataCollection MetaDataCollection
        {
            get { return m_MetaDataCollection.Value; }
        }

        /// <summary>
        /// The matter type that the item defines, when its meta data hold one; set, it replaces
        /// the item's matter type meta data (or adds it).
        /// </summary>
        public MatterTypeDefMetaData MatterTypeDef
        {
            get { return MetaDataCollection?.GetData<MatterTypeDefMetaData>(); }
            set { MetaDataCollection.SetMetaData(value); }
        }

        #endregion
    }
}
