using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.10 of the "jaltetro" schema, after 1.9. Its tables and script come from
    /// DAJaltetroSchema_1_10.
    /// </summary>
    public sealed class JaltetroSchema_1_10 : Schema
    {
        public const string c_name = "jaltetro";

        public JaltetroSchema_1_10()
            : base(c_name)
        {
            AddParent("JaltetroSchema_1_9");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAJaltetroSchema_1_10(storage);
        }
    }
}
