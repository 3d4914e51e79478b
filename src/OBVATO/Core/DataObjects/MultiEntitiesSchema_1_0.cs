using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
	/// <summary>
	/// First step of the "multi_entities" schema (entities, hosts, pending accesses, application
	/// environments); the later steps chain after it as parents.
	/// </summary>
	public sealed class MultiEntitiesSchema_1_0 : Schema
	{
		public new const string c_name = "multi_entities";

		public MultiEntitiesSchema_1_0():base("multi_entities")
		{
			AddDependency("BaseSchema_1_0");
		}

		internal override DASchema GetDataAccessInstance(DbStorage storage)
		{
			return new DAMultiEntitiesSchema_1_0(storage);
		}
	}
}
