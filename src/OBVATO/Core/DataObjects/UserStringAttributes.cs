using System;
using OBVATO.Core.DataAccess;

namespace OBVATO.Core.DataObjects
{
	/// <summary>
	/// A user string is keyed by type, string id and language.
	/// </summary>
	public enum UserStringAttributes
	{
		Type,
		StringId,
		Value,
		Language,

		// Other names callers give the same columns: the list (type) of the string, its id in the
		// list and its text.
		Key = Type, Parent = Type, ParentId = Type, SystemId = StringId, Text = Value, Name = Value,
	}
}
