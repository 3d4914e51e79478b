/*
 * Holds two SQL scripts as constants. One drops the five indexes of indexed_data.gdedoc, and the
 * other creates them again.
 */
namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// The index scripts of the indexed documents (indexed_data.gdedoc), dropped and built again
    /// around the table changes of DAJaltetroIndexedSchema_1_6 (the same indexes as
    /// DAIndexedJaltetroDoc).
    /// </summary>
    internal static class DAIndexedJaltetroDocRes
    {
        /// <summary>
        /// IF EXISTS lets the drop run even when an index is already gone. Each name carries the
        /// schema, because DROP INDEX looks the index up by that name.
        /// </summary>
        internal const string DeleteJaltetroDocIndexes =
            "DROP INDEX IF EXISTS indexed_data.idx_gdedoc_search_parts;" +
            "DROP INDEX IF EXISTS indexed_data.idx_gdedoc_search_string;" +
            "DROP INDEX IF EXISTS indexed_data.idx_gdedoc_object_id;" +
            "DROP INDEX IF EXISTS indexed_data.idx_gdedoc_folder_id;" +
            "DROP INDEX IF EXISTS indexed_data.idx_gdedoc_class_item_ids;";

        /// <summary>
        /// CREATE INDEX takes no schema on the index name, since PostgreSQL always places an index
        /// in its table's schema. The trigram operator class needs the pg_trgm extension, and IF
        /// NOT EXISTS lets the script run again without error.
        /// </summary>
        internal const string CreateJaltetroDocIndexes =
            "CREATE INDEX IF NOT EXISTS idx_gdedoc_search_parts ON indexed_data.gdedoc USING gin (search_parts);" +
            "CREATE INDEX IF NOT EXISTS idx_gdedoc_search_string ON indexed_data.gdedoc USING gin (search_string gin_trgm_ops);" +
            "CREATE INDEX IF NOT EXISTS idx_gdedoc_object_id ON indexed_data.gdedoc USING btree (object_id);" +
            "CREATE INDEX IF NOT EXISTS idx_gdedoc_folder_id ON indexed_data.gdedoc USING btree (folder_id);" +
            "CREATE INDEX IF NOT EXISTS idx_gdedoc_class_item_ids ON indexed_data.gdedoc USING gin (class_item_ids);";
    }
}
