using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to a citizenship of a person: one row of its table per object.
    /// </summary>
    internal class DACitizenship : DataAccessBase
    {
        public DACitizenship(DbStorage storage)
            : base(BusinessEntity.Citizenship, storage)
        {
        }
    }
}
