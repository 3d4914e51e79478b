namespace OBVATO.Core.DataObjects;

/// <summary>
/// This static class is to be deprecated as
/// BoardPosition list by system ids is user-editable.
/// </summary>
[System.Obsolete("This class is deprecated. Use CorpoActorTitleAndFunctionIds instead.")]
public static class DirectorPositionSystemIds
{
	/// <summary>
	/// These ids start at 0 with Chairman.
	/// </summary>
	public const int Chairman = 0;
	public const int ViceChairman = 1;
	public const int Secretary = 2;
	public const int PrincipalDirector = 3;
}
