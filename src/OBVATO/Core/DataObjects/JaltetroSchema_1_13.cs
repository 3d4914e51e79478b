using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.13 of the "jaltetro" schema, after 1.12. Its tables and script come from
    /// DAJaltetroSchema_1_13.
    /// </summary>
    public sealed class JaltetroSchema_1_13 : Schema
    {
        public const string c_name = "jaltetro";

        public JaltetroSchema_1_13()
            : base(c_name)
        {
            AddParent("JaltetroSchema_1_12");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAJaltetroSchema_1_13(storage);
        }
    }
}
