/*
 * Builds parts of a spreadsheet report: a general ledger sheet with one row per posting, and sets
 * of classification columns that can be added to matter, time-entry and invoiced-activity rows.
 * The ledger method loads transactions filtered by date and sorted, adds source sub-ledger and
 * matter/client details to each row, then writes the rows through the shared dataset and sheet
 * helpers with the columns chosen by the m_UseDataConversion flag. Each classification helper
 * loads every matching classification link once and groups the links by definition id. It then
 * adds one column per definition, and that column's lambda looks up a row's value through
 * GetClassificationValue only when the cell is produced. The helpers must run before the column
 * set is used to produce rows, because the cells depend on the lookups captured at that point.
 */
using OBVATO.Business;
using OBVATO.Business.Model;
using OBVATO.Business.Model.Validation;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.BusinessTools.Time;
using OBVATO.Core.Conflict;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator;
using OBVATO.Core.Filter;
using OBVATO.Core.Matters;
using OBVATO.Core.Parser;
using OBVATO.SYRANOR;
using OBVATO.SYRANOR.Access;
using OBVATO.SYRANOR.Access.Lists;
using OBVATO.DataContracts;
using OBVATO.MesuroMaitre.DataContracts;
using OBVATO.Utilities;
using OBVATO.Classes;
using OBVATO.Utilities.Excel;
using OBVATO.Utilities.Json;
using OBVATO.Utilities.Logging;
using Stimulsoft.Base.ServiceContracts.Setting;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.AccessControl;
using System.Data;
using System.Security.Principal;
using OBVATO.Core.Benchmark;
using OBVATO.ValriRio.Fields;

namespace OBVATO.Reporting.Builder
{
    public partial class GLAndActivityXltm : BaseXltmReport, IReportBuilder
    {
        public int[] ActivityIds {get; set;}

        /// <summary>
        /// Flat row for a single matter metadata entry, identified by section, field and key, with
        /// separate nullable slots for text, date, date-time, integer and amount values plus an
        /// Order.
        /// </summary>
        protected class MatterMetaDataVItem
        {
            public string MatterNumber { get; set; }
            public string Section { get; set; }
            public string Field { get; set; }
            public string Key { get; set; }
            public string TextValue  { get; set; }
            public DateTime? DateValue { get; set; }
            public DateTime? DateTimeValue { get; set; }
            public int? NumberValue { get; set; }
            public decimal? AmountValue { get; set; }
            public int Order { get; set; }
        }

        /// <summary>
        /// Row for a matter's mandate form: applicant, approving and assignee names, ten free-text
        /// section slots and a question/answer pair.
        /// </summary>
        protected class MatterJurisMandatFormItem
        {
            public string MatterNumber { get; set; }
            public string ApplicantName { get; set; }
            public string ApprovingName { get; set; }
            public string JurisMandatAssigneeName { get; set; }

            public string FirstSection { get; set; }
            public string SecondSection { get; set; }
            public string ThirdSection { get; set; }
            public string FourthSection { get; set; }
            public string FiveSection { get; set; }
            public string SixSection { get; set; }
            public string SevenSection { get; set; }
            public string EigthSection { get; set; }
            public string NineSection { get; set; }
            public string TenSection { get; set; }
         

            public string Answer { get; set; }
            public string Question { get; set; }

        }

        /// <summary>
        /// The logger is created on first read and reused on later reads.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("GLAndActivityXltm");
                return m_logger;
            }
        }



      

        /// <summary>
        /// Rows are generated per posting, so a transaction with three postings yields three rows
        /// that repeat the same transaction, source and matter fields and differ only in the
        /// account and amount columns.
        /// </summary>
        protected void PopulateF360GeneralLedgerSheet(ExcelFileCreator s, string sheetName, string tmpPath)
        {
            int total = 0, done = 0;
            GLTransactionCollection allTransactions = new GLTransactionCollection(Context);
            SortDescriptor sortDescriptor = allTransactions.SortDescriptor;
            // Sorting by date and then by Id keeps the order of same-day transactions stable from
            // one run to the next.
            sortDescriptor.Add(LedgerEntity.GLTransaction, GLTransactionAttributes.TransDate, SortOrder.Ascending);
            sortDescriptor.Add(LedgerEntity.GLTransaction, StandardAttributes.Id, SortOrder.Ascending);
            string[] loadingProperties = null;

            Criteria filterCriteria = new Criteria();

            // Only transactions whose TransDate passes this report's date-range filter are loaded.
            this.AddDateRangeCriteria(filterCriteria, LedgerEntity.GLTransaction, GLTransactionAttributes.TransDate);

            allTransactions.Load(filterCriteria, 0, 0);
            List<GLTransRowViewModel> viewModels = new List<GLTransRowViewModel>();
            foreach (var transaction in allTransactions)
            {
                // Postings are emitted in ascending Id order within each transaction, which
                // matches the transaction-level Id tiebreak.
                foreach (GLPosting posting in transaction.Postings.OrderBy(x => x.Id))
                {
                    // A fresh view model per posting means transaction-level values are copied
                    // onto every posting row instead of being shared.
                    GLTransRowViewModel transvm = new GLTransRowViewModel(transaction);

                    // A sub-ledger source is looked up only for a positive RefObjectId. It is used
                    // only when its ClassId equals RefObjectClassId, so an id that resolves to an
                    // object of another class leaves the source and matter fields as the
                    // constructor set them.
                    if (transaction.RefObjectId > 0)
                    {
                        SubLedgerTransaction subTrans = OBVATO.Utilities.Singleton<SubLedgerTransactionCreator>.Instance.Create(transaction.RefObjectId, transaction.Context);
                        if (subTrans != null && subTrans.ClassId == transaction.RefObjectClassId)
                        {
                            transvm.SrcTransId = subTrans.Id;
                            transvm.SrcNumber = subTrans.Number;
                            transvm.TotalTransAmount = subTrans.TotalTransAmount;

                            // Matter details are read through a cache keyed by the sub-ledger
                            // transaction's matter id; a null result leaves the client and matter
                            // columns unset while the source columns are already filled.
                            RpMatterInfos mInfos = RpMatterInfos.CreateWithCache(subTrans.MatterId, transaction.Context);
                            if (mInfos != null)
                            {
                                transvm.ClientId = mInfos.ClientId;
                                transvm.ClientNumber = mInfos.ClientNumber;
                                transvm.ClientName = mInfos.ClientName;
                                transvm.MatterId = mInfos.MatterId;
                                transvm.MatterNumber = mInfos.MatterNumber;
                                transvm.MatterDescription = mInfos.MatterDescription;
                            }

                        }
                    }

                    // Null-conditional access lets a posting without an account or office produce
                    // null account number, group, name or office cells instead of failing.
                    transvm.AccountNumber = posting.AccountRef?.Number;
                    transvm.Office = posting.InfoBureau?.Identifiant;
                    transvm.Group = posting.AccountRef?.Group?.PathValue;
                    transvm.AccountName = posting.AccountRef?.Name?.Value;
                    transvm.Debit = posting.Debit;
                    transvm.Credit = posting.Credit;
                    // The normalized amount is derived by BTGL from the posting's account together
                    // with its debit and credit, not from debit and credit alone.
                    transvm.Normalized = BTGL.GetNormalizedAmount(posting.AccountRef, posting.Debit, posting.Credit);

                    viewModels.Add(transvm);
                }

               
            }

            // The column set, and so the layout of the sheet, depends on the m_UseDataConversion
            // flag.
            var activitiesColumns = BTExcelColumns.GetGeneralLedgerColumns(this.Context, this.m_UseDataConversion);
            // The dataset is first built from an empty list to set up its columns; the collected
            // rows are appended next in the order they were gathered.
            var dataset = ExcelDataSet.CreateDataSet(activitiesColumns, new List<GLTransRowViewModel>(),
                ModelStrings.Transactions);

            ExcelDataSet.AddRows(dataset, activitiesColumns, viewModels.OfType<GLTransRowViewModel>().ToList(),
                ModelStrings.Transactions);


            // Formats are taken in the same order as the columns, so each format lines up with its
            // column by position.
            this.SaveSheet(s, dataset, activitiesColumns.Select(x => x.Format).ToArray(), tmpPath, sheetName);

            
        }

      

        /// <summary>
        /// Id 0 returns an empty string without a lookup; an id that the cached creator cannot
        /// resolve also yields an empty string.
        /// </summary>
        private string GetActorName(int id)
        {
            if (id == 0)
                return "";

            Actor actor = OBVATO.Utilities.Singleton<ActorCachedCreator>.Instance.Create(id, this.Context);
            return actor != null ? actor.DisplayName : "";
        }

        /// <summary>
        /// Adds one column headed "Classification:" plus the definition name for each matter
        /// classification definition, in ascending definition Id order, with each cell resolved
        /// from the row's Id. When there are no definitions, no links are loaded and no columns are
        /// added.
        /// </summary>
        private void AddMatterMRIClassificationColumns(ExcelDataColumns<MatterReportItem> columns, Context context)
        {
            var classificationDefs = BTClassification.GetClassificationDef(context, new Type[] { typeof(Matter) });

            if(classificationDefs.Any())
            {
                ClassificationItemLinkCollection lnkCollection = new ClassificationItemLinkCollection(Context);
                Criteria lnkCriteria = new Criteria();
                // Links are loaded for every class id returned as derived from Matter, so rows for
                // any of those matter classes can find their classification.
                lnkCriteria.Add(new Criterion(ListEntity.ClassificationItemLink, ClassificationItemLinkAttributes.ObjectClassId, ClassIds.GetDerivedClassIds(typeof(Matter), true).ToArray(), Criterion.Operators.Contains), Criteria.LogicalOperartors.And);
                lnkCollection.SortDescriptor.Add(ListEntity.ClassificationItemLink, ClassificationItemLinkAttributes.ClassificationItemId, SortOrder.Ascending);
                lnkCollection.Load(lnkCriteria, 0, 0);

                // A lookup returns an empty sequence for a missing key, so a definition with no
                // links at all produces empty cells instead of throwing. Within each group, links
                // keep the ascending ClassificationItemId order from the load.
                var lnkLookup = lnkCollection.ToLookup(x=>x.ClassificationDefId);

                // Each loop iteration has its own def variable, so every column lambda captures
                // its own definition rather than the last one.
                foreach (ClassificationDef def in classificationDefs.OrderBy(x=>x.Id))
                {
                    columns.AddColumn("Classification:" + def.Name.ToString(), CellFormatting.Normal, (x) =>
                    {
                        return GetClassificationValue(def, x.Id, lnkLookup[def.Id]);
                    });
                }
            }
        }
        /// <summary>
        /// Same approach as the matter columns above, but for time-entry rows: cells are keyed on
        /// the row's MatterId and headers are prefixed "Dossier:".
        /// </summary>
        private void AddMatterTECIClassificationColumns(ExcelDataColumns<TECReportItem> columns, Context context)
        {
            var classificationDefs = BTClassification.GetClassificationDef(context, new Type[] { typeof(Matter) });

            if (classificationDefs.Any())
            {
                ClassificationItemLinkCollection lnkCollection = new ClassificationItemLinkCollection(Context);
                Criteria lnkCriteria = new Criteria();
                lnkCriteria.Add(new Criterion(ListEntity.ClassificationItemLink, ClassificationItemLinkAttributes.ObjectClassId, ClassIds.GetDerivedClassIds(typeof(Matter), true).ToArray(), Criterion.Operators.Contains), Criteria.LogicalOperartors.And);
                lnkCollection.SortDescriptor.Add(ListEntity.ClassificationItemLink, ClassificationItemLinkAttributes.ClassificationItemId, SortOrder.Ascending);
                lnkCollection.Load(lnkCriteria, 0, 0);

                var lnkLookup = lnkCollection.ToLookup(x => x.ClassificationDefId);

                foreach (ClassificationDef def in classificationDefs.OrderBy(x => x.Id))
                {
                    columns.AddColumn("Dossier:" + def.Name.ToString(), CellFormatting.Normal, (x) =>
                    {
                        return GetClassificationValue(def, x.MatterId, lnkLookup[def.Id]);
                    });
                }
            }
        }

        /// <summary>
        /// Activity classification columns for time-entry rows, keyed on the row Id (the activity) and prefixed
        /// "Activite:".
        /// </summary>
        private void AddActivityTECIClassificationColumns(ExcelDataColumns<TECReportItem> columns, Context context)
        {
            // Definitions here are requested for Activity rather than Matter.
            var classificationDefs = BTClassification.GetClassificationDef(context, new Type[] { typeof(Activity) });

            if (classificationDefs.Any())
            {
                ClassificationItemLinkCollection lnkCollection = new ClassificationItemLinkCollection(Context);
                Criteria lnkCriteria = new Criteria();
                // Unlike the matter helpers, this one uses Equal on the single class id for
                // Activity, so only links on that exact class are loaded.
                lnkCriteria.Add(new Criterion(ListEntity.ClassificationItemLink, ClassificationItemLinkAttributes.ObjectClassId, ClassIds.Get(typeof(Activity)), Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
                lnkCollection.SortDescriptor.Add(ListEntity.ClassificationItemLink, ClassificationItemLinkAttributes.ClassificationItemId, SortOrder.Ascending);
                lnkCollection.Load(lnkCriteria, 0, 0);

                var lnkLookup = lnkCollection.ToLookup(x=>x.ClassificationDefId);

                foreach (ClassificationDef def in classificationDefs.OrderBy(x => x.Id))
                {
                    columns.AddColumn("Activite:" + def.Name.ToString(), CellFormatting.Normal, (x) =>
                    {
                        return GetClassificationValue(def, x.Id, lnkLookup[def.Id]);
                    });
                }
            }
        }
        /// <summary>
        /// Matter classification for invoiced-activity rows, keyed on each row's MatterId and
        /// prefixed "Dossier:". It uses the same derived-class link load as the other matter
        /// helpers.
        /// </summary>
        private void AddMatterVMClassificationColumns(ExcelDataColumns<InvoicedActivityViewModel> columns, Context context)
        {
            var classificationDefs = BTClassification.GetClassificationDef(context, new Type[] { typeof(Matter) });

            if (classificationDefs.Any())
            {
                ClassificationItemLinkCollection lnkCollection = new ClassificationItemLinkCollection(Context);
                Criteria lnkCriteria = new Criteria();
                lnkCriteria.Add(new Criterion(ListEntity.ClassificationItemLink, ClassificationItemLinkAttributes.ObjectClassId, ClassIds.GetDerivedClassIds(typeof(Matter), true).ToArray(), Criterion.Operators.Contains), Criteria.LogicalOperartors.And);
                lnkCollection.SortDescriptor.Add(ListEntity.ClassificationItemLink, ClassificationItemLinkAttributes.ClassificationItemId, SortOrder.Ascending);
                lnkCollection.Load(lnkCriteria, 0, 0);

                var lnkLookup = lnkCollection.ToLookup(x => x.ClassificationDefId);

                foreach (ClassificationDef def in classificationDefs.OrderBy(x => x.Id))
                {
                    columns.AddColumn("Dossier:" + def.Name.ToString(), CellFormatting.Normal, (x) =>
                    {
                        return GetClassificationValue(def, x.MatterId, lnkLookup[def.Id]);
                    });
                }
            }
        }

        /// <summary>
        /// Activity classification columns for invoiced-activity rows, keyed on ActivityId.
        /// </summary>
        private void AddActivityVMClassificationColumns(ExcelDataColumns<InvoicedActivityViewModel> columns, Context context)
        {
            var classificationDefs = BTClassification.GetClassificationDef(context, new Type[] { typeof(Activity) });

            if (classificationDefs.Any())
            {
                ClassificationItemLinkCollection lnkCollection = new ClassificationItemLinkCollection(Context);
                Criteria lnkCriteria = new Criteria();
                // This uses the same single-class Equal filter as the time-entry activity helper,
                // so both activity column sets are built from the same set of links.
                lnkCriteria.Add(new Criterion(ListEntity.ClassificationItemLink, ClassificationItemLinkAttributes.ObjectClassId, ClassIds.Get(typeof(Activity)), Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
                lnkCollection.SortDescriptor.Add(ListEntity.ClassificationItemLink, ClassificationItemLinkAttributes.ClassificationItemId, SortOrder.Ascending);
                lnkCollection.Load(lnkCriteria, 0, 0);

                var lnkLookup = lnkCollection.ToLookup(x=>x.ClassificationDefId);

                foreach (ClassificationDef def in classificationDefs.OrderBy(x => x.Id))
                {
                    columns.AddColumn("Activite:" + def.Name.ToString(), CellFormatting.Normal, (x) =>
                    {
                        return GetClassificationValue(def, x.ActivityId, lnkLookup[def.Id]);
                    });
                }
            }
        }

       

       

        /// <summary>
        /// Returns the value of the first link for objectId whose item is among the definition's
        /// flattened items, or an empty string if there is none. For example, if the links under a
        /// definition for object 5 point to items 12 and 40, and both items belong to the
        /// definition, item 12 wins because the links are in ascending item order.
        /// </summary>
        private string GetClassificationValue(ClassificationDef def, int objectId, IEnumerable<ClassificationItemLink> links)
        {
            // The membership check skips a link that is grouped under this definition but whose
            // item id is not in the definition's flattened items. Such a link never supplies a
            // value, which also protects the indexer on the next lines.
            var link = links.FirstOrDefault(x => x.ObjectId == objectId && def.Items.GetFlatDictionaryItems().Keys.Contains(x.ClassificationItemId));
            if(link != null)
            {
                var item = def.Items.GetFlatDictionaryItems()[link.ClassificationItemId];
                // The cell text is the item's Value converted with ToString, not the item id.
                return item.Value.ToString();
            }
            return "";
        }
    }
}
