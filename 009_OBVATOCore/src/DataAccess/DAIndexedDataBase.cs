using System;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Base of the data access to one table of the indexed data (the "indexed_data" schema that
    /// the search and the reports read).
    /// </summary>
    internal abstract class DAIndexedDataBase : DataAccessBase
    {
        protected DAIndexedDataBase(Enum entity, DbStorage storage)
            : base(entity, storage)
        {
        }
    }
}
