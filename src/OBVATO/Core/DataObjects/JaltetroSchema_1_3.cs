using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.3 of the "jaltetro" schema, after 1.2. Its tables and script come from
    /// DAJaltetroSchema_1_3.
    /// </summary>
    public sealed class JaltetroSchema_1_3 : Schema
    {
        public const string c_name = "jaltetro";

        public JaltetroSchema_1_3()
            : base(c_name)
        {
            AddParent("JaltetroSchema_1_2");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAJaltetroSchema_1_3(storage);
        }
    }
}
