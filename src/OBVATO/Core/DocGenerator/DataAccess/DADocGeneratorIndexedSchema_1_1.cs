/*
 * Marks version 1.1 of the index. It keeps every table and mapping of 1.0 and returns an empty
 * create query.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DocGenerator.DataAccess
{
    /// <summary>
    /// Step 1.1 of the document generator's search index: no change of tables.
    /// </summary>
    public class DADocGeneratorIndexedSchema_1_1 : DADocGeneratorIndexedSchema_1_0
    {
        public DADocGeneratorIndexedSchema_1_1(DbStorage storage) : this(new Version(1, 1), storage)
        {
        }

        public DADocGeneratorIndexedSchema_1_1(Version version, DbStorage storage) : base(version, storage)
        {
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            // base is not called, so the 1.0 script is not added to this step's query.
            return Storage.CreateQueryBuilder();
        }
    }
}
