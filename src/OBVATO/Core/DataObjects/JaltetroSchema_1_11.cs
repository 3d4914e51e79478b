using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.11 of the "jaltetro" schema, after 1.10. Its tables and script come from
    /// DAJaltetroSchema_1_11.
    /// </summary>
    public sealed class JaltetroSchema_1_11 : Schema
    {
        public const string c_name = "jaltetro";

        public JaltetroSchema_1_11()
            : base(c_name)
        {
            AddParent("JaltetroSchema_1_10");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAJaltetroSchema_1_11(storage);
        }
    }
}
