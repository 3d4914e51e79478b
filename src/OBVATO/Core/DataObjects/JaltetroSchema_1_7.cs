using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.7 of the "jaltetro" schema, after 1.6. Its tables and script come from
    /// DAJaltetroSchema_1_7.
    /// </summary>
    public sealed class JaltetroSchema_1_7 : Schema
    {
        public const string c_name = "jaltetro";

        public JaltetroSchema_1_7()
            : base(c_name)
        {
            AddParent("JaltetroSchema_1_6");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAJaltetroSchema_1_7(storage);
        }
    }
}
