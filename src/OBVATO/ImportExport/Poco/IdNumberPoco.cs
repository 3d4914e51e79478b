/*
 * Holds a described number with an optional, unvalidated start and end.
 */
using System;

namespace OBVATO.ImportExport.Poco
{
	public class IdNumberPoco
	{
		public string Description { get; set; }
		public string Number { get; set; }
		public DateTime? Start { get; set; }
		public DateTime? End { get; set; }
	}
}
