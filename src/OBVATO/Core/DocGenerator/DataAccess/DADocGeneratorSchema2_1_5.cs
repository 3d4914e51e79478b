using System;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DocGenerator.DataAccess
{
    /// <summary>
    /// Step 2.1.5 of the document generator: a data step (its schema class moves or adds data); the tables stay those of the step before.
    /// </summary>
    public class DADocGeneratorSchema2_1_5 : DADocGeneratorSchema2_1_4
    {
        public DADocGeneratorSchema2_1_5(DbStorage storage) : this(new Version(2, 1, 5), storage)
        {
        }

        public DADocGeneratorSchema2_1_5(Version version, DbStorage storage) : base(version, storage)
        {

        }

        protected override QueryBuilder BuildCreateQuery()
        {
            return Storage.CreateQueryBuilder();
        }
    }
}
