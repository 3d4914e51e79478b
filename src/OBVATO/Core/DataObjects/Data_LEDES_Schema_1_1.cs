/*
 * Schema step on data_ledes whose parent is Data_LEDES_Schema_1_0. It adds no migration, and
 * GetDataAccessInstance returns a DAData_LEDES_Schema_1_1 for the given storage.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    public sealed class Data_LEDES_Schema_1_1 : Schema
    {
        #region Constructor

        public Data_LEDES_Schema_1_1()
            : base("data_ledes")
        {
            AddParent("Data_LEDES_Schema_1_0");
        }

        #endregion

        #region Schema override

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAData_LEDES_Schema_1_1(storage);
        }

        #endregion
    }
}
