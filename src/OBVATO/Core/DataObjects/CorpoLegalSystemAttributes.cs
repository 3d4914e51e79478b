/*
 * Attribute keys of a corporation's legal system record, valued 0 to 4.
 */
namespace OBVATO.Core.DataObjects;

public enum CorpoLegalSystemAttributes
{
	NameId,
	ReportPrefix,
	IsCurrent,
	LegalFormId,
	Metadata
}
