using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.2 of the "jaltetro" schema, after 1.1. Its tables and script come from
    /// DAJaltetroSchema_1_2.
    /// </summary>
    public sealed class JaltetroSchema_1_2 : Schema
    {
        public const string c_name = "jaltetro";

        public JaltetroSchema_1_2()
            : base(c_name)
        {
            AddParent("JaltetroSchema_1_1");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAJaltetroSchema_1_2(storage);
        }
    }
}
