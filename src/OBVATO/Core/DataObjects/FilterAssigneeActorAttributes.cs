/*
 * Attribute key holding the occurrence count of an assignee filter entry.
 */
namespace OBVATO.Core.DataObjects
{
	public enum FilterAssigneeActorAttributes
	{
		NumberOfOccurences
	}
}
