using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Attributs d'un JaltetroFolder
    /// </summary>
    public enum JaltetroFolderAttributes
    {
        Name,

        ObjectClassId,

        ObjectId,

        Identifier,

        // Other names callers give the owner of a folder (the record it belongs to and its class):
        // both are null for the plain folders that no record owns.
        Record = ObjectId,
        Image = ObjectClassId,
    }

    /// <summary>
    /// Attributs d'un repporting dossiers
    /// </summary>
    public enum JaltetroFolderReportAttributes
    {
        Name,

        ObjectClassId,

        ObjectId,

        ContainsFolder,

        ContainsFile,

        HasMatch,

        ParentId,

        Identifier,
    }
}

namespace OBVATO.Core.DataObjects
{
    using System;
    using OBVATO.Core.DataAccess;

    /// <summary>
    /// A folder of the documents of an object (its class and id), in the tree of its folders; a
    /// folder without object is a model folder. The roles linked to it limit who sees its
    /// documents.
    /// </summary>
    public class JaltetroFolder : HierarchicalBusinessObject<JaltetroFolder, JaltetroFolderCollection>
    {
        private LazyBusinessObjectCollection<ClassificationItemLinkCollection> m_Classifications;
        private LazyBusinessObjectCollection<RoleObjectLinkCollection> m_RoleObjectLinks;

        public JaltetroFolder(Context context = null) : base(context)
        {
        }

        public JaltetroFolder(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public JaltetroFolder(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            m_Classifications = CreateLazyDependency(Singleton<ClassificationItemLinkCollectionCreator>.Instance, ClassificationItemLinkAttributes.ObjectId);
            m_RoleObjectLinks = CreateLazyDependency(Singleton<RoleObjectLinkCollectionCreator>.Instance, RoleObjectLinkAttributes.ObjectId);
        }

        protected override LazyBusinessObject<JaltetroFolder> CreateLazyParent()
        {
            return new LazyBusinessObject<JaltetroFolder>(Singleton<JaltetroFolderCreator>.Instance, this, HierarchicalAttributes.ParentId, false, Context);
        }

        protected override LazyBusinessObjectCollection<JaltetroFolderCollection> CreateLazyChildrenCollection()
        {
            return CreateLazyDependency(Singleton<JaltetroFolderCollectionCreator>.Instance, HierarchicalAttributes.ParentId, false);
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAJaltetroFolder(Context.Storage);
        }

        public override string ToString()
        {
            return Name ?? string.Empty;
        }

        public string Name
        {
            get { return Attributes[JaltetroFolderAttributes.Name] as string; }
            set { SetAttribute(JaltetroFolderAttributes.Name, value); }
        }

        public int ObjectClassId
        {
            get { return Convert.ToInt32(Attributes[JaltetroFolderAttributes.ObjectClassId]); }
            set { SetAttribute(JaltetroFolderAttributes.ObjectClassId, value); }
        }

        public int ObjectId
        {
            get { return Convert.ToInt32(Attributes[JaltetroFolderAttributes.ObjectId]); }
            set { SetAttribute(JaltetroFolderAttributes.ObjectId, value); }
        }

        public int? ParentId
        {
            get { return Attributes[HierarchicalAttributes.ParentId] == null ? (int?)null : Convert.ToInt32(Attributes[HierarchicalAttributes.ParentId]); }
            set
            {
                if (SetNullableAttribute(HierarchicalAttributes.ParentId, value))
                {
                    m_Parent.Reset();
                    NotifyPropertyChanged(nameof(Parent));
                }
            }
        }

        public ClassificationItemLinkCollection Classifications
        {
            get { return m_Classifications.Value; }
        }

        /// <summary>
        /// The roles that see (or, excluded, do not see) the folder's documents.
        /// </summary>
        public RoleObjectLinkCollection RoleObjectLinks
        {
            get { return m_RoleObjectLinks.Value; }
        }
    }
}
