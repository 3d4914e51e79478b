/*
 * Names the TEC summary sums: outlays and fees, each split into legal and non-legal, plus a total.
 */
namespace OBVATO.Core.DataObjects
{
	public enum TECSummaryAggregateAttributes
	{
		OutlayLegal,
		OutlayNonLegal,
		FeeLegal,
		FeeNonLegal,
		Total

	}
}
