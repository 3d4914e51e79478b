namespace OBVATO.Core.DataObjects;

/// <summary>
/// Links an actor to a corporation with a title and a function.
/// </summary>
public enum CorpoActorAttributes
{
	CorporationId,
	ActorId,
	TitleId,
	FunctionId,
	// Other names callers give the same values.
	Corporation = CorporationId,
	Title = TitleId,
}
