using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.1 of the "indexed_data" schema, after 1.0. Its tables and script come from
    /// DAIndexedDataSchema_1_1.
    /// </summary>
    public sealed class IndexedDataSchema_1_1 : Schema
    {
        public const string c_name = "indexed_data";

        public IndexedDataSchema_1_1()
            : base(c_name)
        {
            AddParent("IndexedDataSchema_1_0");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAIndexedDataSchema_1_1(storage);
        }
    }
}
