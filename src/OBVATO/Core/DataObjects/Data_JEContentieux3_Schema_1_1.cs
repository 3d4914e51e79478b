using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Step 1.1 of the "data_je_contentieux3" chain, on which data_je_avocat 1.0 depends; it has
    /// no migration of its own.
    /// </summary>
    public sealed class Data_JEContentieux3_Schema_1_1 : Schema
    {
        public Data_JEContentieux3_Schema_1_1() : base(Data_JEContentieux3_Schema_1_0.c_name)
        {
            AddParent(nameof(Data_JEContentieux3_Schema_1_0));
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAData_JEContentieux3_Schema_1_1(storage);
        }
    }
}
