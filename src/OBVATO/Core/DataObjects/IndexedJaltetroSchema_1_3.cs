using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.3 of the "JaltetroIndexed" schema, after 1.2. Its tables and script come from
    /// DAJaltetroIndexedSchema_1_3.
    /// </summary>
    public sealed class IndexedJaltetroSchema_1_3 : Schema
    {
        public const string c_name = "JaltetroIndexed";

        public IndexedJaltetroSchema_1_3()
            : base(c_name)
        {
            AddParent("IndexedJaltetroSchema_1_2");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAJaltetroIndexedSchema_1_3(storage);
        }
    }
}
