/*
 * Names the two attributes of a schema version record: its name and its version.
 */
using System;

namespace OBVATO.Core.DataObjects
{
	public enum SchemaVersionAttributes
	{
		Name,
		Version
	}
}
