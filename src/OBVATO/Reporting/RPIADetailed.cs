/*
 * Builds a detailed report tree from a list of RpInvoicedActivity rows: the report holds one actor
 * node, whose Matters list gets a single matter node, all built from the same full list. At each
 * level a flag chooses between two paths: take the first row's actor or matter and pass the node
 * to RPIADetailedHelper.SetSums, or leave a null key.
 */
using System.Collections.Generic;
using System.Linq;
using OBVATO.SYRANOR;

namespace OBVATO.Reporting
{
    public class RPIADetailed : RPIADetailedBase
    {
        public RPIADetailed(List<RpInvoicedActivity> activities, bool hasActorRef = false, bool hasMatterRef = false, bool hasCodeRef = false) : base(hasActorRef, hasMatterRef, hasCodeRef)
        {
            // Without an actor reference no SetSums call is made, so the actor node's Sum fields
            // keep zero.
            if (!hasActorRef)
            {
                Actor = new InvoicedActivityDetailed_Actor(activities, HasMatterRef, HasCodeRef) { Actor = null};
            }
            else
            {
                // First() throws InvalidOperationException on an empty list, and only the first
                // row's actor is used.
                var actor = new InvoicedActivityDetailed_Actor(activities, HasMatterRef, HasCodeRef) {Actor = activities.First().Actor};
                RPIADetailedHelper.SetSums(activities, actor);
                this.Actor = actor;
            }
        }
        public RPIADetailed() : base(false, false, false)
        {
        }
        public InvoicedActivityDetailed_Actor Actor { get; set; }
        public decimal ReportSumTime { get; set; }
        public decimal ReportSumOutlay { get; set; }
        public decimal ReportSumHonoraire { get; set; }
    }
    public class InvoicedActivityDetailed_Actor : RPIADetailedBase, RPIADetailedSums
    {
        public InvoicedActivityDetailed_Actor(List<RpInvoicedActivity> activities, bool hasMatterRef = false, bool hasCodeRef = false) : base(false, hasMatterRef, hasCodeRef)
        {
            if (Matters == null) Matters = new List<InvoicedActivityDetailed_Matter>();

            if (!HasMatterRef)
            {
                Matters.Add(new InvoicedActivityDetailed_Matter(activities, HasCodeRef) { Matter = null});
            }
            else
            {
                // The same rule applies one level down for the matter node.
                var matter = new InvoicedActivityDetailed_Matter(activities, HasCodeRef) { Matter = activities.First().Matter };
                RPIADetailedHelper.SetSums(activities, matter);
                Matters.Add(matter);
            }
        }
        public InvoicedActivityDetailed_Actor() : base(false, false, false)
        {
        }

        public RpActor Actor { get; set; }
        public decimal SumTime { get; set; }
        public decimal SumOutlay { get; set; }
        public decimal SumHonoraire { get; set; }
        public List<InvoicedActivityDetailed_Matter> Matters { get; set; }
    }
}
