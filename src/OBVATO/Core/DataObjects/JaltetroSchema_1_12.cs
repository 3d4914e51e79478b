using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.12 of the "jaltetro" schema, after 1.11. Its tables and script come from
    /// DAJaltetroSchema_1_12.
    /// </summary>
    public sealed class JaltetroSchema_1_12 : Schema
    {
        public const string c_name = "jaltetro";

        public JaltetroSchema_1_12()
            : base(c_name)
        {
            AddParent("JaltetroSchema_1_11");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAJaltetroSchema_1_12(storage);
        }
    }
}
