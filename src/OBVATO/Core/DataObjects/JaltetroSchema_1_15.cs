using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.15 of the "jaltetro" schema, after 1.14. Its tables and script come from
    /// DAJaltetroSchema_1_15.
    /// </summary>
    public sealed class JaltetroSchema_1_15 : Schema
    {
        public const string c_name = "jaltetro";

        public JaltetroSchema_1_15()
            : base(c_name)
        {
            AddParent("JaltetroSchema_1_14");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAJaltetroSchema_1_15(storage);
        }
    }
}
