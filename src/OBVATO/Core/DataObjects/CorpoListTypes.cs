namespace OBVATO.Core.DataObjects;

/// <summary>
/// Each constant is a list key used as a text lookup, so changing a string breaks the match against
/// the stored key.
/// </summary>
public static class CorpoListTypes
{
	/// <summary>
	/// Se trouvait dans CorpoActor.
	/// Remplace CorpoActor.Type avec la nouvelle relation CorpoActor<->CorpoJob
	/// </summary>
	public const string BoardPosition = "board_position";

	/// <summary>
	/// Librement disponible pour les actors
	/// </summary>
	public const string DirectorPosition = "director_position";

	/// <summary>
	/// Se trouvait dans CorporationInfo.
	/// </summary>
	public const string LegalForm = "corpo_legal_form";

	/// <summary>
	/// Remplace MatterType en Traditionnel (anciennement CorporationState)
	/// </summary>
	public const string LegalSystem = "corpo_legal_system";

	/// <summary>
	/// Given the type of dissolution, they may be additional steps required to complete the dissolution of a
	/// corporation. "End Reason" intends to provide legal courts with a concise description of the reason for
	/// commencing the dissolution procedures.
	/// </summary>
	public const string EndReason = "corpo_end_reason";

	/// <summary>
	/// Se trouvait dans CorporationInfo.
	/// </summary>
	public const string NumberEmployees = "corpo_number_employees";

	/// <summary>
	/// Se trouvait dans ShareCategory.
	/// </summary>
	public const string ShareCategoryType = "corpo_share_types";

	/// <summary>
	/// See also CorporationInfo.CorporationStatus
	/// </summary>
	public const string CorporationStatus = "corporation_status";

	/// <summary>
	/// Used in CorporationInfo
	/// </summary>
	public const string CorporationType = "corporation_type";
}
