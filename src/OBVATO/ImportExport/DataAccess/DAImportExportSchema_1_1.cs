using System;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.ImportExport.DataAccess.Schemas;
using OBVATO.ImportExport.DataObjects;

namespace OBVATO.ImportExport.DataAccess
{
    /// <summary>
    /// Step 1.1: an index to find a mapping by its outside object (source, class, id).
    /// </summary>
    public class DAImportExportSchema_1_1 : DAImportExportSchema_1_0
    {
        public DAImportExportSchema_1_1(DbStorage storage) : this(new Version(1, 1), storage) { }
        public DAImportExportSchema_1_1(Version version, DbStorage storage) : base(version, storage) { }

        protected override QueryBuilder BuildCreateQuery()
        {
            return Storage.CreateQueryBuilder() + ImportExportSchemaRes_1_1.indexes;
        }
    }
}
