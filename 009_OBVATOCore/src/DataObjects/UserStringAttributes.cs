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
	}
}
