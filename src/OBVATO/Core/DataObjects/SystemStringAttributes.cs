/*
 * Names system string attributes: the type, string and system ids, the value and the language.
 */
using System;
using OBVATO.Core.DataAccess;

namespace OBVATO.Core.DataObjects
{
	public enum SystemStringAttributes
	{
		Type,
		StringId,
		SystemId,
		Value,
		Language,
	}
}
