/*
 * Opens a report database context and reads or removes report results. A result is found by order
 * number, its items are read a page at a time for one section, and other results of the same
 * template and link are deleted. Each query builds a collection on a context, loads it with
 * criteria and checks the returned Status. GetItems uses the context stored on the result, so a
 * loaded result must be passed in.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Security;

using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Report.DataObjects;
using OBVATO.Core.Report.Storage;

namespace OBVATO.Core.Report.BusinessTools
{
    public static class BTReportResult
    {
        public static Context CreateContext(
            string dbName, 
            string user, 
            SecureString pwd, 
            string asUser,
            string host,
            int port)
        {
            // The current process name is passed to ContextHelper with the credentials and host;
            // the ReportDb is built from dbName.
            var context = ContextHelper.CreateContext(
                user,
                pwd,
                asUser,
                host,
                port,
                Process.GetCurrentProcess().ProcessName,
                new ReportDb(dbName, true),
                null,
                true);

            return context;
        }

        public static ReportResult GetResult(string orderNumber, Context context)
        {
            var coll = new ReportResultCollection(context);

            var status = coll.Load(
                new Criterion(
                    ReportEntities.ReportResult,
                    ReportResultAttributes.OrderNumber,
                    orderNumber,
                    Criterion.Operators.Equal));

            // A failed load gives null. When nothing matches, FirstOrDefault also gives the type's
            // default, so callers cannot tell the two cases apart.
            if (status != Status.Success)
            {
                return null;
            }

            var result = coll.FirstOrDefault();
            
            return result;
        }

        public static IEnumerable<ReportResultItem> GetItems(
            ReportResult result, 
            string sectionName, 
            uint offset, 
            uint limit)
        {
            var coll = new ReportResultItemCollection(result.Context);

            // Sorting by ItemId ascending gives offset and limit a fixed order to page through.
            // For example, offset 20 with limit 10 asks for the ten items after the first twenty.
            coll.SortDescriptor.Add(
                ReportEntities.ReportResultItem,
                ReportResultItemAttributes.ItemId,
                SortOrder.Asc);

            // The items are filtered by both this result's Id and the section name.
            var criteria = new Criteria().Add(
                new Criterion(
                    ReportEntities.ReportResultItem, 
                    ReportResultItemAttributes.ResultId,
                    result.Id, 
                    Criterion.Operators.Equal)).Add(
                new Criterion(
                    ReportEntities.ReportResultItem, 
                    ReportResultItemAttributes.SectionName,
                    sectionName, 
                    Criterion.Operators.Equal)
                );

            var status = coll.Load(criteria, offset, limit);

            if (status != Status.Success)
            {
                return null;
            }

            // The loaded collection itself is returned as the sequence of items.
            return coll;
        }

        public static void DeleteOldResults(
            int currentResultId,
            int reportTemplateId,
            int reportTemplateLinkId,
            Context context)
        {
            var coll = new ReportResultCollection(context);

            // Excluding currentResultId keeps that result out of the set to delete. The template
            // and link criteria use the Criterion default operator.
            var criteria = new Criteria().Add(
                new Criterion(
                    ReportEntities.ReportResult,
                    StandardAttributes.Id,
                    currentResultId,
                    Criterion.Operators.NotEqual)).Add(
                new Criterion(
                    ReportEntities.ReportResult,
                    ReportResultAttributes.ReportTemplateId,
                    reportTemplateId)).Add(
                new Criterion(
                    ReportEntities.ReportResult,
                    ReportResultAttributes.ReportTemplateLinkId,
                    reportTemplateLinkId));

            var status = coll.Load(criteria);

            // A failed load or an empty match returns without deleting anything.
            if (status != Status.Success || !coll.Any())
            {
                return;
            }

            coll.Delete();
        }
    }
}
