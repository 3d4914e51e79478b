/*
 * Declares what a report builder offers for Stimulsoft reports. It identifies the report by system
 * ids and picks a template by id, reference or file name. It fetches data and assigns it to an
 * StiReport. The same data can be counted, turned into a DataSet or written to a JSON file, or
 * saved through an IReportDBService. Parameters carry dates and arrays of matter, info bureau and
 * actor ids.
 */
using System.Collections.Generic;
using System.Data;
using System.Threading;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Interface;
using OBVATO.Core.Types;
using Stimulsoft.Report;


namespace OBVATO.Reporting
{
    public interface IReportBuilder
    {

        void InitCompiledReport(StiReport report);
        int GetReportSystemId();
        int GetParentSystemId();
        int GetReportViewSystemId(int viewType);
        ReportDataOutputType GetReportDataOutputType();
        IList<string> AvailableTemplateFiles { get; }
        IList<ReportTemplate> AvailableTemplates { get; }
        int? TemplateId { get; set; }
        ReportTemplate TemplateRef { get; set; }
        string TemplateFileName { get; set; }
        string LanguageCode { get; set; }
        string DataName { get; }
        string Title { get; set; }
        string SubTitle { get; set; }
        string DefaultFileName { get;  }
        string UnavailableFileName { get;  }
        void AssignReportData(StiReport report, IJCProgress progress = null, CancellationToken? cancellationToken = null, bool forced = false);
        /// <summary>
        /// Returns an untyped object; ObjectsAsDataset and ObjectsAsJsonFile take that same object
        /// type as their input.
        /// </summary>
        object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null);
        long GetCount();
        DataSet ObjectsAsDataset(object data);
        void ObjectsAsJsonFile(object data, string fileName);
        Dictionary<string, object> CreateReportVariables();
        void SaveToDatabase(IReportDBService reportDBService, IJCProgress progress = null,
            CancellationToken? cancellationToken = null);
            
        Context Context { get; }

        /// <summary>
        /// Reads parameters for a given Context, and SetReportParams accepts the same ReportParams
        /// type back.
        /// </summary>
        ReportParams GetReportParams(Context context);
        void SetReportParams(ReportParams reportParams);
        ReportBuilderParams GetAvailableParams();
        /// <summary>
        /// Both bounds are nullable, so either may be passed without a value.
        /// </summary>
        void SetDatesParams(System.DateTime? start, System.DateTime? end);
        void ApplyDatesParamsFromFilters(FilterCollection filters);
        int[] MatterIds { get; set; }

        int[] InfoBureauIds { get; set; }
        int[] ActorIds { get; set; }
        int? ExcelTemplateId { get; set; }
        int MaxCount { get; }
    }
}
