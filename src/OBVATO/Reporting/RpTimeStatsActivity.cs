/*
 * Condenses an Activity into the fields RpTimeStats reads: matter, id, code, description, state,
 * invoice flags and tax flags. The tax flags come from the definition's tax group for the matter's
 * tax division. The id-based constructor loads the activity first. The CreateWithCache overloads
 * return an instance held in JCCache under a key built from the type, the id and the context.
 */
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using System;
using System.Linq;

namespace OBVATO.Reporting
{
    public class RpTimeStatsActivity
    {
        public RpTimeStatsActivity(Activity activity)
        {
            // A null activity leaves every field at its default. RpTimeStats passes null and then
            // fills the fields itself, and the id constructor lands here when its load returns
            // null.
            if (activity == null) return;

            MatterId = activity.MatterId;
            ActivityId = activity.Id;
            ActivityCode = activity.Definition.Code;
            ActivityDescription = activity.Description;
            // Empty text when the activity has no state.
            ActivityState = activity.ActivityState != null ? activity.ActivityState.Value.ToString() : "";
            Invoiced = activity.InvoiceId > 0;
            Invoicable = activity.Definition.IsFacturable;
            Taxable = activity.Definition.IsTaxable;

            // The GST and PST flags are set only for a taxable definition whose tax group exists
            // and is not the no-tax group; otherwise both stay false.
            if (activity.Definition.IsTaxable)
            {
                TaxGroup tg = BTTax.GetTaxGroup(activity.Definition.TaxGroupType, BTTax.GetTaxDivision(activity.Context, activity.Matter), activity.Context);

                if (tg != null && tg.Type.SystemId != OBVATO.Classes.TaxGroupTypeId.NoTax)
                {
                    // Both flags can be true: a group holding one GST or HST tax and one other tax
                    // sets both.
                    TaxableGST = tg.Taxes.Any(x => BTTax.IsGSTOrHST(x.Tax.SystemId));
                    TaxablePST = tg.Taxes.Any(x => !BTTax.IsGSTOrHST(x.Tax.SystemId));
                }
            }
        }

        internal int MatterId { get; set; }
        public int ActivityId { get; set; }
        public string ActivityCode { get; set; }
        public string ActivityDescription { get; set; }
        public string ActivityState { get; set; }
        public bool Invoiced { get; set; }
        public bool Invoicable { get; set; }
        public bool Taxable { get; set; }
        public bool TaxablePST { get; set; }
        public bool TaxableGST { get; set; }

        /// <summary>
        /// Loads the activity by id through ActivityCreator, then runs the main constructor on the
        /// result.
        /// </summary>
        public RpTimeStatsActivity(int id, Context context) : this(OBVATO.Utilities.Singleton<ActivityCreator>.Instance.Create(id, context)) { }

        public static RpTimeStatsActivity CreateWithCache(Activity data)
        {
            var key = OBVATO.Utilities.Singleton<JCCache>.Instance.ComputeKey(typeof(RpTimeStatsActivity), data.Id.ToString(), data.Context);
            // The lambda builds the instance from data when the cache calls it; the value 5.0 is
            // passed to the cache unchanged.
            return OBVATO.Utilities.Singleton<JCCache>.Instance.AddOrGetExisting(key, 5.0, () => { return new RpTimeStatsActivity(data); });
        }

        public static RpTimeStatsActivity CreateWithCache(int id, Context context)
        {
            var key = OBVATO.Utilities.Singleton<JCCache>.Instance.ComputeKey(typeof(RpTimeStatsActivity), id.ToString(), context);
            // Here the lambda uses the id constructor, which loads the activity through
            // ActivityCreator.
            return OBVATO.Utilities.Singleton<JCCache>.Instance.AddOrGetExisting(key, 5.0, () => { return new RpTimeStatsActivity(id, context); });
        }
    }
}
