using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to an administrator or a director (told apart by their type): one row of its table per object.
    /// </summary>
    internal class DADirector : DataAccessBase
    {
        public DADirector(DbStorage storage)
            : base(CorporateEntities.Director, storage)
        {
        }
    }
}
