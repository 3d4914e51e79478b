/*
 * Attribute keys of an external document entry, with office, folder, user and matter.
 */
namespace OBVATO.Core.DataObjects;

public enum ExternalJaltetroDocAttributes
{
	JaltetroDocId,
	OfficeId,
	FolderId,
	UserActorId,
	MatterId,
	FileName,
	ExternalId,
	EntrySource
}
