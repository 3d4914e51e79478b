using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// First step of the "data_je_contentieux3" chain, between those of contentieux2 (on 1.35)
    /// and contentieux4 (on 1.37): it depends on Data_JEContentieux_Schema_1_36 and has no
    /// migration of its own.
    /// </summary>
    public sealed class Data_JEContentieux3_Schema_1_0 : Schema
    {
        public const string c_name = "data_je_contentieux3";

        public Data_JEContentieux3_Schema_1_0() : base(c_name)
        {
            AddDependency(nameof(Data_JEContentieux_Schema_1_36));
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAData_JEContentieux3_Schema_1_0(storage);
        }
    }
}
