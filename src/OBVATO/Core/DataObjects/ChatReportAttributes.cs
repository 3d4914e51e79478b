/*
 * Attribute keys of a chat report row; the obsolete EndDate still holds value 3, and removing it
 * would shift every later member down by one.
 */
namespace OBVATO.Core.DataObjects;

public enum ChatReportAttributes
{
	StartedByName,
	ParticipantNames,
	StartDate,
	[System.Obsolete]
	EndDate,
	UnreadMessageCount,
	MatterNumber, //Number in DB
	MatterId,
	LastMessageDate,
	TitleObject,
	UserInactive,
	MatterEnd,
	MatterDescription,
	MatterClientName,
	MatterResponsibleName,
	MatterClientResponsibleName,
	MatterResponsibleId,
	MatterClientResponsibleId
}
