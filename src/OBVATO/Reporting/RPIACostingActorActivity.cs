/*
 * Builds the per-actor record for a costing report that shows a single activity line under the
 * actor. The outer constructor creates the actor record and copies the actor from the first
 * activity. It then has RPIACostingHelper.SetSums compute the totals over the whole list, so the
 * totals can cover more activities than the one line listed.
 */
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Reporting
{
    public class RPIACostingActorActivity
    {
        public RPIACostingActorActivity(List<RpInvoicedActivity> activities)
        {
            RPIACostingActorActivity_Actor actor = new RPIACostingActorActivity_Actor(activities);
            // An empty list makes First throw InvalidOperationException, so callers must pass at
            // least one activity.
            actor.Actor = activities.First().Actor;
            RPIACostingHelper.SetSums(activities, actor);

            Actor = actor;
        }

        public RPIACostingActorActivity_Actor Actor { get; set; }
        public decimal ReportTimeNonFacturable { get; set; }
        public decimal ReportTimeFacturable { get; set; }
        public decimal ReportTotalTime { get; set; }
        public decimal ReportCostingTimeNonFacturable { get; set; }
        public decimal ReportCostingTimeFacturable { get; set; }
        public decimal ReportCostingHonoraire { get; set; }
        public decimal ReportSellerFacturable { get; set; }
        public decimal ReportProfitMargin { get; set; }
    }
    public class RPIACostingActorActivity_Actor : IRPIACostingSums
    {
        public RPIACostingActorActivity_Actor(List<RpInvoicedActivity> activities)
        {
            // Only the first activity is wrapped into Activity, so the list holds exactly one
            // entry after construction. The totals that SetSums sets later span every activity
            // passed in.
            Activity = new List<RPIACostingActorActivity_Activity>();
            RPIACostingActorActivity_Activity subData = new RPIACostingActorActivity_Activity()
            {
                Activity = activities.First()
            };
            Activity.Add(subData);
        }
        public RpActor Actor { get; set; }
        public List<RPIACostingActorActivity_Activity> Activity { get; set; }
        public decimal TimeNonFacturable { get; set; }
        public decimal TimeFacturable { get; set; }
        public decimal TotalTime { get; set; }
        public decimal CostingTimeNonFacturable { get; set; }
        public decimal CostingTimeFacturable { get; set; }
        public decimal CostingHonoraire { get; set; }
        public decimal SellerFacturable { get; set; }
        public decimal ProfitMargin { get; set; }
    }
    public class RPIACostingActorActivity_Activity
    {
        public RPIACostingActorActivity_Activity()
        {
        }
        public RpInvoicedActivity Activity { get; set; }
    }
}
