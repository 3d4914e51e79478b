/*
 * Names a sequence's attributes: its definition, a discriminator and the current value.
 */
using OBVATO.Core.DataAccess;

namespace OBVATO.Core.DataObjects
{
	public enum SequenceAttributes
	{
		DefinitionId,
		Discriminator,
		CurrentValue,
	}
}
