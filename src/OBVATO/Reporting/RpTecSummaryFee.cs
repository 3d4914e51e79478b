/*
 * Turns recorded activities into one summary row per actor and fee code, with the summed hours and
 * a rate.
 */
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Reporting {
	public class RpTecSummaryFee {



		/// <summary>
		/// Generates a list of RpTecSummaryFee derived from a list of RpMatterRecordedActivity
		/// </summary>
		public static List<RpTecSummaryFee> BuildSummaryFees(IEnumerable<RpMatterRecordedActivity> activities){

			List<RpTecSummaryFee> _emps = new List<RpTecSummaryFee>();

			// Outlays and zero-hour entries are dropped. The key joins ActorFullName and FeeCode
			// with no separator, and rows come out in key order.
			foreach (var item in activities
				.Where(x => !x.IsOutlay && x.Hour != 0)
				.GroupBy(x => x.ActorFullName + x.FeeCode)
				.OrderBy(x => x.Key)
			) {

				_emps.Add(new RpTecSummaryFee(item));

			}

			return _emps;

		}


		public RpTecSummaryFee(IEnumerable<RpMatterRecordedActivity> activities) {

			var _first = activities.First();

			this.EmployeeName = _first.ActorFullName;
			this.FeeCode = _first.FeeCode;
			this.Hours = activities.Sum(x => x.Hour);
			// Rate comes from the first activity only and may be null.
			this.Rate = _first.FeeRate;

		}

		public string EmployeeName { get; set; }
		public string FeeCode { get; set; }
		public decimal Hours { get; set; }
		public decimal? Rate { get; set; }



	}
}
