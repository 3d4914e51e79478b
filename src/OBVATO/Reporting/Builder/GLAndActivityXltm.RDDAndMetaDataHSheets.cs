/*
 * Fills three sheets of the Excel workbook. These are referral rows for matters, a matter list,
 * and a matter custom-metadata sheet. Each method defines its columns in an ExcelDataColumns,
 * collects row objects, and turns them into a DataSet with ExcelDataSet.CreateDataSet. It then
 * hands that DataSet and the per-column formats to SaveSheet. All three read shared state of the
 * partial class, such as MatterIds, Dates, Context, UnrestrictedContext and m_UseDataConversion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Data;
using System.Threading;
using OBVATO.Utilities.Excel;
using OBVATO.Utilities.Helpers;
using OBVATO.Utilities.Extensions;
using OBVATO.Core.DataObjects;
using OBVATO.Business.Model;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Filter;
using OBVATO.Core.MetaData;
using OBVATO.Reporting.Data;
using OBVATO.Classes;

namespace OBVATO.Reporting.Builder
{
    public partial class GLAndActivityXltm : BaseXltmReport, IReportBuilder
    {
        /// <summary>
        /// Builds one row per referencement alive on Dates.End, for each selected matter. It also
        /// adds the client's alive referencements as extra rows flagged CibleClient, unless the
        /// same actor is already referenced on that matter.
        /// </summary>
        protected void PopulateRDDSheet(ExcelFileCreator s, string sheetName, string tmpPath)
        {
            bool isFull = sheetName == c_TabRDDFull;

            List<OBVATO.Reporting.Data.RpRDD> rddData = new List<OBVATO.Reporting.Data.RpRDD>();
            var columns = new ExcelDataColumns<OBVATO.Reporting.Data.RpRDD>(m_UseDataConversion);

            columns.AddColumn(ColumnStrings.Col_Matter, CellFormatting.General, x => x.Matter?.ToString());
            columns.AddColumn(ColumnStrings.Col_Client, CellFormatting.General, x => x.Client?.ToString());
            columns.AddColumn(ColumnStrings.Col_ERD, CellFormatting.General, x => x.Actor?.ToString());
            columns.AddColumn(ColumnStrings.Col_Referral, CellFormatting.General, x => x.GetReferrerString());
            columns.AddColumn(ColumnStrings.Col_Percent, CellFormatting.Percent, x => x.Percent);
            columns.AddColumn(ColumnStrings.Col_StartDate, CellFormatting.Date, x => x.Start);
            columns.AddColumn(ColumnStrings.Col_EndDate, CellFormatting.Date, x => x.End);
            columns.AddColumn(ColumnStrings.Col_Target, CellFormatting.General, x => x.TargetDisplay);

            // Uses the caller's MatterIds when set. Otherwise it loads ids of all indexed matters
            // through UnrestrictedContext, with the listed type ids passed to the exclusion
            // criteria builder.
            IList<int> matterids = null;
            if (MatterIds != null)
            {
                matterids = MatterIds.ToList();
            }
            else
            {
                IndexedMatterCollection matters = new IndexedMatterCollection(UnrestrictedContext, null);
                int[] excludeTypeIds = new int[] { 18, 23, 14, 19, 16, 17, 22 };
                var filter = BTMatter.BuildIndexedMatterExcludeTypeCriteria(null, UnrestrictedContext, excludeTypeIds.ToArray());
                matterids = matters.GetIds(null, filter, true);
            }

            // With no matters the sheet is still saved, holding only the header row, because
            // rddData is empty.
            if (matterids == null || !matterids.Any())
            {
                DataSet ds = ExcelDataSet.CreateDataSet(columns, rddData, sheetName);
                SaveSheet(s, ds, columns.Select(x => x.Format).ToArray(), tmpPath, sheetName);
            }
            else
            {
                // Matters are processed in batches of 100, which keeps each In criterion to at
                // most 100 ids. For example, 250 ids give batches of 100, 100 and 50.
                foreach (var ids in matterids.Partition(100))
                {
                    // Index All referencements

                    ReferencementCollection allrefs = new ReferencementCollection(Context);
                    Criteria cr = new Criteria();
                    cr.Add(new Criterion(MatterEntity.Referencement, ReferencementAttributes.ObjectId, ids.ToArray(), Criterion.Operators.In));
                    // Limits ObjectId matches to Matter and its derived classes, so referencements
                    // of other object kinds with the same numeric id are not loaded.
                    cr.Add(new Criterion(MatterEntity.Referencement, ReferencementAttributes.ObjectClassId, ClassIds.GetDerivedClassIds(typeof(Matter), true).ToArray(), Criterion.Operators.In));

                    allrefs.Load(cr);

                    // A one-day range at Dates.End, so IsAlive keeps only referencements current
                    // on the report end date.
                    DateRange daterange = new DateRange(Dates.End, Dates.End);
                    foreach (Referencement re in allrefs.Where(x => x.IsAlive(daterange)))
                    {
                        OBVATO.Reporting.Data.RpRDD rdd = new OBVATO.Reporting.Data.RpRDD();
                        rdd.Matter = RpMatterInfos.CreateWithCache(re.ObjectId, Context);
                        rdd.Actor = RpActor.CreateWithCache(re.ActorId, Context);
                        // A missing incentive value becomes 0 rather than null.
                        rdd.Percent = re.IncentiveValue.GetValueOrDefault();
                        rdd.Start = re.Start;
                        rdd.End = re.End;
                        // False marks a referencement made directly on the matter. The
                        // client-derived rows below set it to true.
                        rdd.CibleClient = false;
                        rddData.Add(rdd);
                    }

                    //RpRDD Client Target
                    foreach (int id in ids)
                    {
                        RpMatterInfos matter = RpMatterInfos.CreateWithCache(id, Context);
                        // Clients for which no ClientBO is returned add no target rows.
                        ClientBO clientbo = BTActor.GetClientBO(matter.ClientId, Context, false);
                        if (clientbo != null)
                        {
                            foreach (Referencement clRef in clientbo.Referencements.Where(x => x.IsAlive(daterange)))
                            {
                                bool found = false;
                                // A client referrer is skipped when the same actor already has a
                                // current referencement on this matter.
                                foreach (var re in allrefs.Where(x => x.ObjectId == id && x.IsAlive(daterange)))
                                {
                                    // For example, if actor 7 referred both the client and this
                                    // matter, the client row for actor 7 is dropped.
                                    if (clRef.ActorId == re.ActorId)
                                    {
                                        found = true;
                                        break;
                                    }
                                }

                                if (!found)
                                {
                                    OBVATO.Reporting.Data.RpRDD rdd = new OBVATO.Reporting.Data.RpRDD();
                                    rdd.Matter = matter;
                                    rdd.Actor = RpActor.CreateWithCache(clRef.ActorId, Context);
                                    rdd.Percent = clRef.IncentiveValue.GetValueOrDefault();
                                    rdd.Start = clRef.Start;
                                    rdd.End = clRef.End;
                                    rdd.CibleClient = true;

                                    rddData.Add(rdd);
                                }
                            }
                        }
                    }
                }

                // Sort by matter
                rddData = rddData.OrderBy(x => x.Matter?.ToString()).ThenBy(x => x.Actor?.ToString()).ToList();

                // rddData now holds the rows of every batch, ordered by matter text and then actor
                // text.
                DataSet ds = ExcelDataSet.CreateDataSet(columns, rddData, sheetName);
                SaveSheet(s, ds, columns.Select(x => x.Format).ToArray(), tmpPath, sheetName);
            }
        }

        /// <summary>
        /// Lists the matters that match the report's matter criteria, loaded with Context. It uses
        /// the standard matter columns plus the MRI classification columns.
        /// </summary>
        protected void PopulateF360MattersSheet(ExcelFileCreator s, string sheetName, string tmpPath)
        {
            MatterReport matterReport = null;

            Criteria predefinedCriteria = new Criteria();
            AddMatterCriteria(predefinedCriteria, IndexedDataEntity.Matter, StandardAttributes.Id);
            ICriteria criteria = BTMatter.BuildIndexedMatterPresetCriteria(predefinedCriteria, null, Context, true, true);
            matterReport = BTMatter.GetMatterReportList(Context, null, null, null, criteria);

            var excelColumns = BTExcelColumns.GetMatterColumns(Context, m_UseDataConversion);
            AddMatterMRIClassificationColumns(excelColumns, Context);

            // The DataSet table is named after ModelStrings.Matters, while the saved sheet takes
            // sheetName.
            DataSet resultSet = ExcelDataSet.CreateDataSet(excelColumns, matterReport.ToList(), OBVATO.Business.Model.ModelStrings.Matters);

            SaveSheet(s, resultSet, excelColumns.Select(x => x.Format).ToArray(), tmpPath, sheetName);
        }

        /// <summary>
        /// Writes one row per matter, with the number column followed by one column per distinct
        /// custom metadata header of all matter types. Criteria, classification definitions and
        /// cell lookups use UnrestrictedContext, while the report list itself is loaded with
        /// Context.
        /// </summary>
        protected void PopulateMatterMetaDataHSheet(ExcelFileCreator s, string sheetName, string tmpPath)
        {
            MatterReport matterReport = null;

            Context context = UnrestrictedContext;
            Criteria predefinedCriteria = new Criteria();
            AddMatterCriteria(predefinedCriteria, IndexedDataEntity.Matter, StandardAttributes.Id);
            ICriteria criteria = BTMatter.BuildIndexedMatterPresetCriteria(predefinedCriteria, null, context, true, true);
            matterReport = BTMatter.GetMatterReportList(Context, null, null, null, criteria);

            // Labels are looked up by the lowercase two-letter language of the current thread
            // culture, for example "fr".
            string lang = Thread.CurrentThread.CurrentCulture.TwoLetterISOLanguageName.ToLower();
            // Maps "classificationItemId|customKey" to a header of the form "sectionName|label"
            // and that metadata's data type.
            var customData = new Dictionary<string, Tuple<string, CustomMatterMetaDataType>>();
            var classifs = BTClassification.GetClassificationDef(context, ClassificationSystemIds.MatterTypes, true);
            // Walks every matter type in the classification tree, including nested items, since
            // each type can define its own sections.
            foreach (var clItem in classifs.Items.GetRecursiveList())
            {
                var sections = clItem.MatterTypeDef.CustomMetaDataDefSections;
                if (sections != null)
                {
                    foreach (var csection in sections.Where(x => x.SectionName.Any()))
                    {
                        string sectionName = "";
                        // The section name comes from the current language. If that is missing or
                        // empty, the first non-empty value in any language is used. A section with
                        // no usable name is skipped entirely.
                        if (csection.SectionName.ContainsKey(lang))
                            sectionName = csection.SectionName[lang];
                        if (string.IsNullOrEmpty(sectionName))
                            sectionName = csection.SectionName.Values.FirstOrDefault(x => !string.IsNullOrEmpty(x));

                        if (!string.IsNullOrEmpty(sectionName))
                        {
                            foreach (var custom in csection.CustomMetaDataDefs.Where(x => x.Label.Any()))
                            {
                                string customLabel = "";
                                // Labels follow the same fallback as sections. A label with no
                                // non-empty value adds no column.
                                if (custom.Label.ContainsKey(lang))
                                    customLabel = custom.Label[lang];
                                if (string.IsNullOrEmpty(customLabel))
                                    customLabel = custom.Label.Values.FirstOrDefault(x => !string.IsNullOrEmpty(x));

                                if (!string.IsNullOrEmpty(customLabel))
                                {
                                    // For example, item 12 with custom key "budget" gives the key
                                    // "12|budget". A repeated key overwrites the earlier entry.
                                    var xgt = clItem.Id + "|" + custom.Key;
                                    customData[xgt] = new Tuple<string, CustomMatterMetaDataType>(sectionName + "|" + customLabel, custom.DataType);
                                }
                            }
                        }
                    }
                }
            }

            // On se prépare pour la doublonisation de colonne de metadata
            // Ajoute le type de donnée dans les entêtes dupliquées (les libellés avec plusieurs types)
            var duplic = new List<string>();
            // Groups headers case-insensitively. When one header is defined with more than one
            // data type across matter types, every entry of that group is queued to get its type
            // appended.
            foreach(var gg in customData.Values.GroupBy((x) => x.Item1, StringComparer.OrdinalIgnoreCase).ToList())
            {
                if (gg.Select((x) => x.Item2).Distinct().Count() > 1)
                {
                    foreach (var item in gg)
                    {
                        // Finds the key back by reference equality with the stored tuple, since
                        // item is the very tuple held in customData.
                        duplic.Add(customData.First((x) => x.Value == item).Key);
                    }
                }
            }
            if (duplic.Any())
            {
                foreach (var dd in duplic)
                {
                    var combi = customData[dd];
                    // For example, "Info|Amount" defined as Decimal in one type and Integer in
                    // another becomes "Info|Amount|Decimal" and "Info|Amount|Integer", giving two
                    // separate columns.
                    customData[dd] = new Tuple<string, CustomMatterMetaDataType>(combi.Item1 + "|" + combi.Item2, combi.Item2);
                }
            }

            var columns = new ExcelDataColumns<MatterReportItem>(m_UseDataConversion);
            // Ne pas changer Col_Number ! C'est le matterid, on en a besoin pour l'import !
            columns.AddColumn(ColumnStrings.Col_Number, CellFormatting.General, x => x.Number);
            // One column per case-insensitive header, sorted by header text. Matter types that
            // share a header and its type share a single column.
            foreach (var keyGp in customData.Values.GroupBy((x) => x.Item1, StringComparer.OrdinalIgnoreCase).OrderBy(x => x.Key))
            {
                // After the renaming above, a group's entries carry one type, so the first entry's
                // type stands for the group.
                var mctype = keyGp.First().Item2;
                var dataType = CellFormatting.General;

                // Date maps to Date, Time to DateTime, Decimal to Number, Integer and Boolean to
                // Integer, and any other type to General.
                if (mctype == CustomMatterMetaDataType.Date)
                    dataType = CellFormatting.Date;
                else if (mctype == CustomMatterMetaDataType.Time)
                    dataType = CellFormatting.DateTime;
                else if (mctype == CustomMatterMetaDataType.Decimal)
                    dataType = CellFormatting.Number;
                else if (mctype == CustomMatterMetaDataType.Integer || mctype == CustomMatterMetaDataType.Boolean)
                    dataType = CellFormatting.Integer;

                // Takes the spelling of the group's first header. It is declared inside the loop,
                // so each lambda captures its own column name.
                string colname = keyGp.First().Item1;
                // Each cell is computed per matter row from the matter id, this header and the
                // customData map.
                columns.AddColumn(colname, dataType, mreport => GetCustomMatterData(mreport.Id, colname, context, customData));
            }

            // One row per entry of matterReport, which needs to be non-null here.
            DataSet resultSet = ExcelDataSet.CreateDataSet(columns, matterReport.ToList(), OBVATO.Business.Model.ModelStrings.Matters);
            SaveSheet(s, resultSet, columns.Select(x => x.Format).ToArray(), tmpPath, sheetName);
        }
    }
}
