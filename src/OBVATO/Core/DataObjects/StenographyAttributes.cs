using System;

namespace OBVATO.Core.DataObjects
{
	/// <summary>
	/// UserLoginId is obsolete. New code uses ActorId.
	/// </summary>
	public enum StenographyAttributes
	{
		Code,
		DefinitionId,
		[Obsolete("Use ActorId instead.")]
		UserLoginId,
		ActorId,

		// Not stored (no column): the import (OBVATO.ImportExport.StenoImporter) leaves it out of its copies, so
		// naming it there copies exactly what the other attributes hold.
		StenographyLedgerSumTotal,

		// Column status (business 1.63). Only the entries that hold one are offered to pick from
		// (OBVATO.Business.UI.EmployeeHelper.SelectStenographyItems).
		Status,
	}
}
