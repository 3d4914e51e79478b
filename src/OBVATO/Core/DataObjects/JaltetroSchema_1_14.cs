using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.14 of the "jaltetro" schema, after 1.13. Its tables and script come from
    /// DAJaltetroSchema_1_14.
    /// </summary>
    public sealed class JaltetroSchema_1_14 : Schema
    {
        public const string c_name = "jaltetro";

        public JaltetroSchema_1_14()
            : base(c_name)
        {
            AddParent("JaltetroSchema_1_13");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAJaltetroSchema_1_14(storage);
        }
    }
}
