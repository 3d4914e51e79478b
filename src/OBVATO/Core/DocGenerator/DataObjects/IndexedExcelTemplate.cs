/*
 * Keeps an ExcelTemplate's search index entry in step with its template. SyncFrom copies the name,
 * description, data type, file path and classification ids, builds the searchable text from the
 * name and the description, and then saves the entry. When the template is deleted, its entry is
 * deleted instead. The entry uses the template's Id, and ExcelTemplateCreator resolves an entry
 * back to its template. The properties all read from and write to the Attributes store.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.DataAccess;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DocGenerator.DataObjects
{
    /// <summary>
    /// The search index entry of an Excel template (same id): its name, description, data type, file and classifications. The searched texts are the name and the description.
    /// </summary>
    public class IndexedExcelTemplate : IndexedObject<ExcelTemplate>
    {
        /// <summary>
        /// Given to every base constructor as the number of predetermined columns for this entry
        /// type.
        /// </summary>
        private const int c_NumberOfPredeterminedColumns = 2;

        public IndexedExcelTemplate(Context context = null)
            : this(0, context)
        {
        }

        public IndexedExcelTemplate(int internalId, Context context = null)
            : base(internalId, c_NumberOfPredeterminedColumns, context)
        {
        }

        /// <summary>
        /// Builds an entry from attributes that were already read; it does not load anything from
        /// storage.
        /// </summary>
        public IndexedExcelTemplate(JCAttributeCollection attributes, Context context = null)
            : base(attributes, c_NumberOfPredeterminedColumns, context)
        {
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAIndexedExcelTemplate(Context.Storage);
        }

        protected override IBusinessObjectCreator<ExcelTemplate> InstanceCreator
        {
            get { return Singleton<ExcelTemplateCreator>.Instance; }
        }

        /// <summary>
        /// Brings the entry in line with the template and saves it; a deleted template removes its
        /// entry.
        /// </summary>
        public override void SyncFrom(ExcelTemplate source)
        {
            if (source.IsDeleted)
            {
                if (source.Id != 0 && !IsNew)
                    Delete();
                return;
            }

            // The template's Id becomes the entry's id, and that shared id is what ties the index
            // row to its template.
            Id = source.Id;
            Name = source.Name;
            Description = source.Description;
            DataType = source.DataType;
            FilePath = source.FilePath;
            // The definition ids and the item ids are both taken from source.Classifications.
            ClassificationDefIds = IndexedDataUtility.AddClassificationDefIds(source.Classifications);
            ClassificationItemIds = IndexedDataUtility.AddClassificationItemIds(source.Classifications);
            // Only the name and the description go into the search parts.
            AddToSearchParts(Name, true);
            AddToSearchParts(Description, true);
            // The search parts are finalized before Save, so the row that is written includes
            // them.
            FinalizeSearchParts();
            Save();
        }

        #region Properties

        public string Name
        {
            get { return Attributes[IndexedExcelTemplateAttributes.Name].CastTo<string>(); }
            set { SetAttribute(IndexedExcelTemplateAttributes.Name, value); }
        }

        public string Description
        {
            get { return Attributes[IndexedExcelTemplateAttributes.Description].CastTo<string>(); }
            set { SetAttribute(IndexedExcelTemplateAttributes.Description, value); }
        }

        /// <summary>
        /// Stored and read back as a plain int, cast through CastTo&lt;int&gt;.
        /// </summary>
        public int DataType
        {
            get { return Attributes[IndexedExcelTemplateAttributes.DataType].CastTo<int>(); }
            set { SetAttribute(IndexedExcelTemplateAttributes.DataType, value); }
        }

        public string FilePath
        {
            get { return Attributes[IndexedExcelTemplateAttributes.FilePath].CastTo<string>(); }
            set { SetAttribute(IndexedExcelTemplateAttributes.FilePath, value); }
        }

        public int[] ClassificationDefIds
        {
            get { return Attributes[IndexedExcelTemplateAttributes.ClassificationDefIds].CastTo<int[]>(); }
            set { SetAttribute(IndexedExcelTemplateAttributes.ClassificationDefIds, value); }
        }

        public int[] ClassificationItemIds
        {
            get { return Attributes[IndexedExcelTemplateAttributes.ClassificationItemIds].CastTo<int[]>(); }
            set { SetAttribute(IndexedExcelTemplateAttributes.ClassificationItemIds, value); }
        }
        #endregion
    }
}
