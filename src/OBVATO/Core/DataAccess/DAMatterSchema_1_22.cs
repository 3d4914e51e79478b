using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess.Schema.Matter;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Step 1.22 of the "matter" schema: a matter's previous instance (the matter it was made a new
    /// instance of), which the migration of MatterSchema_1_22 fills from the old parent links.
    /// </summary>
    public class DAMatterSchema_1_22 : DAMatterSchema_1_21
    {
        public DAMatterSchema_1_22(DbStorage storage)
            : this(storage, new Version(1, 22))
        {
        }

        public DAMatterSchema_1_22(DbStorage storage, Version version)
            : base(storage, version)
        {
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            return Storage.CreateQueryBuilder() + MatterSchemaRes_1_22.tables;
        }

        protected override void BuildMatterMapping(StorageAttributesMapper mapper)
        {
            base.BuildMatterMapping(mapper);
            mapper.AddMapping(MatterAttributes.PreviousInstanceId, "previous_instance_id");
        }
    }
}
