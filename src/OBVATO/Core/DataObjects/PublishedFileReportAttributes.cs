/*
 * Names the published-file report columns. Values count up from 0 in declaration order, starting
 * with Name, so inserting a member shifts every later value.
 */
using OBVATO.Core.DataAccess;

namespace OBVATO.Core.DataObjects
{
	public enum PublishedFileReportAttributes
	{
		Name,   //Report   
		MatterNumber, 
		MatterDescription,
		PublishedDate,    
		ModifiedBy,
		MatterId,
		MatterType,
		ERDActorId,
		ERCActorId,
		FileDefinitionType,
		FileDefinitionFormat,
		FileDefinition,
		FileFormat,
		MatterClientName,
		MatterResponsibleName,
		MatterClientResponsibleName,
		MatterResponsibleId,
		MatterClientResponsibleId,
		ExpirationDate,
		Comments,
 }
}
