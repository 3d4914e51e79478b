/*
 * Keeps a search index entry in step with its ContentBase. SyncFrom copies the content's listed
 * fields, builds the classification id arrays and the searchable text, and then saves the entry. A
 * deleted content instead deletes its stored entry. The entry takes the content's Id, so an index
 * row and its content share one id. ContentBaseCreator resolves entries back to their content.
 * Each property reads from and writes to the Attributes store.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.DataAccess;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DocGenerator.DataObjects
{
    /// <summary>
    /// The search index entry of a content item (same id): its name, description, kind, library, licence and classifications. The searched texts are the name and the description.
    /// </summary>
    public class IndexedContent : IndexedObject<ContentBase>
    {
        /// <summary>
        /// Handed to the base constructors as the number of predetermined columns, which is two for
        /// this entry type.
        /// </summary>
        private const int c_NumberOfPredeterminedColumns = 2;

        /// <summary>
        /// An entry made with the Context only starts with internal id 0.
        /// </summary>
        public IndexedContent(Context context = null)
            : this(0, context)
        {
        }

        public IndexedContent(int internalId, Context context = null)
            : base(internalId, c_NumberOfPredeterminedColumns, context)
        {
        }

        public IndexedContent(JCAttributeCollection attributes, Context context = null)
            : base(attributes, c_NumberOfPredeterminedColumns, context)
        {
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAIndexedContent(Context.Storage);
        }

        protected override IBusinessObjectCreator<ContentBase> InstanceCreator
        {
            get { return Singleton<ContentBaseCreator>.Instance; }
        }

        /// <summary>
        /// Brings the entry in line with the content and saves it; a deleted content removes its
        /// entry.
        /// </summary>
        public override void SyncFrom(ContentBase source)
        {
            if (source.IsDeleted)
            {
                if (source.Id != 0 && !IsNew)
                    Delete();
                return;
            }

            // Copying the Id first makes this entry share the content's id; that id is the link
            // between the index row and its content.
            Id = source.Id;
            Name = source.Name;
            Description = source.Description;
            ElemType = source.ElemType;
            Library = source.Library;
            LicenceCode = source.LicenceCode;
            IsInactive = source.IsInactive;
            // Both arrays come from the same source.Classifications: one holds the definition ids
            // and the other holds the item ids.
            ClassificationDefIds = IndexedDataUtility.AddClassificationDefIds(source.Classifications);
            ClassificationItemIds = IndexedDataUtility.AddClassificationItemIds(source.Classifications);
            // Name and Description are the texts that search looks at; both calls pass true.
            AddToSearchParts(Name, true);
            AddToSearchParts(Description, true);
            // FinalizeSearchParts runs after both texts have been added and before Save, so the
            // entry that is saved carries the completed search parts.
            FinalizeSearchParts();
            Save();
        }

        #region Properties

        public string Name
        {
            // Reads the stored value through CastTo<string>; each property below follows the same
            // pattern with its own type.
            get { return Attributes[IndexedContentAttributes.Name].CastTo<string>(); }
            set { SetAttribute(IndexedContentAttributes.Name, value); }
        }

        public string Description
        {
            get { return Attributes[IndexedContentAttributes.Description].CastTo<string>(); }
            set { SetAttribute(IndexedContentAttributes.Description, value); }
        }

        public ContentType ElemType
        {
            // The stored value is cast back to the ContentType enum, the same type that
            // IndexedContentFilters filters on.
            get { return Attributes[IndexedContentAttributes.ElemType].CastTo<ContentType>(); }
            set { SetAttribute(IndexedContentAttributes.ElemType, value); }
        }

        public string Library
        {
            get { return Attributes[IndexedContentAttributes.Library].CastTo<string>(); }
            set { SetAttribute(IndexedContentAttributes.Library, value); }
        }

        public string LicenceCode
        {
            get { return Attributes[IndexedContentAttributes.LicenceCode].CastTo<string>(); }
            set { SetAttribute(IndexedContentAttributes.LicenceCode, value); }
        }

        public bool IsInactive
        {
            get { return Attributes[IndexedContentAttributes.IsInactive].CastTo<bool>(); }
            set { SetAttribute(IndexedContentAttributes.IsInactive, value); }
        }

        /// <summary>
        /// Holds the classification definition ids built in SyncFrom from the source's
        /// Classifications.
        /// </summary>
        public int[] ClassificationDefIds
        {
            get { return Attributes[IndexedContentAttributes.ClassificationDefIds].CastTo<int[]>(); }
            set { SetAttribute(IndexedContentAttributes.ClassificationDefIds, value); }
        }

        public int[] ClassificationItemIds
        {
            get { return Attributes[IndexedContentAttributes.ClassificationItemIds].CastTo<int[]>(); }
            set { SetAttribute(IndexedContentAttributes.ClassificationItemIds, value); }
        }
        #endregion
    }
}
