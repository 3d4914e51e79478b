/*
 * Lists the external mandates whose open date or close date falls within the report period,
 * optionally limited to chosen matters. FetchData first fills in a missing end date. It then
 * builds an open-date range and a close-date range, joins them with OR, combines them with the
 * matter filter, and fetches only the ids. It then loads the mandates in chunks by id and wraps
 * each one in RpExternalMandate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Threading;
using OBVATO.Core.Types;
using OBVATO.Core.Filter;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Helpers;

namespace OBVATO.Reporting.Builder
{
    /// <summary>
    /// ExternalMandateOpenCloseReport class
    /// </summary>
    public class ExternalMandateOpenCloseReport : BaseReport, IReportBuilder
    {
        #region Constructors

        /// <summary>
        /// Constructor of ExternalMandateOpenCloseReport <see cref="ExternalMandateOpenCloseReport">ExternalMandateOpenCloseReport</see>
        /// </summary>
        /// <param name="context">current context</param>
        public ExternalMandateOpenCloseReport(Context context) : this(context, null)
        { }

        /// <summary>
        /// Constructor of ExternalMandateOpenCloseReport <see cref="ExternalMandateOpenCloseReport">ExternalMandateOpenCloseReport</see>
        /// </summary>
        /// <param name="context">current context</param>
        /// <param name="ids">matter ids</param>
        public ExternalMandateOpenCloseReport(Context context, IEnumerable<int> ids)
            : base(context)
        {
            // A null ids argument leaves MatterIds unset, so the matter filter is skipped later.
            if (ids != null)
                MatterIds = ids.ToArray();
            Title = "Liste de mandats externes ouverts ou fermés durant une période";
            SubTitle = "";
        }
        #endregion

        #region IReportBuilder Members
        /// <summary>
        /// <see cref="IReportBuilder.GetReportSystemId"/>
        /// </summary>
        public override int GetReportSystemId()
        {
            return 50;
        }
        /// <summary>
        /// <see cref="IReportBuilder.GetAvailableParams"/>
        /// </summary>
        public override ReportBuilderParams GetAvailableParams()
        {
            // This adds the end date to whatever parameters BaseReport already offers.
            return base.GetAvailableParams() | ReportBuilderParams.DateEnd;
        }
        /// <summary>
        /// <see cref="IReportBuilder.FetchData"/>
        /// </summary>
        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            //Define the results
            var mandates = new List<RpExternalMandate>();
            //Adjust dates
            Dates.End = (Dates.End ?? DateTime.Now);
            //Update subtitle according to parameters
            SubTitle = GetDatesString();
            Criteria praMandateCriteria = new Criteria();
            Criteria filterMandateByOpenDates = new Criteria();
            Criteria filterMandateByCloseDates = new Criteria();
            Criteria filterMandateByCloseDateOrNoOpenDates = new Criteria();
            if (MatterIds != null && MatterIds.Length > 0)
                praMandateCriteria.Add(new Criterion(MatterEntity.ExternalMandate, ExternalMandateAttributes.MatterId, MatterIds) { Operator = Criterion.Operators.In });
            #region Criterion filters

            //Filter by open date
            if (Dates.Start.HasValue)
            {
                // Without a start date, neither range has a lower bound.
                filterMandateByOpenDates.Add(new Criterion(MatterEntity.ExternalMandate, LifetimeAttributes.OpenDate, Dates.Start.Value) { Operator = Criterion.Operators.GreaterThanOrEqual });
                filterMandateByCloseDateOrNoOpenDates.Add(new Criterion(MatterEntity.ExternalMandate, LifetimeAttributes.CloseDate, Dates.Start.Value) { Operator = Criterion.Operators.GreaterThanOrEqual });
            }
            // The open-date range is inclusive at both ends: OpenDate from Start up to End.
            filterMandateByOpenDates.Add(new Criterion(MatterEntity.ExternalMandate, LifetimeAttributes.OpenDate, Dates.End) { Operator = Criterion.Operators.LessThanOrEqual });
            //Filter by close show date
            filterMandateByCloseDateOrNoOpenDates.Add(new Criterion(MatterEntity.ExternalMandate, LifetimeAttributes.CloseDate, Dates.End.Value.AddDays(1)) { Operator = Criterion.Operators.LessThan });           

            #endregion

            var mandateIDsCrit = new Criteria();
            mandateIDsCrit.Add(filterMandateByOpenDates);
            // A mandate qualifies if either range matches, for example one opened before Start but
            // closed inside the period.
            mandateIDsCrit.Add(filterMandateByCloseDateOrNoOpenDates, Criteria.LogicalOperartors.Or);

            Criteria criteria = new Criteria();
            criteria.Add(praMandateCriteria);
            criteria.Add(mandateIDsCrit);

            var mandateCollection = new ExternalMandateCollection(Context);
            // Only ids are queried first; the full mandates are loaded afterwards in the chunks
            // below.
            List<int> mandateIDs = mandateCollection.GetIds(null, criteria);

            // Each chunk becomes a single In query on Id, rather than one query covering every id
            // at once.
            foreach (var idChunk in mandateIDs.Partition(500))
            {
                praMandateCriteria = new Criteria();
                praMandateCriteria.Add(new Criterion(MatterEntity.ExternalMandate, StandardAttributes.Id, idChunk.ToArray()) { Operator = Criterion.Operators.In });

                mandateCollection = new ExternalMandateCollection(Context);
                // A new collection is used for each chunk, and every mandate in it is added to the
                // result.
                mandateCollection.Load(praMandateCriteria, 0);
                foreach (var mandate in mandateCollection)
                {
                    mandates.Add(new RpExternalMandate(mandate));
                }
            }

            return mandates;
        }
        /// <summary>
        /// <see cref="IReportBuilder.GetCount"/>
        /// </summary>
        public override long GetCount()
        {
            // This returns 0 regardless of the data.
            return 0;
        }

        public override string DataName
        {
            get
            {
                return "Mandates";
            }
        }
        #endregion
    }
}
