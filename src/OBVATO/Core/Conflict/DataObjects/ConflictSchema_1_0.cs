using OBVATO.Core.Conflict.DataAccess;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.Conflict.DataObjects
{
    /// <summary>
    /// Version 1.0 of the "conflict" schema: the firms, actors, clients, matters and relations
    /// that the conflict search reads (BTConflictSearch, on the firm's storage). Its tables and
    /// scripts come from DAConflictSchema_1_0; its triggers use the base schema's
    /// base.set_modified_on.
    /// </summary>
    public sealed class ConflictSchema_1_0 : Schema
    {
        public ConflictSchema_1_0()
            : base(DAConflictSchema_1_0.c_name)
        {
            AddDependency("BaseSchema_1_0");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAConflictSchema_1_0(storage);
        }
    }
}
