using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
	/// <summary>
	/// Schema step that chains after MultiEntitiesSchema_1_16 under the shared "multi_entities"
	/// name; it only supplies its own data-access instance.
	/// </summary>
	public sealed class MultiEntitiesSchema_1_17 : Schema
	{
		public new const string c_name = "multi_entities";

		public MultiEntitiesSchema_1_17():base("multi_entities")
		{
			AddParent("MultiEntitiesSchema_1_16");
		}

		internal override DASchema GetDataAccessInstance(DbStorage storage)
		{
			return new DAMultiEntitiesSchema_1_17(storage);
		}
	}
}
