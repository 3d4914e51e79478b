/*
 * Pairs a list of per-matter aging rows with a list of interval labels.
 */
using System.Collections.Generic;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Reporting
{
	public class RpARMatterAging
	{
		public List<RpARMatterAgingItem> AgingItems { get; set; }
		public List<string> Intervals { get; set; }
	}
}
