/*
 * Builds two worksheets describing the custom metadata of matters. The horizontal sheet has one
 * row per matter and one column per custom field key. The vertical sheet has one row per matter
 * and field value. Both fetch the matter report list with criteria prepared under the unrestricted
 * context, then read the matter-type classification to find each type's custom field definitions.
 * Section and field labels come from the current thread culture's two-letter language, falling
 * back to the first non-empty label. The horizontal sheet writes through SaveSheet, which raises
 * NotifySheetDataSetFilled first; the vertical sheet calls ReplaceDataSet directly.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using OBVATO.Business.Model;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Conflict;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator;
using OBVATO.Core.DocMetaData.Publipostage;
using OBVATO.Core.Filter;
using OBVATO.Core.MetaData;
using OBVATO.SYRANOR.DataObjects;
using OBVATO.Utilities;
using OBVATO.Utilities.Excel;

namespace OBVATO.Reporting.Builder
{
    public partial class GLAndActivityXltm : BaseXltmReport, IReportBuilder
    {
        /// <summary>
        /// Gathers every custom field definition across all matter types, merges definitions
        /// sharing a key (ignoring case) into one column, and fills each cell through
        /// GetCustomMatterData using the resulting key map.
        /// </summary>
        protected void PopulateMatterMetaDataHIdSheet(ExcelFileCreator s, string sheetName, string tmpPath)
        {
            MatterReport matterData = null;

            Context context = this.UnrestrictedContext;
            Criteria matterCriteria = new Criteria();
            AddMatterCriteria(matterCriteria, IndexedDataEntity.Matter, StandardAttributes.All);
            var criteria = BTMatter.BuildIndexedMatterPresetCriteria(matterCriteria, null, context, false, true);
            // The criteria are prepared with the unrestricted context, while the report list
            // itself is fetched with this.Context.
            matterData = BTMatter.GetMatterReportList(this.Context, null, null, null, criteria, null, 0, 0);

            string language = System.Threading.Thread.CurrentThread.CurrentCulture.TwoLetterISOLanguageName.ToLower();

            // Keyed by "matterTypeId|fieldKey", so the same field key defined under two matter
            // types yields two entries; each value holds the field key and its data type.
            var allCustoms = new Dictionary<string, Tuple<string, CustomMatterMetaDataType>>();

            var matterTypes = BTClassification.GetClassificationDef(context, OBVATO.Classes.ClassificationSystemIds.MatterTypes, true);

            // Definitions are only collected when both the section and the field resolve to a
            // non-empty label, so unlabeled ones get no column.
            foreach (var item in matterTypes.Items.GetRecursiveList())
            {
                var sections = item.MatterTypeDef.CustomMetaDataDefSections;

                if (sections != null)
                {
                    foreach (var section in sections.Where(x => x.CustomMetaDataDefs != null))
                    {
                        var sectionName = "";
                        // Example: with language "fr" and SectionName {"en":"General","fr":""},
                        // the "fr" entry is empty, so the first non-empty value in enumeration
                        // order, "General", is used.
                        if (section.SectionName.ContainsKey(language))
                            sectionName = section.SectionName[language];
                        if (string.IsNullOrEmpty(sectionName))
                            sectionName = section.SectionName.Values.FirstOrDefault(x => !string.IsNullOrEmpty(x));


                        if (!string.IsNullOrEmpty(sectionName))
                        {
                            foreach (var customDef in section.CustomMetaDataDefs.Where(x => x.Label != null))
                            {
                                var customDefName = "";

                                if (customDef.Label.ContainsKey(language))
                                    customDefName = customDef.Label[language];
                                if (string.IsNullOrEmpty(customDefName))
                                    customDefName = customDef.Label.Values.FirstOrDefault(x => !string.IsNullOrEmpty(x));



                                if (!string.IsNullOrEmpty(customDefName))
                                {
                                    // Assigning through the indexer rather than Add means a
                                    // repeated type and key pair overwrites instead of throwing.
                                    string key = item.Id.ToString() + "|" + customDef.Key;

                                    allCustoms[key] = new Tuple<string, CustomMatterMetaDataType>(customDef.Key, customDef.DataType);
                                }
                            }
                        }
                    }
                }

            }

            var duplicateKeys = new List<string>();

            // Groups by field key ignoring case, so "Budget" and "BUDGET" from different matter
            // types land in one group.
            foreach (var grp in allCustoms.Values.GroupBy(x => x.Item1, StringComparer.OrdinalIgnoreCase).ToList())
            {
                if (grp.Select(x => x.Item2).Distinct().Count() > 1) // same key, different type
                {
                    foreach(var item in grp)
                    {
                        // Tuple has no == overload, so this compares references and finds the one
                        // dictionary entry that holds this exact tuple instance. Since every entry
                        // got its own instance, each item maps back to its own key.
                        duplicateKeys.Add(allCustoms.First(x=>x.Value == item).Key);
                    }
                    
                }

            }

            if(duplicateKeys.Any()) // sadly, cannot modify array item directly. Trying to modify will throw exception
            {
                foreach(var key in duplicateKeys)
                {
                    var orgvalue = allCustoms[key];
                    // Example: "Budget" as Decimal under type 5 and "budget" as Date under type 7
                    // become "Budget|Decimal" and "budget|Date", giving two separate columns.
                    Tuple<string, CustomMatterMetaDataType> newValue = new Tuple<string, CustomMatterMetaDataType>(orgvalue.Item1 + "|" + orgvalue.Item2.ToString() , orgvalue.Item2);
                    allCustoms[key] = newValue;
                }
            }


            // The number column is added first, so it stays leftmost ahead of the custom columns.
            var data = new ExcelDataColumns<MatterReportItem>(this.m_UseDataConversion); // classe permetant de selectionné les colone qui seront utilisé dans le fichier excel

            data.AddColumn(ColumnStrings.Col_Number, CellFormatting.Normal, (item) => item.Number);



            // Regrouping after the renaming merges entries that still share key and type, such as
            // two Decimal "Budget" entries. Columns are sorted by group key.
            foreach (var grp in allCustoms.Values.GroupBy(x => x.Item1, StringComparer.OrdinalIgnoreCase).OrderBy(x => x.Key))
            {
                // The cell format and the column name both come from the first entry of the group;
                // within a group, every entry shares the data type.
                var cm = grp.First().Item2;
                var format = CellFormatting.Normal;
                if (cm == CustomMatterMetaDataType.Date)
                    format = CellFormatting.Date;
                else if (cm == CustomMatterMetaDataType.Time)
                    format = CellFormatting.DateTime;
                else if (cm == CustomMatterMetaDataType.Integer)
                    format = CellFormatting.Integer;
                else if (cm == CustomMatterMetaDataType.Decimal || cm == CustomMatterMetaDataType.Decimal)
                    format = CellFormatting.Amount;


                var colname = grp.First().Item1;

                // colname is declared inside the loop, so each lambda keeps its own column name
                // for the later lookup against allCustoms.
                data.AddColumn(colname, format, (item) => GetCustomMatterData(item.Id, colname, context, allCustoms));
            }

            var dataTable = ExcelDataSet.CreateDataSet<MatterReportItem>(data, matterData.ToList(), ModelStrings.Matters);

            // The formatting array follows the order in which columns were added, matching the
            // dataset's column order.
            SaveSheet(s, dataTable, data.Select(x => x.Formatting).ToArray(), tmpPath, sheetName);
        }

        /// <summary>
        /// Raises NotifySheetDataSetFilled before checking DoNotGenerateXltmFile, so listeners
        /// receive the dataset even when no file is written.
        /// </summary>
        private void SaveSheet(ExcelFileCreator s, DataSet ds, CellFormatting[] formatting, string destination, string sheet_name)
        {
            this.NotifySheetDataSetFilled(ds);
            if (this.DoNotGenerateXltmFile)
                return;
            s.ReplaceDataSet(ds, formatting, destination, sheet_name);
        }

        /// <summary>
        /// Produces a long-format sheet: for each matter, one row per labeled field of its type's
        /// non-table sections, whether or not a value is stored. Table sections add one row per
        /// matching cell.
        /// </summary>
        protected void PopulateMatterMetaDataVSheet(ExcelFileCreator s, string sheetName, string tmpPath)
        {
            MatterReport matterData = null;

            Context context = this.UnrestrictedContext;
            Criteria matterCriteria = new Criteria();
            AddMatterCriteria(matterCriteria, IndexedDataEntity.Matter, StandardAttributes.All);
            var criteria = BTMatter.BuildIndexedMatterPresetCriteria(matterCriteria, null, context, false, true);
            matterData = BTMatter.GetMatterReportList(this.Context, null, null, null, criteria, null, 0, 0);

            string language = System.Threading.Thread.CurrentThread.CurrentCulture.TwoLetterISOLanguageName.ToLower();


            var matterTypes = BTClassification.GetClassificationDef(context, OBVATO.Classes.ClassificationSystemIds.MatterTypes, true);

            var allfields = new List<MatterMetaDataVItem>();

            // Every matter is loaded in full through MatterCreator to read its stored values, and
            // its type is looked up again by Id in the flattened classification list.
            foreach (var item in matterData)
            {
                var matter = OBVATO.Utilities.Singleton<MatterCreator>.Instance.Create(item.Id, context);
                var matterType = matterTypes.Items.GetRecursiveList().FirstOrDefault(x => x.Id == item.Type);

                // Matters whose type is missing or has no custom sections add no rows.
                if (matterType != null && matterType.MatterTypeDef != null && matterType.MatterTypeDef.CustomMetaDataDefSections != null)
                {
                    var sections = matterType.MatterTypeDef.CustomMetaDataDefSections;

                    foreach(var section in sections.Where(x => x.CustomMetaDataDefs != null))
                    {
                        var sectionName = "";
                        if (section.SectionName.ContainsKey(language))
                            sectionName = section.SectionName[language];
                        if (string.IsNullOrEmpty(sectionName))
                            sectionName = section.SectionName.Values.FirstOrDefault(x => !string.IsNullOrEmpty(x));

                        if(!string.IsNullOrEmpty(sectionName))
                        {
                            // Table sections draw their values from every table stored on the
                            // matter. Only cells whose key matches one of this section's
                            // definitions produce a row.
                            if (section.IsTable)
                            {
                                if (matter != null && matter.CustomMetaData != null && matter.CustomMetaData.Tables != null && matter.CustomMetaData.Tables.Any())
                                {
                                    var tables = matter.CustomMetaData.Tables.Select(x => x.Rows).ToList();

                                    if(tables != null && tables.Any())
                                    {
                                        // iterate the tables
                                        foreach (var tablerow in tables)
                                        {
                                            // order counts rows from 1 within each table and
                                            // restarts for the next table. It becomes the
                                            // row-number sort key in the final ordering.
                                            int order = 0;
                                            foreach (var row in tablerow)
                                            {
                                                order++;
                                                foreach (var keyValue in row.Values)
                                                {


                                                    var customDef = section.CustomMetaDataDefs.Where(x => x.Key == keyValue.Key).FirstOrDefault();
                                                    if (customDef != null)
                                                    {
                                                        var customDefName = "";

                                                        if (customDef.Label.ContainsKey(language))
                                                            customDefName = customDef.Label[language];
                                                        if (string.IsNullOrEmpty(customDefName))
                                                            customDefName = customDef.Label.Values.FirstOrDefault(x => !string.IsNullOrEmpty(x));



                                                        if (!string.IsNullOrEmpty(customDefName))
                                                        {
                                                            var fieldX = new MatterMetaDataVItem();

                                                            fieldX.MatterNumber = item.Number;
                                                            fieldX.Section = sectionName;
                                                            fieldX.Field = customDefName;
                                                            fieldX.Key = customDef.Key;
                                                            fieldX.Order = order;


                                                            // SetDataType receives the definition and the stored
                                                            // key/value pair, so it can place the value in the
                                                            // typed column for that definition.
                                                            SetDataType(fieldX, customDef, keyValue, context);

                                                            allfields.Add(fieldX);
                                                        }
                                                    }
                                                }
                                            }
                                        }

                                    }
                                }
                            }
                            else
                            {
                                // Non-table sections emit one row per labeled definition. When the
                                // matter has no stored value for the key, SetDataType is skipped
                                // and the row keeps only its identifying columns.
                                foreach (var customDef in section.CustomMetaDataDefs.Where(x => x.Label != null))
                                {
                                    var customDefName = "";

                                    if (customDef.Label.ContainsKey(language))
                                        customDefName = customDef.Label[language];
                                    if (string.IsNullOrEmpty(customDefName))
                                        customDefName = customDef.Label.Values.FirstOrDefault(x => !string.IsNullOrEmpty(x));

                                    if (!string.IsNullOrEmpty(customDefName))
                                    {
                                        var fieldX = new MatterMetaDataVItem();

                                        fieldX.MatterNumber = item.Number;
                                        fieldX.Section = sectionName;
                                        fieldX.Field = customDefName;
                                        fieldX.Key = customDef.Key;


                                        if (matter != null && matter.CustomMetaData != null && matter.CustomMetaData.CustomMatterMetaDataKeyValues != null && matter.CustomMetaData.CustomMatterMetaDataKeyValues.Any())
                                        {
                                            var keyValue = matter.CustomMetaData.CustomMatterMetaDataKeyValues.FirstOrDefault(x => x.Key == customDef.Key);
                                            if (keyValue != null)
                                            {
                                                SetDataType(fieldX, customDef, keyValue, context);
                                            }
                                        }





                                        allfields.Add(fieldX);
                                    }
                                }
                            }

                            
                        }
                    }
                    
                }
            }


            // Data conversion is passed as true here instead of m_UseDataConversion. The French
            // headers are literal column names.
            var data = new ExcelDataColumns<MatterMetaDataVItem>(true); // classe permetant de selectionné les colone qui seront utilisé dans le fichier excel

            data.AddColumn(ColumnStrings.Col_Number, CellFormatting.Normal, (item) => item.MatterNumber);
            data.AddColumn("Section", CellFormatting.Normal, (item) => item.Section);
            data.AddColumn("Champs", CellFormatting.Normal, (item) => item.Field);
            data.AddColumn("IDUnique", CellFormatting.Normal, (item) => item.Key);
            data.AddColumn("Text", CellFormatting.Normal, (item) => item.TextValue);
            data.AddColumn("Nombre", CellFormatting.Integer, (item) => item.NumberValue);
            data.AddColumn("Montant", CellFormatting.Amount, (item) => item.AmountValue);
            data.AddColumn("Date", CellFormatting.Date, (item) => item.DateValue);
            data.AddColumn("DateHeure", CellFormatting.DateTime, (item) => item.DateTimeValue);

            // Sorting by matter number, section, table row order and field label keeps each
            // matter's fields together, with table cells grouped per row.
            var dataTable = ExcelDataSet.CreateDataSet<MatterMetaDataVItem>(data, allfields.OrderBy(x=>x.MatterNumber).ThenBy(x=>x.Section).ThenBy(x=>x.Order).ThenBy(x=>x.Field).ToList(), ModelStrings.Matters);

            // Writing directly bypasses SaveSheet, so NotifySheetDataSetFilled is not raised and
            // DoNotGenerateXltmFile is not consulted for this sheet.
            s.ReplaceDataSet(dataTable, data.Select(x => x.Formatting).ToArray(), tmpPath, sheetName);
        }
    }
}
