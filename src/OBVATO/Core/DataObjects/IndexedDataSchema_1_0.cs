using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.0 of the "indexed_data" schema, the first one. Its tables and script come from
    /// DAIndexedDataSchema_1_0.
    /// </summary>
    public sealed class IndexedDataSchema_1_0 : Schema
    {
        public const string c_name = "indexed_data";

        public IndexedDataSchema_1_0()
            : base(c_name)
        {
            // The first version has no parent.
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAIndexedDataSchema_1_0(storage);
        }
    }
}
