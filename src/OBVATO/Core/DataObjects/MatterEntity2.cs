/*
 * Declares one matter entity, FeeImposition, whose value is 0.
 */
namespace OBVATO.Core.DataObjects
{
	public enum MatterEntity2 : int
	{
		FeeImposition
	}
}
