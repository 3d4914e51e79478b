using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to another name of an organisation: one row of its table per object.
    /// </summary>
    internal class DAOtherName : DataAccessBase
    {
        public DAOtherName(DbStorage storage)
            : base(CorporateEntities.OtherName, storage)
        {
        }
    }
}
