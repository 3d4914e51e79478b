/*
 * Builds a report from JSON rows stored as ExternalReportData for the current template. FetchData
 * counts the matching records and reads them in pages of 1000, sorted by Id. It parses each
 * ReportData string into a JObject and returns them as an array under the key
 * "ExternalDataReport". AssignReportData caches that result as a DataSet, registers it on the
 * StiReport and relaxes DateTime column types. GetCount builds an equivalent filter to count the
 * rows.
 */
using System;
using System.Collections.Generic;
using OBVATO.Core.Types;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.DocGenerator.BusinessTools;
using Stimulsoft.Report;
using Stimulsoft.Report.Dictionary;
using System.Collections;
using OBVATO.Core.Filter;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using OBVATO.Reporting.Resources;
using System.Data;
using System.Threading;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Helpers;

namespace OBVATO.Reporting.Builder
{
    /// <summary>
    /// ExternalDataReport class
    /// </summary>
    public class ExternalDataReport : BaseReport, IReportBuilder
    {
        #region Constructors

        /// <summary>
        /// Constructor of ExternalDataReport <see cref="ExternalDataReport">ExternalDataReport</see>
        /// </summary>
        /// <param name="context">current context</param>
        public ExternalDataReport(Context context) : this(context, null)
        { }

        /// <summary>
        /// Constructor of ExternalDataReport <see cref="ExternalDataReport">ExternalDataReport</see>
        /// </summary>
        /// <param name="context">current context</param>
        /// <param name="ids">ids</param>
        public ExternalDataReport(Context context, IEnumerable<int> ids)
            : base(context)
        {
        }
        #endregion

        #region IReportBuilder Members
        /// <summary>
        /// <see cref="IReportBuilder.GetReportSystemId"/>
        /// </summary>
        public override int GetReportSystemId()
        {
            return 9999;
        }
        /// <summary>
        /// <see cref="IReportBuilder.AssignReportData"/>
        /// </summary>
        public override void AssignReportData(StiReport report, IJCProgress progress = null, CancellationToken? cancellationToken = null, bool forced = false)
        {
            // The fetched data is kept in m_data and reused across calls. It is fetched again only
            // when forced is set or nothing has been cached yet. The JObject is serialized and
            // read back by Json.NET as a DataSet, so each top-level array becomes a table named
            // after its key.
            if (forced || m_data == null)
                m_data = JsonConvert.DeserializeObject<DataSet>(((JObject)FetchData(progress, cancellationToken)).ToString());
 
            report.RegData(m_data);
            // Synchronize builds the dictionary columns from the registered data, so the type
            // change below must follow it.
            report.Dictionary.Synchronize();
            //Si la respuesta vienes null, la propiedad type de cada columna debe ser nulleable para que el reporte se pueda generar.
            foreach (StiDataSource item in report.DataSources)
            {
                foreach (StiDataColumn column in item.Columns)
                {
                    // Only exact DateTime columns are switched to the nullable type; other types
                    // are left unchanged.
                    if (column.Type == typeof(DateTime))
                        column.Type = typeof(DateTime?);
                }
            }
        }
        /// <summary>
        /// <see cref="IReportBuilder.FetchData"/>
        /// </summary>
        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            // When there is no template, or its Name is null, the title falls back to
            // "ExternalDataReport".
            Title = TemplateRef != null && TemplateRef.Name != null ? TemplateRef.Name.Value : "ExternalDataReport";

            if (progress != null)
            {
                progress.Reset(JCReportingStrings.TxtGeneratingReport);
                progress.IncrementValue(null, Title);
            }

            JObject result = new JObject();
            JArray externalReportData = new JArray();

            Criteria reportFilter = new Criteria();
            // Only records belonging to the current TemplateId are selected.
            reportFilter.Add(new Criterion(DocGeneratorEntity.ExternalReportData, ExternalReportDataAttributes.ReportTemplateId, TemplateId) { Operator = Criterion.Operators.Equals });

            Criteria reportFilterUser = new Criteria();

            UserLogin currentUser = Context.GetCurrentUserLogin();
            // The user clause is a group of OR terms: records whose CreatedBy differs from the
            // current user name, or whose CreatedBy is null. With no logged-in user, only the null
            // term is added.
            if (currentUser != null)
                reportFilterUser.Add(new Criterion(DocGeneratorEntity.ExternalReportData, TrackingAttributes.CreatedBy, currentUser.UserName) { Operator = Criterion.Operators.Different }, Criteria.LogicalOperartors.Or);
            reportFilterUser.Add(new Criterion(DocGeneratorEntity.ExternalReportData, TrackingAttributes.CreatedBy, null) { Operator = Criterion.Operators.IsNull }, Criteria.LogicalOperartors.Or);

            reportFilter.Add(reportFilterUser);

            ExternalReportDataCollection reportDataCollection = new ExternalReportDataCollection(Context);
            // The count sets the progress maximum and tells Paginate how many rows to expect.
            long totalSize = reportDataCollection.QueryCount(reportFilter);

            if (progress != null)
            {
                progress.Maximum = totalSize;
                progress.Value = 0;
            }

            // Paginate calls the delegate with offset and limit windows of 1000. Each page uses a
            // new collection so that loads do not accumulate.
            IEnumerable<ExternalReportData> source = EnumerableHelper.Paginate<ExternalReportData>(totalSize, delegate (uint offset, uint limit)
            {
                reportDataCollection = new ExternalReportDataCollection(Context);

                // Ordering by Id ascending gives each offset and limit window a fixed position, so
                // consecutive pages neither repeat rows nor skip them.
                reportDataCollection.SortDescriptor.Add(DocGeneratorEntity.ExternalReportData, StandardAttributes.Id, SortOrder.Ascending);

                reportDataCollection.Load(reportFilter, offset, limit);

                return reportDataCollection;
            }, 1000);

            foreach (ExternalReportData item in source)
            {
                // Each ReportData must hold a JSON object; JObject.Parse throws on anything else,
                // which aborts the whole fetch.
                externalReportData.Add(JObject.Parse(item.ReportData));

                if (progress != null)
                {
                    progress.Value++;
                }

                // On cancellation the loop stops, and the rows gathered so far are still returned
                // as the result.
                if (cancellationToken != null && cancellationToken.Value.IsCancellationRequested)
                {
                    break;
                }
            }
            // This key must equal DataName, since it becomes the table name in the DataSet.
            result.Add("ExternalDataReport", externalReportData);

            return result;
        }
        /// <summary>
        /// <see cref="IReportBuilder.GetCount"/>
        /// </summary>
        public override long GetCount()
        {
            Criteria reportFilter = new Criteria();
            reportFilter.Add(new Criterion(DocGeneratorEntity.ExternalReportData, ExternalReportDataAttributes.ReportTemplateId, TemplateId) { Operator = Criterion.Operators.Equals });

            Criteria reportFilterUser = new Criteria();

            UserLogin currentUser = Context.GetCurrentUserLogin();
            // This filter uses NotIn with a one-element array, where FetchData uses Different on
            // the user name.
            if (currentUser != null)
                reportFilterUser.Add(new Criterion(DocGeneratorEntity.ExternalReportData, TrackingAttributes.CreatedBy, new string [] { currentUser.UserName }) { Operator = Criterion.Operators.NotIn }, Criteria.LogicalOperartors.Or);
            reportFilterUser.Add(new Criterion(DocGeneratorEntity.ExternalReportData, TrackingAttributes.CreatedBy, null) { Operator = Criterion.Operators.IsNull }, Criteria.LogicalOperartors.Or);

            reportFilter.Add(reportFilterUser);

            ExternalReportDataCollection reportDataCollection = new ExternalReportDataCollection(Context);
            return reportDataCollection.QueryCount(reportFilter);
        }

        public override string DataName
        {
            get
            {
                // This matches the key under which FetchData stores the rows.
                return "ExternalDataReport";
            }
        }
        #endregion
    }
}
