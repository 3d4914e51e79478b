/*
 * Wraps one actor's invoiced activities in a report row. Each constructor builds an inner _Actor
 * object that keeps the activity list, then passes that object and the same list to
 * RPIAVariationHelper.SetSums, then stores it in Actor. The outer Report* totals are never set by
 * these constructors, so they stay 0 until a caller assigns them.
 */
using System.Collections.Generic;
using System.Linq;
namespace OBVATO.Reporting {
	public class RPIAVariationDetailedActorActivities {

		public RPIAVariationDetailedActorActivities(List<RpInvoicedActivity> activities) {

			// Actor is taken from the first activity, so the list must hold at least one entry; an
			// empty list makes First throw InvalidOperationException.
			var _actor = new RPIAVariationDetailedActorActivity_Actor(activities) { Actor = activities.First().Actor };

			RPIAVariationHelper.SetSums(
				activities, _actor);

			this.Actor = _actor;

		}

		public RPIAVariationDetailedActorActivity_Actor Actor { get; set; }
		public decimal ReportPlanifiedTime { get; set; }
		public decimal ReportEnteredTime { get; set; }
		public decimal ReportEnteredTimeAmount { get; set; }
		public decimal ReportVariation { get; set; }
		public decimal ReportVariationAmount { get; set; }
		public decimal ReportAdjustement { get; set; }
		public decimal ReportAdjustementAmount { get; set; }

	}

	/// <summary>
	/// Implements IRPIAVariationSums so it can be passed to RPIAVariationHelper.SetSums. Activities
	/// keeps a reference to the caller's list, not a copy.
	/// </summary>
	public class RPIAVariationDetailedActorActivity_Actor: IRPIAVariationSums {
		public RPIAVariationDetailedActorActivity_Actor(List<RpInvoicedActivity> activities) {

			this.Activities = activities;
		}
		public RpActor Actor { get; set; }
		public List<RpInvoicedActivity> Activities { get; set; }

		public decimal PlanifiedTime { get; set; }

		public decimal EnteredTime { get; set; }

		public decimal EnteredTimeAmount { get; set; }

		public decimal Variation { get; set; }

		public decimal VariationAmount { get; set; }

		public decimal Adjustement { get; set; }

		public decimal AdjustementAmount { get; set; }
	}

	public class RPIAVariationActorMatter {


		public RPIAVariationActorMatter(string actorName, List<RpInvoicedActivity> activities, bool hasMatterRef = false) {


			// Passes null where the client overload passes clientNumber; otherwise both overloads
			// build and sum the actor the same way.
			var _matter = new RPIAVariationActorMatter_Actor(actorName, activities, hasMatterRef, null) ;

			RPIAVariationHelper.SetSums(
				activities, _matter);

			this.Actor = _matter;
		}

		public RPIAVariationActorMatter(
			string clientActorName, string clientNumber, List<RpInvoicedActivity> activities, bool hasMatterRef = false) {

			var _matter = new RPIAVariationActorMatter_Actor(clientActorName, activities, hasMatterRef, clientNumber);

			RPIAVariationHelper.SetSums(
				activities, _matter);

			this.Actor = _matter;
		}

		/// <summary>
		/// Leaves Actor null, so a caller using this overload must assign Actor before anything
		/// reads through it.
		/// </summary>
		public RPIAVariationActorMatter() {
		}
	

		public RPIAVariationActorMatter_Actor Actor { get; set; }

		public decimal ReportPlanifiedTime { get; set; }

		public decimal ReportEnteredTime { get; set; }

		public decimal ReportEnteredTimeAmount { get; set; }

		public decimal ReportVariation { get; set; }

		public decimal ReportVariationAmount { get; set; }

		public decimal ReportAdjustement { get; set; }

		public decimal ReportAdjustementAmount { get; set; }
	}
}
