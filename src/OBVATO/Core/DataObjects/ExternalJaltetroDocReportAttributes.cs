/*
 * Attribute keys of an external document report row: ids first, then display names, so
 * MatterNumber is 8.
 */
namespace OBVATO.Core.DataObjects;

public enum ExternalJaltetroDocReportAttributes
{
	OfficeId,
	FolderId,
	UserActorId,
	MatterId,
	JaltetroDocId,
	Filename,
	ExternalId,
	EntrySource,

	MatterNumber,
	FolderName,
	OfficeName,
	UserActorName
}
