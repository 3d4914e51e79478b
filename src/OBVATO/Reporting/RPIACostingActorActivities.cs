/*
 * Wraps one actor's invoiced activities with their totals for a costing report. The constructor
 * builds the inner actor record and takes the actor from the first activity.
 * RPIACostingHelper.SetSums then fills the time, cost, billed-amount and margin totals on that
 * record, and the outer object exposes it through Actor.
 */
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Reporting
{
    public class RPIACostingActorActivities
    {
        public RPIACostingActorActivities(List<RpInvoicedActivity> activities)
        {
            RPIACostingActorActivities_Actor actor = new RPIACostingActorActivities_Actor(activities);
            // The list must not be empty, since First throws InvalidOperationException on an empty
            // list. Only the first activity supplies the actor; the others are summed, but their
            // actor is not compared.
            actor.Actor = activities.First().Actor;
            RPIACostingHelper.SetSums(activities, actor);

            Actor = actor;
        }

        public RPIACostingActorActivities_Actor Actor { get; set; }
        public decimal ReportTimeNonFacturable { get; set; }
        public decimal ReportTimeFacturable { get; set; }
        public decimal ReportTotalTime { get; set; }
        public decimal ReportCostingTimeNonFacturable { get; set; }
        public decimal ReportCostingTimeFacturable { get; set; }
        public decimal ReportCostingHonoraire { get; set; }
        public decimal ReportSellerFacturable { get; set; }
        public decimal ReportProfitMargin { get; set; }
    }
    public class RPIACostingActorActivities_Actor : IRPIACostingSums
    {
        public RPIACostingActorActivities_Actor(List<RpInvoicedActivity> activities)
        {
            Activities = activities;
        }
        public RpActor Actor { get; set; }
        public List<RpInvoicedActivity> Activities { get; set; }
        public decimal TimeNonFacturable { get; set; }
        public decimal TimeFacturable { get; set; }
        public decimal TotalTime { get; set; }
        public decimal CostingTimeNonFacturable { get; set; }
        public decimal CostingTimeFacturable { get; set; }
        public decimal CostingHonoraire { get; set; }
        public decimal SellerFacturable { get; set; }
        public decimal ProfitMargin { get; set; }
    }
}
