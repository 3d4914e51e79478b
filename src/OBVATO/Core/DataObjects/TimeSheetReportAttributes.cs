/*
 * Names the time sheet report columns: the entry with its activity, actor, login, bureau, matter,
 * client and definition, followed by fee, billable splits and chrono fields. Values count up from
 * 0 in declaration order, so the optional FeeId is 19.
 */
using OBVATO.Core.DataAccess;

namespace OBVATO.Core.DataObjects
{
	public enum TimeSheetReportAttributes
	{
		// mandatory
		TimeEntryId,
		ActivityId,
		ActorId,
		ActorName,
		UserLoginId,
		UserLoginIdentifier,
		InfoBureauId,
		InfoBureauIdentifiant,
		MatterId,
		MatterNumber,
		MatterFullDescription,
		ClientActorId,
		ClientNumber,
		DefinitionId,
		DefinitionCode,
		DefinitionColor,
		Description,
		ElapsedTime,
		OccurredOn,

		// optional
		FeeId,            
		FeeCode,          
		TotalValue,       
		Note,  

		Billable, 
		IsLegalFees, 
		IsOutlay, 
		Quantity, 
		UnitPrice, 
		OutlayBillable, 
		OutlayNonBillable, 
		FeeBillable, 
		FeeNonBillable, 
		TimeBillable, 
		TimeNonBillable,
		ChronoId,
		ChronoTimeOffset,
		ChronoActive,
		ChronoLastActivation,
		ChronoCalculatedTime,
	}
}
