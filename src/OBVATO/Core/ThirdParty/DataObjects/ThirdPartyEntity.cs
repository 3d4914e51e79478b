namespace OBVATO.Core.ThirdParty.DataObjects
{
	/// <summary>
	/// ThirdPartyData is the entity behind the index rebuild and the report lookup.
	/// </summary>
	public enum ThirdPartyEntity
	{
		RENBEDORRequest = 0,
		RENBEDORIncorporation = 1,
		SYRANORIncorporation = 2,
		ThirdPartyData = 3,
	}

	/// <summary>
	/// ObjectData holds the payload the report check casts to AsyncReportMetadata.
	/// </summary>
	public enum ThirdPartyDataAttributes
	{
		ObjectData = 0,
		Type = 1,
		MatterId = 2,
		// The class of the data object, under the names the other parts use.
		TypeId = Type,
		Classification = Type,
	}
}
