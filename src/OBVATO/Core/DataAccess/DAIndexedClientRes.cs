namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// The index scripts of the indexed clients (indexed_data.client) that DAIndexedClient drops
    /// before a massive import and builds again after it.
    /// </summary>
    internal static class DAIndexedClientRes
    {
        internal const string DeleteClientIndexes =
            "DROP INDEX IF EXISTS indexed_data.idx_client_actor_id;" +
            "DROP INDEX IF EXISTS indexed_data.idx_client_responsible_actor_id;" +
            "DROP INDEX IF EXISTS indexed_data.idx_client_attention_actor_id;" +
            "DROP INDEX IF EXISTS indexed_data.idx_client_class_item_ids;";

        internal const string CreateClientIndexes =
            "CREATE INDEX IF NOT EXISTS idx_client_actor_id ON indexed_data.client USING btree (actor_id);" +
            "CREATE INDEX IF NOT EXISTS idx_client_responsible_actor_id ON indexed_data.client USING btree (responsible_actor_id);" +
            "CREATE INDEX IF NOT EXISTS idx_client_attention_actor_id ON indexed_data.client USING btree (attention_actor_id);" +
            "CREATE INDEX IF NOT EXISTS idx_client_class_item_ids ON indexed_data.client USING gin (class_item_ids);";
    }
}
