/*
 * Names to-do task attributes: the actor and deadline are mandatory, and the end and content are
 * optional.
 */
namespace OBVATO.Core.DataObjects
{
	public enum ToDoTaskAttributes
	{
		// mandatory
		ActorId,
		Deadline,

		// optional
		End,
		Content
	}
}
