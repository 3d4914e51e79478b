using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.ImportExport.DataObjects;

namespace OBVATO.ImportExport.DataAccess
{
    /// <summary>
    /// Data access of the id mappings (import_export.id_mapping).
    /// </summary>
    public class DAIdMapping : DataAccessBase
    {
        public DAIdMapping(DbStorage storage)
            : base(MappingEntity.IdMapping, storage)
        {
        }
    }
}
