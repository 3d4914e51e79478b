using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.1 of the "jaltetro" schema, after 1.0. Its tables and script come from
    /// DAJaltetroSchema_1_1.
    /// </summary>
    public sealed class JaltetroSchema_1_1 : Schema
    {
        public const string c_name = "jaltetro";

        public JaltetroSchema_1_1()
            : base(c_name)
        {
            AddParent("JaltetroSchema_1_0");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAJaltetroSchema_1_1(storage);
        }
    }
}
