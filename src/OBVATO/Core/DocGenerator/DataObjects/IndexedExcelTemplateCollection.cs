using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DocGenerator.DataObjects
{
    /// <summary>
    /// The search index entries of the Excel templates; with search words, only those whose search
    /// string holds each word.
    /// </summary>
    public class IndexedExcelTemplateCollection : IndexedObjectCollection<ExcelTemplate>
    {
        public IndexedExcelTemplateCollection(Context context = null, string[] searchWords = null)
            : base(context, searchWords)
        {
        }

        protected override IBusinessObjectCreator<IndexedObject<ExcelTemplate>> InstanceCreator
        {
            get { return Singleton<IndexedExcelTemplateCreator>.Instance; }
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAIndexedExcelTemplate(Context.Storage);
        }
    }
}
