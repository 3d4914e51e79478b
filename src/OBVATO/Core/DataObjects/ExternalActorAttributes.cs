namespace OBVATO.Core.DataObjects;

public enum ExternalActorAttributes
{
	ExternalId,
	Source,
	ActorId,
	ActorName,
	MetaData,
	/// <summary>
	/// Changing SearchString does not update the search index.
	/// </summary>
	SearchString		//for now search index is not updated important note uppon change
}
