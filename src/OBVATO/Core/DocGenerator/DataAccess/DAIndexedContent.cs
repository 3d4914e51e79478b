using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DocGenerator.DataAccess
{
    /// <summary>
    /// Data access to the search index of the content items; its secondary indexes are dropped
    /// before a massive rewrite and built again after it.
    /// </summary>
    internal class DAIndexedContent : DAIndexedDataBase
    {
        public DAIndexedContent(DbStorage storage)
            : base(DocGeneratorIndexedEntity.Content, storage)
        {
        }

        public Status DeleteIndexes()
        {
            return ExecuteIndexes(false, "search_string", "elem_type", "class_def_ids", "class_item_ids");
        }

        public Status CreateIndexes()
        {
            return ExecuteIndexes(true, "search_string", "elem_type", "class_def_ids", "class_item_ids");
        }
    }
}
