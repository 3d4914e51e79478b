/*
 * Holds one enterprise row for display, filled either field by field from a search result or from
 * a full profile.
 */
using System;
using OBVATO.SYRANOR;

namespace OBVATO.REQ
{
	public class REQEnterpriseInfo
	{
		public REQEnterpriseInfo()
		{
		}

		public REQEnterpriseInfo(REQEnterpriseInfoProfile profile)
		{
			// Rows built from a profile take order 1 and copy only NEQ and Name, leaving the other
			// fields null.
			REQOrder = 1;
			NEQ = profile.NEQNumber;
			Name = profile.CorporateName.Name;
		}

		public int REQOrder { get; set; }

		public string NEQ { get; set; }

		public string Name { get; set; }

		public string Address { get; set; }

		public string Status { get; set; }

		public Nullable<DateTime> LastChange { get; set; }

		public string NameStatus { get; set; }

		public Nullable<DateTime> InitialDate { get; set; }

		public Nullable<DateTime> FinalDate { get; set; }
	}
}
