using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to a legal form: one row of its table per object.
    /// </summary>
    internal class DALegalForm : DataAccessBase
    {
        public DALegalForm(DbStorage storage)
            : base(CorporateEntities.LegalForm, storage)
        {
        }
    }
}
