using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.DocGenerator.DataObjects
{
    /// <summary>
    /// Creates the search index entries of the Excel templates: read by id (the id of the indexed
    /// object), or around attributes already read.
    /// </summary>
    public class IndexedExcelTemplateCreator : Singleton<IndexedExcelTemplateCreator>, IBusinessObjectCreator<IndexedObject<ExcelTemplate>>
    {
        /// <summary>
        /// The entry of that id; a new entry for an id of 0 or less; null when it cannot be read.
        /// </summary>
        public IndexedExcelTemplate Create(int id, Context context)
        {
            IndexedExcelTemplate result = new IndexedExcelTemplate(id, context);
            if (id > 0 && result.Load() != Status.Success)
                return null;
            return result;
        }

        public IndexedExcelTemplate Create(JCAttributeCollection attributes, Context context)
        {
            return new IndexedExcelTemplate(attributes, context);
        }

        IndexedObject<ExcelTemplate> IBusinessObjectCreator<IndexedObject<ExcelTemplate>>.Create(int id, Context context)
        {
            return Create(id, context);
        }

        IndexedObject<ExcelTemplate> IBusinessObjectCreator<IndexedObject<ExcelTemplate>>.Create(JCAttributeCollection attributes, Context context)
        {
            return Create(attributes, context);
        }
    }
}
