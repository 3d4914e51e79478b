/*
 * Names the to-do report columns: actor, deadline, end date and content.
 */
namespace OBVATO.Core.DataObjects
{
	public enum ToDoTaskReportAttributes
	{
		ActorId,
		ActorName,
		Deadline,
		EndDate,
		Content,
	}
}
