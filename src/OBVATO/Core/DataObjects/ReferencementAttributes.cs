/*
 * Names referencement attributes: the actor and object identity are mandatory, and the parent and
 * incentive are optional.
 */
using OBVATO.Core.DataAccess;

namespace OBVATO.Core.DataObjects
{
	public enum ReferencementAttributes
	{
		// mandatory
		ActorId,
		ObjectClassId,
		ObjectId,

		// optional -> null
		ParentId,
		IncentiveMode,
		IncentiveValue,

	}
}
