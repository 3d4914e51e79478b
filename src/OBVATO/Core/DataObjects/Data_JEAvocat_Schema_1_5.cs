using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.5 of the "data_je_avocat" schema, after 1.4. Its tables and script come from
    /// DAData_JEAvocat_Schema_1_5.
    /// </summary>
    public sealed class Data_JEAvocat_Schema_1_5 : Schema
    {
        public const string c_name = "data_je_avocat";

        public Data_JEAvocat_Schema_1_5()
            : base(c_name)
        {
            AddParent("Data_JEAvocat_Schema_1_4");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAData_JEAvocat_Schema_1_5(storage);
        }
    }
}
