namespace OBVATO.Core.DataObjects
{
	/// <summary>
	/// NumberOfDecimal sets how many digits the currency carries after the point.
	/// </summary>
	public enum CurrencyAttributes
	{
		IsoCode,
		Name,
		Symbol,
		NumberOfDecimal,
		ChangeRate,
		Active,
		/// <summary>The name callers filter the active currencies by (same column as Active).</summary>
		IsActive = Active,
	}
}
