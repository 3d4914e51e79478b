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
		/// <summary>The name the office screen filters the offered currencies by (same column as Active).</summary>
		Local = Active,
		/// <summary>Left out of the copy when currencies are imported; no column stores it.</summary>
		RateAuditTrail = 6,
	}
}
