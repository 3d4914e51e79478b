using OBVATO.Core.DataObjects;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// The classification items given to one object (its links), as models, with the
    /// definitions that such an object may be given (DefLinkCollection).
    /// </summary>
    public class ClassificationItemLinkCollectionModel : BusinessObjectCollectionModel<ClassificationItemLinkModel, ClassificationItemLink>
    {
        private ClassificationDefLinkCollectionModel m_DefLinkCollection;

        public ClassificationItemLinkCollectionModel(ClassificationItemLinkCollection classificationItemLinks)
            : base(classificationItemLinks)
        {
            InitializeCollection();
        }

        /// <summary>
        /// The source links.
        /// </summary>
        public ClassificationItemLinkCollection ClassificationItemLinks
        {
            get { return m_SourceCollection as ClassificationItemLinkCollection; }
        }

        /// <summary>
        /// The definitions the object may be given, built on first read.
        /// </summary>
        public ClassificationDefLinkCollectionModel DefLinkCollection
        {
            get
            {
                if (m_DefLinkCollection == null)
                {
                    m_DefLinkCollection = DoGetDefLinkCollection();
                }
                return m_DefLinkCollection;
            }
        }

        /// <summary>
        /// The rank that a link added now takes: after the others.
        /// </summary>
        public int NextRank()
        {
            return ClassificationItemLinks.NextRank();
        }

        public override string Name
        {
            get { return ModelStrings.ClassificationItemLinkCollectionModelName; }
        }

        /// <summary>
        /// Builds the definitions' models; a derived list that hides some links hides their
        /// definitions too.
        /// </summary>
        protected virtual ClassificationDefLinkCollectionModel DoGetDefLinkCollection()
        {
            return new ClassificationDefLinkCollectionModel(ClassificationItemLinks.DefLinkCollection);
        }

        protected override ClassificationItemLinkModel CreateItem(ClassificationItemLink sourceItem)
        {
            return new ClassificationItemLinkModel(sourceItem);
        }

        protected override ClassificationItemLink GetSourceItem(ClassificationItemLinkModel item)
        {
            return item.ClassificationItemLink;
        }
    }
}
