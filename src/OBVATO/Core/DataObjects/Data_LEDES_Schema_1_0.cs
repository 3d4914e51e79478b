using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.0 of the "data_ledes" schema, the first one. Its tables and script come from
    /// DAData_LEDES_Schema_1_0.
    /// </summary>
    public sealed class Data_LEDES_Schema_1_0 : Schema
    {
        public const string c_name = "data_ledes";

        public Data_LEDES_Schema_1_0()
            : base(c_name)
        {
            // The first version has no parent.
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAData_LEDES_Schema_1_0(storage);
        }
    }
}
