/*
 * The same contract per host, keyed by int id; here Add returns an int.
 */
namespace OBVATO.Core.MultiEntities.Interface
{
	public interface IHostDBInfoStore
	{
		DBInfo Get(int hostId);
		int Add(DBInfo dbInfo);
		void Update(int hostId, DBInfo dbInfo);
		void Delete(int hostId);
		string StoreType { get; }
	}
}
