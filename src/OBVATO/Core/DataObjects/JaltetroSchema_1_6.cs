using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.6 of the "jaltetro" schema, after 1.5. Its tables and script come from
    /// DAJaltetroSchema_1_6.
    /// </summary>
    public sealed class JaltetroSchema_1_6 : Schema
    {
        public const string c_name = "jaltetro";

        public JaltetroSchema_1_6()
            : base(c_name)
        {
            AddParent("JaltetroSchema_1_5");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAJaltetroSchema_1_6(storage);
        }
    }
}
