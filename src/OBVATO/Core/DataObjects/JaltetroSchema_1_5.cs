using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.5 of the "jaltetro" schema, after 1.4. Its tables and script come from
    /// DAJaltetroSchema_1_5.
    /// </summary>
    public sealed class JaltetroSchema_1_5 : Schema
    {
        public const string c_name = "jaltetro";

        public JaltetroSchema_1_5()
            : base(c_name)
        {
            AddParent("JaltetroSchema_1_4");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAJaltetroSchema_1_5(storage);
        }
    }
}
