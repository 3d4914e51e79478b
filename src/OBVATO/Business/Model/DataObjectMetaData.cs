namespace OBVATO.Business.Model
{
	/// <summary>
	/// The object ids under which settings that belong to no business object are kept as meta data
	/// (with the negated class id of their kind as ObjectClassId). TaxRebate: the parameters of the
	/// tax rebate report, which BTReportParams.GetTaxRebateReportParams reads back under object id 217.
	/// </summary>
	public enum DataObjectMetaData
	{
		TaxRebate = 217
	}
}
