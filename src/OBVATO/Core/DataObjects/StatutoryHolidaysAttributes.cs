/*
 * Names the attributes of a statutory holidays set, including whether it includes weekends.
 */
using System;
using OBVATO.Core.DataAccess;

namespace OBVATO.Core.DataObjects
{
	public enum StatutoryHolidaysAttributes
	{
		Name,
		SystemId,
		Version,
		IncludeWeekends
	}
}
