/*
 * Names tax rate attributes: the tax, CompoundToId, the rate, the type and the value.
 */
using System;

namespace OBVATO.Core.DataObjects
{
	public enum TaxRateAttributes
	{
		TaxId,
		CompoundToId,
		Rate,
		Type,
		Value,
	}
}
