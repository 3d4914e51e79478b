/*
 * Names string list attributes: type, name, and the system-only and sub-list flags.
 */
using System;
using OBVATO.Core.DataAccess;

namespace OBVATO.Core.DataObjects
{
	public enum StringListAttributes
	{
		Type,
		Name,
		IsSystemOnly,
		HasSubStringList,
	}
}
