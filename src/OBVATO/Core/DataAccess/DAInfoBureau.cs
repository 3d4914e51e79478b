using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to an office of the firm (business.infobureau): one row of its table per object.
    /// </summary>
    internal class DAInfoBureau : DataAccessBase
    {
        public DAInfoBureau(DbStorage storage)
            : base(BusinessEntity.InfoBureau, storage)
        {
        }
    }
}
