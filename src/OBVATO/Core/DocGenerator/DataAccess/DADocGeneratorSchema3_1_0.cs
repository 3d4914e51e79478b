using System;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DocGenerator.DataAccess
{
    /// <summary>
    /// Step 3.1.0 of the document generator: a data step (the legal forms of some report templates); the tables stay those of the step before.
    /// </summary>
    public class DADocGeneratorSchema3_1_0 : DADocGeneratorSchema2_1_7
    {
        public DADocGeneratorSchema3_1_0(DbStorage storage) : this(new Version(3, 1, 0), storage)
        {
        }

        public DADocGeneratorSchema3_1_0(Version version, DbStorage storage) : base(version, storage)
        {

        }

        protected override QueryBuilder BuildCreateQuery()
        {
            return Storage.CreateQueryBuilder();
        }
    }
}
