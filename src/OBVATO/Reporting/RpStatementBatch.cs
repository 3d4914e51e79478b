/*
 * Holds a batch's statement date, transaction date limit and day count alongside its per-matter
 * statements. The constructor starts the list empty rather than null.
 */
using System;
using System.Collections.Generic;

namespace OBVATO.Reporting
{
	public class RpStatementBatch
    #region Constructors

	{
		public RpStatementBatch()
		{
			Statements = new List<RpMatterStatementBatch>();
		}
		#endregion
        
        public DateTime? StatementDate { get; set; } 
		public DateTime? TransDateLimit { get; set; } 
		public int? DaysToConsiderBefore { get; set; } 
		public List<RpMatterStatementBatch> Statements { get; set; }        
	}
}
