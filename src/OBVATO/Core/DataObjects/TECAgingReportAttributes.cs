/*
 * Names the TEC aging report columns: client, ERC, ERD and matter identity, classification id
 * lists, pricing, aging buckets, totals, info bureau and employee. These members match
 * TECAgingAggregateAttributes by name but not by value: Aging_0 is 19 here and 0 there.
 */
namespace OBVATO.Core.DataObjects
{
	public enum TECAgingReportAttributes
	{
		ClientId,
		ClientName,
		ClientNumber, // old: ClientId ...
		ERCId,
		ERCName,
		ERDId,
		ERDName,
		MatterId,
		MatterType,
		MatterNumber, // old: MatterId ...
		MatterDescription,
		MatterClassificationItemIds,
		MatterClassificationDefIds,
		ClientClassificationItemIds,
		ClientClassificationDefIds,
		ActorClassificationItemIds,
		ActorClassificationDefIds,
		PricingMode,
		Facturation,
		Aging_0,
		Aging_1,
		Aging_2,
		Aging_3,
		Aging_4,
		Aging_5,
		Aging_6,
		Aging_7,
		Aging_8,
		Aging_9,
		AgingTotal,
		FeeTotal,
		OutlayTotal,
		InfoBureauId,
		InfoBureauIdentifiant,
		EmployeeId,
		EmployeeName,
	}
}
