using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to the indexed links of an actor to a matter (indexed_data.matter_actor): one
    /// row per actor and matter, with the ids and types of their relations.
    /// </summary>
    internal class DAIndexedMatterActor : DAIndexedDataBase
    {
        public DAIndexedMatterActor(DbStorage storage)
            : base(IndexedDataEntity.MatterActor, storage)
        {
        }
    }
}
