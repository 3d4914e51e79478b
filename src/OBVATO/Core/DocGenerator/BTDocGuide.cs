/*
 * Provides list, id, count and filter-sync queries for the template guide reports, all chosen by
 * object class id. GetReport maps ContentTemplate and ContentChain to a ContentTemplateGuideReport
 * and ExcelTemplate to an ExcelTemplateGuideReport. GetReportDA makes the matching data-access
 * choice. Each public method first builds its criteria with BTCoreGuide.BuildReportCriteria from
 * the search words, the filters and any extra criteria, then runs one query on the report.
 */
using System;
using System.Collections.Generic;
using OBVATO.Classes;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DocGenerator
{
    public static class BTDocGuide
    {
        #region Methods

        /// <summary>
        /// ContentTemplate and ContentChain share one report, because its virtual table covers both
        /// content types. Any other class id throws.
        /// </summary>
        static private TemplateGuideReport GetReport(int classId, Context context)
        {
            if (classId == ClassIds.Get(typeof(ContentTemplate))
                || classId == ClassIds.Get(typeof(ContentChain)))
                return new ContentTemplateGuideReport(context);

            if (classId == ClassIds.Get(typeof(ExcelTemplate)))
                return new ExcelTemplateGuideReport(context);

            throw new Exception("Invalid classId");

        }

        /// <summary>
        /// Must map class ids exactly as GetReport does, so that syncing filters runs against the
        /// same rows that the lists show.
        /// </summary>
        static private DataAccessCollector GetReportDA(int classId, DbStorage storage)
        {
            if (classId == ClassIds.Get(typeof(ContentTemplate))
                || classId == ClassIds.Get(typeof(ContentChain)))
                return new DAContentTemplateGuideReport(storage);

            if (classId == ClassIds.Get(typeof(ExcelTemplate)))
                return new DAExcelTemplateGuideReport(storage);

            throw new Exception("Invalid classId");
        }

        /// <summary>
        /// Returns a list of report item
        /// </summary>
        static public TemplateGuideReport GetReportList(int classId, Context context, SortDescriptor sortDescriptor = null, string[] searchWords = null, FilterCollection filters = null, ICriteria additionalCriteria = null, System.Enum[] attributes = null, int limit = 0, int offset = 0)
        {
            TemplateGuideReport report = GetReport(classId, context);
            Criteria criteria = BTCoreGuide.BuildReportCriteria(searchWords, filters, additionalCriteria, report.Context);
            report.SortDescriptor = sortDescriptor;
            Status result = Status.Ok;
            // When attributes are given, only those are queried. Otherwise the whole item is
            // loaded. In both cases offset and limit page the results, and a limit of 0 is passed
            // through as is.
            if (attributes != null)
            {
                result = report.Query(attributes, criteria, offset, limit);
            }
            else
            {
                result = report.Load(criteria, offset, limit);
            }

            // Callers get null rather than a partly loaded report when the query or load does not
            // return Status.Ok.
            if (result != Status.Ok)
            {
                report = null;
            }

            return report;
        }

        /// <summary>
        /// Returns the ids of the report items
        /// </summary>
        static public List<int> GetReportIds(int classId, Context context, SortDescriptor sortDescriptor = null, string[] searchWords = null, FilterCollection filters = null, ICriteria additionalCriteria = null, System.Enum idAttribute = null)
        {
            TemplateGuideReport report = GetReport(classId, context);
            Criteria criteria = BTCoreGuide.BuildReportCriteria(searchWords, filters, additionalCriteria, report.Context);
            report.SortDescriptor = sortDescriptor;
            // Applies the sort descriptor, then asks the report for the ids matching the criteria,
            // read from idAttribute.
            return report.GetIds(null, idAttribute, null, criteria);
        }

        /// <summary>
        /// Count of the report items
        /// </summary>
        static public long GetReportCount(int classId, Context context, string[] searchWords = null, FilterCollection filters = null, ICriteria additionalCritria = null)
        {

            TemplateGuideReport report = GetReport(classId, context);
            Criteria criteria = BTCoreGuide.BuildReportCriteria(searchWords, filters, additionalCritria, report.Context);
            // The count takes no sort descriptor, since ordering does not change it.
            return report.QueryCount(criteria);
        }


        /// <summary>
        /// Refreshes the filter collection against the report's data-access object. Unlike the
        /// other methods, it builds criteria from the given context directly rather than from a
        /// report's context.
        /// </summary>
        static public void SyncReportFilters(int classId, Context context, FilterCollection filters, string[] searchWords = null, ICriteria additionalCriteria = null)
        {

            DataAccessCollector report = GetReportDA(classId, context.Storage);
            ICriteria criteria = BTCoreGuide.BuildReportCriteria(searchWords, filters, additionalCriteria, context);

            BTFilter.SyncFilters(report, criteria, filters, context);

        }

        #endregion
    }
}
