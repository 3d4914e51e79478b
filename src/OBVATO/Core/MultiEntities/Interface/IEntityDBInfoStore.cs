/*
 * Contract for storing database connection info per entity, keyed by the entity key string.
 */
namespace OBVATO.Core.MultiEntities.Interface
{
	public interface IEntityDBInfoStore
	{
		DBInfo Get(string entityKey);
		void Add(string entityKey, DBInfo dbInfo);
		void Update(string entityKey, DBInfo dbInfo);
		void Delete(string entityKey);
		string StoreType { get; }
	}
}
