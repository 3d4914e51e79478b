/*
 * Fills worksheets of the GL and activity workbook with matter data, and turns custom matter
 * metadata values into values ready for cells. The matters preferences sheet and the matters
 * detail sheet pick matter ids with the same close-date filter. They fetch report rows in blocks
 * of 1000 ids through an unrestricted context, build an ExcelDataSet from a column list and write
 * it into the sheet named by sheetName. The TEC variation sheet instead takes its rows from
 * TecVariationReport and uses a fixed column list. SetDataType and GetCustomMatterData share one
 * per-type conversion: text as is, booleans as yes/no text, dates, amounts and integers as typed
 * values, classifications as their path, and matter links as the linked matter's number.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.MetaData;
using OBVATO.Core.Types;
using OBVATO.Core.XPGM;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.InstanceToStringConversion;
using OBVATO.Utilities.Logging;
using OBVATO.Utilities.Excel;
using OBVATO.Utilities.Tools;
using OBVATO.Business.Model;

// ReSharper disable once CheckNamespace

namespace OBVATO.Reporting.Builder
{
    public partial class GLAndActivityXltm : BaseXltmReport, IReportBuilder
    {
        /// <summary>
        /// Copies one custom metadata value into the slot of data that matches customDef.DataType;
        /// which slot is filled decides how the value is formatted later. A type matched by no
        /// case, or a null date, decimal or integer, leaves data unchanged.
        /// </summary>
        private void SetDataType(MatterMetaDataVItem data, CustomMatterMetaDataDef customDef, CustomMatterMetaDataKeyValue keyValue, OBVATO.Core.DataObjects.Context context)
        {
            switch (customDef.DataType)
            {
                case OBVATO.Core.MetaData.CustomMatterMetaDataType.Text:
                    data.TextValue = keyValue.StringValue;
                    break;

                case OBVATO.Core.MetaData.CustomMatterMetaDataType.Boolean:
                    // A missing boolean is shown as the "no" text rather than left blank.
                    bool val = keyValue.BoolValue ?? false;
                    data.TextValue = val ? OBVATO.Core.CoreStrings.TxtYes : OBVATO.Core.CoreStrings.TxtNo;
                    break;

                case OBVATO.Core.MetaData.CustomMatterMetaDataType.Date:
                    if (keyValue.DateValue != null)
                        data.DateValue = keyValue.DateValue;    // Pour le format 
                    break;

                case OBVATO.Core.MetaData.CustomMatterMetaDataType.Decimal:
                    if (keyValue.DecimalValue != null)
                        data.AmountValue = keyValue.DecimalValue.Value;   // Pour le format 
                    break;

                case OBVATO.Core.MetaData.CustomMatterMetaDataType.Integer:
                    if (keyValue.IntegerValue != null)
                        data.NumberValue = keyValue.IntegerValue.Value; // Pour le format 
                    break;

                case OBVATO.Core.MetaData.CustomMatterMetaDataType.Time:
                    // Time values are read from the same DateValue field as dates but written to
                    // DateTimeValue instead of DateValue.
                    if (keyValue.DateValue != null)
                        data.DateTimeValue = keyValue.DateValue; // Pour le format 
                    break;

                case OBVATO.Core.MetaData.CustomMatterMetaDataType.Classification:

                    // Needs a classification definition id on the definition and an item id on the
                    // value; if either is missing, or the item is not found, the text stays unset.
                    if (!(customDef.ObjectId == null || keyValue == null || keyValue.IntegerValue == null))
                    {
                        // On va chercher le KV
                        var kv = OBVATO.Utilities.Singleton<OBVATO.Core.DataObjects.ClassificationDefCreator>.Instance.Create(customDef.ObjectId.Value, context);
                        // The classification definition is built first, and the item is then
                        // looked up inside it by the stored integer id.
                        var item = OBVATO.Core.BusinessTools.BTClassification.GetClassificationItem(kv, keyValue.IntegerValue.Value);
                        if (item != null)
                        {
                            // Formatter comme dans la fiche
                            data.TextValue = item.PathValue;
                        }
                    }
                    break;

                case OBVATO.Core.MetaData.CustomMatterMetaDataType.MatterLink:
                    if (keyValue.IntegerValue != null)
                    {
                        // The stored integer is the id of the linked matter; the cell shows that
                        // matter's number, and nothing when no matter is created for that id.
                        int matterId = Convert.ToInt32(keyValue.IntegerValue);
                        var matter = OBVATO.Utilities.Singleton<OBVATO.Core.DataObjects.MatterCreator>.Instance.Create(matterId, context);
                        if (matter != null)
                        {
                            // Formatter comme dans la fiche
                            data.TextValue = matter.Number;
                        }
                    }
                    break;
            }
        }
        /// <summary>
        /// Returns the value of the custom metadata column named colValue for one matter, or null
        /// when no entry matches or every matching value is empty. customData maps keys of the form
        /// "&lt;collection Item1&gt;|&lt;entry key&gt;" to a column name and a data type, and names
        /// are compared without regard to case. For example, with Item1 "7" and an entry key
        /// "Budget" the lookup key is "7|Budget", which matches only if customData holds that key
        /// paired with colValue.
        /// </summary>
        protected object GetCustomMatterData(int matterId, string colValue, OBVATO.Core.DataObjects.Context context, Dictionary<string, Tuple<string, OBVATO.Core.MetaData.CustomMatterMetaDataType>> customData)
        {
            object o = null;

            // The cache key is built from the Matter type, a text holding the matter id, and the
            // context, so each matter has its own cache entry.
            var key = OBVATO.Utilities.Singleton<OBVATO.Core.DataObjects.JCCache>.Instance.ComputeKey(typeof(OBVATO.Core.DataObjects.Matter), "PopulateMatterMetaDataSheet" + "-" + matterId.ToString(), context);
            // The metadata collection is only loaded when the cache holds nothing under this key;
            // later calls with the same key get the cached collection back.
            var data = OBVATO.Utilities.Singleton<OBVATO.Core.DataObjects.JCCache>.Instance.AddOrGetExisting(key, 1.0, () => new CustomMatterMetaDataKVCollection(matterId, context));
            if (data != null)
            {
                // The first entry whose key and column name match and whose value is present is
                // returned; a match with an empty value only breaks out of the switch, so the loop
                // goes on to the next entry.
                foreach (var trans in data.Item2)
                {
                    var index = data.Item1 + "|" + trans.Key;
                    if (customData.ContainsKey(index) && customData[index].Item1.Equals(colValue, StringComparison.OrdinalIgnoreCase))
                    {
                        switch (customData[index].Item2)
                        {
                            case OBVATO.Core.MetaData.CustomMatterMetaDataType.Text:
                                return trans.StringValue;

                            case OBVATO.Core.MetaData.CustomMatterMetaDataType.Boolean:
                                // As in SetDataType, a missing boolean gives the "no" text.
                                bool val = trans.BoolValue ?? false;
                                return val ? OBVATO.Core.CoreStrings.TxtYes : OBVATO.Core.CoreStrings.TxtNo;

                            case OBVATO.Core.MetaData.CustomMatterMetaDataType.Date:
                                if (trans.DateValue != null)
                                    return trans.DateValue;    // Pour le format de fecha
                                break;

                            case OBVATO.Core.MetaData.CustomMatterMetaDataType.Decimal:
                                if (trans.DecimalValue != null)
                                    return trans.DecimalValue.Value;   // Pour le format de moneda
                                break;

                            case OBVATO.Core.MetaData.CustomMatterMetaDataType.Integer:
                                if (trans.IntegerValue != null)
                                    return trans.IntegerValue.Value; // Pour le format de Integer
                                break;

                            case OBVATO.Core.MetaData.CustomMatterMetaDataType.Time:
                                if (trans.DateValue != null)
                                    return trans.DateValue; // Pour le format de fecha
                                break;

                            case OBVATO.Core.MetaData.CustomMatterMetaDataType.Classification:
                                if (trans.IntegerValue != null)
                                {
                                    // Unlike SetDataType, the classification item is created
                                    // straight from its id, without first building its definition.
                                    var item = OBVATO.Utilities.Singleton<OBVATO.Core.DataObjects.ClassificationItemCreator>.Instance.Create(trans.IntegerValue.Value, context);
                                    if (item != null)
                                    {
                                        return item.PathValue;
                                    }
                                }

                                break;

                            case OBVATO.Core.MetaData.CustomMatterMetaDataType.MatterLink:
                                if (trans.IntegerValue != null)
                                {
                                    int matterIdTmp = Convert.ToInt32(trans.IntegerValue);
                                    var matter = OBVATO.Utilities.Singleton<OBVATO.Core.DataObjects.MatterCreator>.Instance.Create(matterIdTmp, context);
                                    if (matter != null)
                                    {
                                        return matter.Number;
                                    }
                                }
                                break;
                        }
                    }
                }
            }


            // o is never assigned, so reaching this point always returns null.
            return o;
        }


        /// <summary>
        /// Writes the matters preferences sheet. open picks the matters: null keeps the criteria
        /// from AddMatterCriteria, true keeps matters still open at Dates.End, and false keeps
        /// matters closed by Dates.End.
        /// </summary>
        protected void PopulateF360MattersPreferencesSheet(ExcelFileCreator s, string sheetName, string tmpPath, bool? open)
        {
            var crit = new OBVATO.Core.Filter.Criteria();
            AddMatterCriteria(crit, MatterEntity.Matter, OBVATO.Core.DataObjects.StandardAttributes.Matter_ClientId);
            if (open != null)
            {
                // Replacing crit here drops what AddMatterCriteria added, so the open/closed
                // condition alone selects the matters.
                crit = new OBVATO.Core.Filter.Criteria();
                if (open == true)
                {
                    // With no Dates.End, only matters that have no close date count as open.
                    crit.Add(new OBVATO.Core.Filter.Criterion(MatterEntity.Matter, OBVATO.Core.DataObjects.LifetimeAttributes.Matter_CloseDate, null, OBVATO.Core.Filter.Criterion.Operators.IsNull));
                    if (Dates.End != null)
                    {
                        // Joined with Or to the IsNull condition just added, not with And.
                        crit.Add(new OBVATO.Core.Filter.Criterion(MatterEntity.Matter, OBVATO.Core.DataObjects.LifetimeAttributes.Matter_CloseDate, Dates.End, OBVATO.Core.Filter.Criterion.Operators.GreaterThan), Criteria.LogicalOperartors.Or);
                    }
                }
                else
                {
                    // With a cut-off date, a matter counts as closed if it closed on or before
                    // that date. Without one, the IsNotNull condition is used instead.
                    if (Dates.End != null)
                    {
                        crit.Add(new OBVATO.Core.Filter.Criterion(MatterEntity.Matter, OBVATO.Core.DataObjects.LifetimeAttributes.Matter_CloseDate, Dates.End, OBVATO.Core.Filter.Criterion.Operators.LessThanOrEqual));
                    }
                    else
                    {
                        crit.Add(new OBVATO.Core.Filter.Criterion(MatterEntity.Matter, OBVATO.Core.DataObjects.LifetimeAttributes.Matter_CloseDate, null, OBVATO.Core.Filter.Criterion.Operators.IsNotNull));
                    }
                }
            }
            var matters = new OBVATO.Core.DataObjects.MatterCollection(Context);
            // The ids returned here decide every row of the sheet; no later step adds or removes
            // matters.
            var matterIds = matters.GetIds(null, crit);
            var reportItems = new List<OBVATO.Core.BusinessTools.BTMatterPreferencesReportItem>();
            var chrono1 = LoggerHelper.GetWatch(Log, OBVATO.Utilities.Logging.Logger.Level.Info);

            // Ids are sent in blocks of 1000; for 2500 ids that gives blocks of 1000, 1000 and
            // 500, and their rows are appended in block order.
            foreach (var oneBlock in matterIds.Partition(1000))
            {
                var chronoB = LoggerHelper.GetWatch(Log, OBVATO.Utilities.Logging.Logger.Level.Info);
                // Each block is read with UnrestrictedContext, a new progress object and a default
                // CancellationToken, which can never be cancelled, so a started block always runs
                // to its end.
                reportItems.AddRange(OBVATO.Core.BusinessTools.BTMatterReportGenerator.GetJCMatterPreferencesReport(this.UnrestrictedContext, oneBlock.ToArray(), new JCProgress(), new CancellationToken()));
                LoggerHelper.LogWatch(Log, chronoB, "Traitement d'un bloc de 1000 dossier : {0}", OBVATO.Utilities.Logging.Logger.Level.Info);
            }
            // The total time covers every block, and the message includes the number of matter ids
            // fetched.
            LoggerHelper.LogWatch(Log, chrono1, "Total pour les " + matterIds.Count.ToString() + " dossiers : {0}", OBVATO.Utilities.Logging.Logger.Level.Info);

            // This column list decides which report item properties become columns, in what order,
            // and with which formats.
            var columns = BTExcelColumns.GetMatterPreferencesColumns(Context);
            var chrono2 = LoggerHelper.GetWatch(Log, OBVATO.Utilities.Logging.Logger.Level.Info);

            // OfType copies the rows into a new list and leaves out any null entries.
            List<OBVATO.Core.BusinessTools.BTMatterPreferencesReportItem> allList = new List<OBVATO.Core.BusinessTools.BTMatterPreferencesReportItem>(reportItems.OfType<OBVATO.Core.BusinessTools.BTMatterPreferencesReportItem>());

            var d = allList.FirstOrDefault();
            var set = ExcelDataSet.CreateDataSet(columns, allList, sheetName);

            LoggerHelper.LogWatch(Log, chrono2, "Création du Dataset : {0}", OBVATO.Utilities.Logging.Logger.Level.Info);
            var chrono3 = LoggerHelper.GetWatch(Log, OBVATO.Utilities.Logging.Logger.Level.Info);

            // This sheet is written with ReplaceDataSet directly, while the other two sheets go
            // through SaveSheet; the format array is taken in column order, so each format lines
            // up with its column.
            s.ReplaceDataSet(set, columns.Select(x => x.Format).ToArray(), tmpPath, sheetName);

            LoggerHelper.LogWatch(Log, chrono3, "Export Excel : {0}", OBVATO.Utilities.Logging.Logger.Level.Info);

        }

        /// <summary>
        /// Writes the TEC variation sheet from the rows TecVariationReport returns for this
        /// report's Dates and MatterIds; the close-date filter of the matter sheets plays no part
        /// here.
        /// </summary>
        protected void PopulateF360TECVariationSheet(ExcelFileCreator s, string sheetName, string tmpPath, bool? open)
        {
            var reportGenerator = new TecVariationReport(Context) { Dates = Dates, MatterIds = MatterIds };
            var res = reportGenerator.FetchData(null) as System.Collections.Generic.IEnumerable<RpTecMatterVariation>;
            // Columns appear in the sheet in the order they are added: identifying fields first
            // with normal formatting, then the WIP amounts with amount formatting, ending with
            // closing WIP and the variation.
            var cols = new OBVATO.Utilities.Excel.ExcelDataColumns<RpTecMatterVariation>(m_UseDataConversion);
            cols.AddColumn(OBVATO.Business.Model.ColumnStrings.Col_MatterId, CellFormatting.Normal, d => d.MatterId);
            cols.AddColumn(OBVATO.Business.Model.ColumnStrings.Col_MatterNumber, CellFormatting.Normal, d => d.MatterNumber);
            cols.AddColumn(OBVATO.Business.Model.ColumnStrings.Col_MatterDesc, CellFormatting.Normal, d => d.MatterDesc);
            cols.AddColumn(OBVATO.Business.Model.ColumnStrings.Col_ClientId, CellFormatting.Normal, d => d.ClientId);
            cols.AddColumn(OBVATO.Business.Model.ColumnStrings.Col_ClientNum, CellFormatting.Normal, d => d.ClientNumber);
            cols.AddColumn(OBVATO.Business.Model.ColumnStrings.Col_Client, CellFormatting.Normal, d => d.Client);
            cols.AddColumn(OBVATO.Business.Model.ColumnStrings.Col_ERCId, CellFormatting.Normal, d => d.ERCId);
            cols.AddColumn(OBVATO.Business.Model.ColumnStrings.Col_ERC, CellFormatting.Normal, d => d.ERC);
            cols.AddColumn(OBVATO.Business.Model.ColumnStrings.Col_ERDId, CellFormatting.Normal, d => d.ERDId);
            cols.AddColumn(OBVATO.Business.Model.ColumnStrings.Col_ERD, CellFormatting.Normal, d => d.ERD);
            cols.AddColumn(OBVATO.Business.Model.ColumnStrings.Col_OpeningWIP, CellFormatting.Amount, d => d.OpeningWIP);
            cols.AddColumn(OBVATO.Business.Model.ColumnStrings.Col_NewWIPPeriodFees, CellFormatting.Amount, d => d.NewWIPPeriodFees);
            cols.AddColumn(OBVATO.Business.Model.ColumnStrings.Col_NewWIPPeriodOutlays, CellFormatting.Amount, d => d.NewWIPPeriodOutlays);
            cols.AddColumn(OBVATO.Business.Model.ColumnStrings.Col_WIPProvisionalInvoiceFees, CellFormatting.Amount, d => d.WIPProvisionalInvoiceFees);
            cols.AddColumn(OBVATO.Business.Model.ColumnStrings.Col_WIPProvisionalInvoiceOutlays, CellFormatting.Amount, d => d.WIPProvisionalInvoiceOutlays);
            cols.AddColumn(OBVATO.Business.Model.ColumnStrings.Col_BilledWIPFees, CellFormatting.Amount, d => d.BilledWIPFees);
            cols.AddColumn(OBVATO.Business.Model.ColumnStrings.Col_BilledWIPOutlays, CellFormatting.Amount, d => d.BilledWIPOutlays);
            cols.AddColumn(OBVATO.Business.Model.ColumnStrings.Col_AdjustmentFee, CellFormatting.Amount, d => d.AdjustmentFee);
            cols.AddColumn(OBVATO.Business.Model.ColumnStrings.Col_AdjustmentOutlays, CellFormatting.Amount, d => d.AdjustmentOutlays);
            cols.AddColumn(OBVATO.Business.Model.ColumnStrings.Col_ClosingWIP, CellFormatting.Amount, d => d.ClosingWIP);
            cols.AddColumn(OBVATO.Business.Model.ColumnStrings.Col_Variation, CellFormatting.Amount, d => d.Variation);
            var chrono2 = LoggerHelper.GetWatch(Log, OBVATO.Utilities.Logging.Logger.Level.Info);
            // The rows are turned into a list once here, and the dataset is built from that list.
            var set = OBVATO.Utilities.Excel.ExcelDataSet.CreateDataSet(cols, res.ToList(), sheetName);
            LoggerHelper.LogWatch(Log, chrono2, "Création du Dataset : {0}", OBVATO.Utilities.Logging.Logger.Level.Info);
            var chrono3 = LoggerHelper.GetWatch(Log, OBVATO.Utilities.Logging.Logger.Level.Info);

            // SaveSheet receives the formats in the same order as the columns above.
            SaveSheet(s, set, cols.Select(x => x.Format).ToArray(), tmpPath, sheetName);

            LoggerHelper.LogWatch(Log, chrono3, "Export Excel : {0}", OBVATO.Utilities.Logging.Logger.Level.Info);
        }

        /// <summary>
        /// Writes the matters detail sheet; matter selection and block fetching work as in
        /// PopulateF360MattersPreferencesSheet. open defaults to null, which keeps the
        /// AddMatterCriteria filters.
        /// </summary>
        protected void PopulateF360MattersDetailSheet(ExcelFileCreator s, string sheetName, string tmpPath, bool? open = null)
        {
            var crit = new OBVATO.Core.Filter.Criteria();
            AddMatterCriteria(crit, MatterEntity.Matter, OBVATO.Core.DataObjects.StandardAttributes.Matter_ClientId);
            if (open != null)
            {
                crit = new OBVATO.Core.Filter.Criteria();
                if (open == true)
                {
                    crit.Add(new OBVATO.Core.Filter.Criterion(MatterEntity.Matter, OBVATO.Core.DataObjects.LifetimeAttributes.Matter_CloseDate, null, OBVATO.Core.Filter.Criterion.Operators.IsNull));
                    if (Dates.End != null)
                    {
                        crit.Add(new OBVATO.Core.Filter.Criterion(MatterEntity.Matter, OBVATO.Core.DataObjects.LifetimeAttributes.Matter_CloseDate, Dates.End, OBVATO.Core.Filter.Criterion.Operators.GreaterThan), Criteria.LogicalOperartors.Or);
                    }
                }
                else
                {
                    if (Dates.End != null)
                    {
                        crit.Add(new OBVATO.Core.Filter.Criterion(MatterEntity.Matter, OBVATO.Core.DataObjects.LifetimeAttributes.Matter_CloseDate, Dates.End, OBVATO.Core.Filter.Criterion.Operators.LessThanOrEqual));
                    }
                    else
                    {
                        crit.Add(new OBVATO.Core.Filter.Criterion(MatterEntity.Matter, OBVATO.Core.DataObjects.LifetimeAttributes.Matter_CloseDate, null, OBVATO.Core.Filter.Criterion.Operators.IsNotNull));
                    }
                }
            }
            var matters = new OBVATO.Core.DataObjects.MatterCollection(Context);
            var matterIds = matters.GetIds(null, crit);
            var reportItems = new List<OBVATO.Core.BusinessTools.BTMatterDetailedReportItem>();
            var chrono1 = LoggerHelper.GetWatch(Log, OBVATO.Utilities.Logging.Logger.Level.Info);

            // Blocks are processed one after another, so the rows keep the order of matterIds,
            // which the fill-down below relies on.
            foreach (var oneBlock in matterIds.Partition(1000))
            {
                var chronoB = LoggerHelper.GetWatch(Log, OBVATO.Utilities.Logging.Logger.Level.Info);
                reportItems.AddRange(OBVATO.Core.BusinessTools.BTMatterReportGenerator.GetJCMatterDetailedReport(this.UnrestrictedContext, oneBlock.ToArray(), new JCProgress(), new CancellationToken()));
                LoggerHelper.LogWatch(Log, chronoB, "Traitement d'un bloc de 1000 dossier : {0}", OBVATO.Utilities.Logging.Logger.Level.Info);
            }
            LoggerHelper.LogWatch(Log, chrono1, "Total pour les " + matterIds.Count.ToString() + " dossiers : {0}", OBVATO.Utilities.Logging.Logger.Level.Info);

            // The detail columns also take m_UseDataConversion, unlike the preferences columns.
            var columns = BTExcelColumns.GetMatterDetailColumns(Context, m_UseDataConversion);
            // This timer covers both the fill-down loop and the dataset creation.
            var chrono2 = LoggerHelper.GetWatch(Log, OBVATO.Utilities.Logging.Logger.Level.Info);

            List<OBVATO.Core.BusinessTools.BTMatterDetailedReportItem> allList = new List<OBVATO.Core.BusinessTools.BTMatterDetailedReportItem>(reportItems.OfType<OBVATO.Core.BusinessTools.BTMatterDetailedReportItem>());

            // Rows without a client number are treated as follow-on rows of the last row that had
            // one; itemWithContent tracks that row and starts at the first row.
            BTMatterDetailedReportItem itemWithContent = allList.FirstOrDefault();

            // Example: rows A (client number set), B and C (both empty) leave A as
            // itemWithContent, so B and C both receive A's fourteen copied fields. If the first
            // row has no client number, it copies from itself and stays as it is. On an empty list
            // the loop does nothing.
            foreach (BTMatterDetailedReportItem dataRow in allList)
            {
                if (!string.IsNullOrEmpty(dataRow.ClientNumber))
                    itemWithContent = dataRow;
                else
                {
                    // Only these fields are copied; every other field keeps the follow-on row's
                    // own value.
                    dataRow.ClientNumber = itemWithContent.ClientNumber;
                    dataRow.Office = itemWithContent.Office;
                    dataRow.MatterType = itemWithContent.MatterType;
                    dataRow.MatterState = itemWithContent.MatterState;
                    dataRow.Description = itemWithContent.Description;
                    dataRow.ClientId = itemWithContent.ClientId;
                    dataRow.ClientName = itemWithContent.ClientName;
                    dataRow.ClientNoRef = itemWithContent.ClientNoRef;
                    dataRow.ERDId = itemWithContent.ERDId;
                    dataRow.ERDName = itemWithContent.ERDName;
                    dataRow.ERCId = itemWithContent.ERCId;
                    dataRow.ERCName = itemWithContent.ERCName;
                    dataRow.OpenDate = itemWithContent.OpenDate;
                    dataRow.CloseDate = itemWithContent.CloseDate;
                }
            }

            // The dataset is built from the filled-in list, so the copied values reach the sheet.
            var set = ExcelDataSet.CreateDataSet(columns, allList, sheetName);

            LoggerHelper.LogWatch(Log, chrono2, "Création du Dataset : {0}", OBVATO.Utilities.Logging.Logger.Level.Info);
            var chrono3 = LoggerHelper.GetWatch(Log, OBVATO.Utilities.Logging.Logger.Level.Info);

            // The formats are passed in column order, matching the dataset columns built from the
            // same list.
            SaveSheet(s, set, columns.Select(x => x.Format).ToArray(), tmpPath, sheetName);

            LoggerHelper.LogWatch(Log, chrono3, "Export Excel : {0}", OBVATO.Utilities.Logging.Logger.Level.Info);

        }
    }
}
