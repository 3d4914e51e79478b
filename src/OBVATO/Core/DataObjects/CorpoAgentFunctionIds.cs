/*
 * Integer ids of agent functions; they start at 1, so 0 matches neither.
 */
namespace OBVATO.Core.DataObjects;

public static class CorpoAgentFunctionIds
{
	public const int Agent = 1;
	public const int Attorney = 2;
}
