using System;

namespace OBVATO.Core.DataObjects
{
	/// <summary>
	/// UserLoginId is obsolete. New code uses ActorId.
	/// </summary>
	public enum StenographyAttributes
	{
		Code,
		DefinitionId,
		[Obsolete("Use ActorId instead.")]
		UserLoginId,
		ActorId,
	}
}
