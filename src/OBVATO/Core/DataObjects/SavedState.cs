/*
 * Lists the saved states of an object: created, updated, deleted, deprecated.
 */
namespace OBVATO.Core.DataObjects
{
	public enum SavedState
	{
		Created,
		Updated,
		Deleted,
		Deprecated
	}
}
