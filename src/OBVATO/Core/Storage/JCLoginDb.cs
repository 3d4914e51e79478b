using System.Diagnostics;

namespace OBVATO.Core.Storage
{
    /// <summary>
    /// The firm's database seen only for the logins: the base schema and the login schemas
    /// (logins, sessions, roles, access types) at the versions JCDb installs, in JCDb's order:
    /// base 1.18 comes after the lists and the matters, whose matter types its migration numbers.
    /// Opening it maps those tables without the rest of the firm's schemas.
    /// </summary>
    public class JCLoginDb : DatabaseDescriptor
    {
        public JCLoginDb(string name, bool checkParentAndDependencies = true)
            : base(name, checkParentAndDependencies)
        {
        }

        public override bool IsKindOf(DbStorage storage)
        {
            Debug.Assert(storage != null, "storage is not defined!");

            return true;
        }

        protected override void BuildSchemasList()
        {
            AddSchema("BaseSchema_1_17");
            AddSchema("ListSchema_1_12");
            AddSchema("CoreLoginSchema2_1_0");
            AddSchema("IndexedCoreLoginSchema_1_2");
            AddSchema("MatterSchema2_1_0");
            AddSchema("BaseSchema_1_18");
        }
    }
}
