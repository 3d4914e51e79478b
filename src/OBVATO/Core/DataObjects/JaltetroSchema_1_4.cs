using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.4 of the "jaltetro" schema, after 1.3. Its tables and script come from
    /// DAJaltetroSchema_1_4.
    /// </summary>
    public sealed class JaltetroSchema_1_4 : Schema
    {
        public const string c_name = "jaltetro";

        public JaltetroSchema_1_4()
            : base(c_name)
        {
            AddParent("JaltetroSchema_1_3");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAJaltetroSchema_1_4(storage);
        }
    }
}
