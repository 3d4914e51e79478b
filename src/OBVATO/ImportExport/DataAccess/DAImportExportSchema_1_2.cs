using System;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.ImportExport.DataAccess.Schemas;
using OBVATO.ImportExport.DataObjects;

namespace OBVATO.ImportExport.DataAccess
{
    /// <summary>
    /// Step 1.2: an index to find a mapping by the program's object (class id, id).
    /// </summary>
    public class DAImportExportSchema_1_2 : DAImportExportSchema_1_1
    {
        public DAImportExportSchema_1_2(DbStorage storage) : this(new Version(1, 2), storage) { }
        public DAImportExportSchema_1_2(Version version, DbStorage storage) : base(version, storage) { }

        protected override QueryBuilder BuildCreateQuery()
        {
            return Storage.CreateQueryBuilder() + ImportExportSchemaRes_1_2.indexes;
        }
    }
}
