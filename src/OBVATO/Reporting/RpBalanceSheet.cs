/*
 * Holds the three sections of a balance sheet, assets, liabilities and equity, each as a list of
 * grouped GL account rows. The constructor starts all three lists empty, so callers can add to
 * them without null checks.
 */
#region Using

using System.Collections.Generic;

using OBVATO.Utilities.Extensions;

#endregion

namespace OBVATO.Reporting
{
	public class RpBalanceSheet
	{
		#region Constructor

		/// <summary>
		/// Initializes a new instance of the RpBalanceSheet class.
		/// </summary>
		public RpBalanceSheet()
		{
			Asset = new List< RpGLAccountGrouped >();
			Liability = new List< RpGLAccountGrouped >();
			Equity = new List< RpGLAccountGrouped >();
		}

		#endregion

		#region Properties

		public List< RpGLAccountGrouped > Asset { get; set; }
		public List< RpGLAccountGrouped > Liability { get; set; }
		public List< RpGLAccountGrouped > Equity { get; set; }

		#endregion
	}
}
