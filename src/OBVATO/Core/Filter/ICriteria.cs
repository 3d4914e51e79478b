/*
 * Declares a filter criterion that can report whether it is empty and render itself as text for a
 * given data access.
 */
namespace OBVATO.Core.Filter
{
	public interface ICriteria
	{
		string ToString(OBVATO.Core.DataAccess.IDataAccess dataAccessBase);

		bool IsEmpty { get; }
	}
}
