namespace OBVATO.Core.DataObjects
{
	/// <summary>
	/// Type takes its values from FinancialTemplateType.
	/// </summary>
	public enum FinancialTemplateAttributes
	{
		Type,
		Name,
		Description,
		Definition,
		// Another name callers give the same value.
		FinancialTemplateType = Type,
	}
}
