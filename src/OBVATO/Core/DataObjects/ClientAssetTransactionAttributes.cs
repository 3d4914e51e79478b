using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects;

/// <summary>
/// The members after the relational marker come after the stored fields, so new stored fields must
/// not be inserted among them.
/// </summary>
public enum ClientAssetTransactionAttributes
{
	ClientAssetId,
	Date,
	Type,
	FromActorId,
	ToActorId,
	AssetLocation,

	//relational
	ReceiptNumber,
	ToName,
	FromName
}

/// <summary>
/// Values are positional: TakingPossession is 0 and RemissionOfPossesion is 1.
/// </summary>
public enum ClientAssetTransactionType
{
	/// <summary>
	/// The description is looked up by this resource name in CoreStrings.
	/// </summary>
	[LocalizableDescriptionAttribute(nameof(CoreCommunicationsStrings.ClientAssetTakingPossession), typeof(CoreStrings))]
	TakingPossession,
	[LocalizableDescriptionAttribute(nameof(CoreCommunicationsStrings.ClientAssetRemissionOfPossesion), typeof(CoreStrings))]
	RemissionOfPossesion,
	// Other names callers give the same values: an Out is taken into the firm's keeping, a Return
	// gives it back to the client.
	[LocalizableDescriptionAttribute(nameof(CoreCommunicationsStrings.ClientAssetTakingPossession), typeof(CoreStrings))]
	Out = TakingPossession,
	[LocalizableDescriptionAttribute(nameof(CoreCommunicationsStrings.ClientAssetRemissionOfPossesion), typeof(CoreStrings))]
	Return = RemissionOfPossesion,
}
