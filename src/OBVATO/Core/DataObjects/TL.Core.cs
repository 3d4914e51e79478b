/*
 * Defines report collections and their filter sets for template guides, identification numbers,
 * expense accounts and invoice drafts. Each report derives from BaseReport<T> and supplies two
 * hooks: GetDAInstance picks the data access collector that fetches rows, and CreateInstance turns
 * each row's attribute collection into a typed item. The filter collections map string keys to
 * filter objects; Initialize adds the default filters (here, all of them) before calling the base
 * initialization. InvoiceDraftReport can also fetch the matters its items refer to, through
 * LoadMatters, and attach them back to the items with AssignMatters.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Only the data access collector differs from the other template guide reports; items are
    /// built by the shared TemplateGuideReport.CreateInstance.
    /// </summary>
    public class FinancialTemplateGuideReport
        : TemplateGuideReport
    {
        public FinancialTemplateGuideReport(Context context)
            : base(context) { }

        #region Fields

        private Logger m_logger;

        #endregion

        #region Data Access

        internal override DataAccessCollector GetDAInstance()
        { return new DAFinancialTemplateGuideReport(Context.Storage); }

        #endregion

        #region Logger

        /// <summary>
        /// Creates the logger on first access and caches it in m_logger, so later calls reuse the
        /// same instance.
        /// </summary>
        private Logger Log
        { get { return m_logger = m_logger ?? Logger.GetLogger("OBVATO.Core.DataObjects.FinancialTemplateGuideReport"); } }

        #endregion
    }

    /// <summary>
    /// Same shape as FinancialTemplateGuideReport, but rows come from DAFileDefinitionGuideReport.
    /// </summary>
    public class FileDefinitionGuideReport
        : TemplateGuideReport
    {
        public FileDefinitionGuideReport(Context context)
            : base(context) { }

        #region Fields

        private Logger m_logger;

        #endregion

        #region Data Access

        internal override DataAccessCollector GetDAInstance()
        { return new DAFileDefinitionGuideReport(Context.Storage); }

        #endregion

        #region Logger

        private Logger Log
        { get { return m_logger = m_logger ?? Logger.GetLogger("OBVATO.Core.DataObjects.FileDefinitionGuideReport"); } }

        #endregion
    }

    /// <summary>
    /// Same shape as the other template guide reports, but rows come from
    /// DATimetableTemplateGuideReport.
    /// </summary>
    public class TimetableTemplateGuideReport
        : TemplateGuideReport
    {
        public TimetableTemplateGuideReport(Context context)
            : base(context) { }

        #region Fields

        private Logger m_logger;

        #endregion

        #region Data Access

        internal override DataAccessCollector GetDAInstance()
        { return new DATimetableTemplateGuideReport(Context.Storage); }

        #endregion

        #region Logger

        private Logger Log
        { get { return m_logger = m_logger ?? Logger.GetLogger("OBVATO.Core.DataObjects.TimetableTemplateGuideReport"); } }

        #endregion
    }

    /// <summary>
    /// Shared base for the three template guide reports: subclasses provide the data access
    /// collector, and this class turns every fetched row into a TemplateGuideReportItem bound to
    /// the same Context.
    /// </summary>
    public abstract class TemplateGuideReport
        : BaseReport<TemplateGuideReportItem>
    {
        public TemplateGuideReport(Context context)
            : base(context) { }

        #region Fields

        private Logger m_logger;

        #endregion

        #region Abstraction

        protected override TemplateGuideReportItem CreateInstance(JCAttributeCollection attributes)
        { return new TemplateGuideReportItem(attributes, Context); }


        #endregion

        #region Logger

        private Logger Log
        { get { return m_logger = m_logger ?? Logger.GetLogger("OBVATO.Core.DataObjects.TemplateGuideReport"); } }

        #endregion
    }

    public class IdNumberReport
        : BaseReport<IdNumberReportItem>
    {
        public IdNumberReport(Context context)
            : base(context) { }


        #region Fields

        private string m_language;
        private Logger m_logger;

        #endregion

        #region Data Access

        internal override DataAccessCollector GetDAInstance()
        {
            // Passes the two-letter language code of the context culture, for example "fr" for a
            // French culture, so the collector can select language-specific data.
            return new DAIdNumberReport(Context.Storage, Context.Culture.TwoLetterISOLanguageName);
        }
        #endregion

        #region Abstraction

        protected override IdNumberReportItem CreateInstance(JCAttributeCollection attributes) { return new IdNumberReportItem(attributes, Context); }

        #endregion

        #region Logger

        private Logger Log
        { get { return m_logger = m_logger ?? Logger.GetLogger("OBVATO.Core.DataObjects.IdNumberReport"); } }

        #endregion
    }

    /// <summary>
    /// Filter set for IdNumberReport; the three key constants are the values CreateFilter accepts,
    /// and every filter it builds shares the "idNumber" group key so they are grouped together.
    /// </summary>
    public class IdNumberReportFilters : FilterCollection
    {
        public const string c_DateKey = "date";
        public const string c_DescriptorKey = "descriptor";
        public const string c_Jurisdiction = "jurisdiction";

        public const string c_IdNumberFilterGroup = "idNumber";

        public IdNumberReportFilters(Context context) : base(context) { }

        /// <summary>
        /// Filters must be added before base.Initialize runs, so the base initialization sees the
        /// full set.
        /// </summary>
        public override void Initialize(bool loadItems = true)
        {
            var defaultFilters = GetDefaultFilters(loadItems);

            // GetDefaultFilters returns GetAllFilters here, so all three filters are added.
            if (defaultFilters != null && defaultFilters.Any()) AddRange(defaultFilters);

            base.Initialize(loadItems: loadItems);
        }

        /// <summary>
        /// Keys other than the three constants are passed to the base collection, which decides
        /// what to return for them.
        /// </summary>
        public override IFilter CreateFilter(string key, bool loadItems = true)
        {
            switch (key)
            {
                case c_DateKey: return CreateDateFilter();
                case c_DescriptorKey: return CreateDescriptorFilter(loadItems);
                case c_Jurisdiction: return CreateJurisdictionFilter(loadItems);

                // Keys not handled here, such as keys the base collection knows about, are
                // resolved by the base class.
                default: return base.CreateFilter(key, loadItems);
            }
        }

        /// <summary>
        /// The date filter is built the same way whatever loadItems is; only the descriptor and
        /// jurisdiction filters use the flag to decide whether to fill in their selectable items.
        /// </summary>
        public override IEnumerable<IFilter> GetAllFilters(bool loadItems = false)
        {
            return new List<IFilter>
            {
                CreateDateFilter(),
                CreateDescriptorFilter(loadItems),
                CreateJurisdictionFilter(loadItems)
            };
        }

        public override IEnumerable<IFilter> GetDefaultFilters(bool loadItems = false)
        { return GetAllFilters(loadItems); }


        public override void SyncFilters(
            Context context,
            string[] searchWords = null,
            ICriteria additionalCriteria = null,
            bool syncWithSearchWordsOnly = true
            )
        {
            // The id-number specific synchronization runs first, then the base synchronization
            // with the same arguments.
            BTIdNumber.SyncFilters(context, this, searchWords, additionalCriteria, syncWithSearchWordsOnly);
            base.SyncFilters(context, searchWords, additionalCriteria, syncWithSearchWordsOnly);
        }

        #region Base Filters

        private IFilter CreateDateFilter()
        {
            // Filters id numbers on their lifetime, using the Start and End attributes as the two
            // bounds of each date range.
            return new MultiDateRangeFilter(
                "Date",
                IdNumberReportFilters.c_DateKey,
                BusinessEntity.IdNumber,
                LifetimeAttributes.Start,
                LifetimeAttributes.End
            )
            {
                GroupKey = IdNumberReportFilters.c_IdNumberFilterGroup,
                GroupName = CoreStrings.OtherNameRelation
            };
        }

        private IFilter CreateDescriptorFilter(bool loadItems = true)
        {
            // AsAlias ties the filter to the DescriptorId column of the report rows, while the
            // filter itself targets the descriptor entity's Description attribute.
            var filter = new IntArrayINFilter(
                CoreStrings.TxtIdNumberDescriptor,
                c_DescriptorKey,
                BusinessEntity.IdNumberDescriptor,
                IdNumberDescriptorAttributes.Description)
            {
                AsAlias = IdNumberReportAttributes.DescriptorId,
                GroupKey = IdNumberReportFilters.c_IdNumberFilterGroup,
                GroupName = CoreStrings.IdNumberCollectionTitle
            };
            // When loadItems is true, each entry of the "id_number_type" localizable string list
            // becomes one option, with the string's id as value and its localized text as label.
            if (loadItems)
                foreach (LocalizableString item in LocalizableStringManager.Instance.GetStringList("id_number_type", Context))
                    filter.Add(new FilterItem(item.Id, item.Value, false));

            return filter;
        }

        private IFilter CreateJurisdictionFilter(bool loadItems = true)
        {
            // The classification is read even when loadItems is false; its items are only touched
            // inside the loadItems branch below.
            ClassificationDef def = BTClassification.GetClassificationDef(Context, ClassificationSystemIds.OtherNameJuridictions, false);
            var filter = new IntArrayINTreeViewFilter(
                CoreStrings.TxtJuridiction2,
                c_Jurisdiction,
                BusinessEntity.IdNumber,
                IdNumberAttributes.JurisdictionId,
                false)
            {
                AsAlias = IdNumberReportAttributes.JurisdictionId,
                GroupKey = c_IdNumberFilterGroup,
                GroupName = CoreStrings.IdNumberCollectionTitle
            };

            // Because of the && short-circuit, def.Items is read only when loadItems is true; each
            // top-level item is then added in order of its display text, with no parent.
            if (loadItems && def.Items.Count > 0)
                foreach (ClassificationItem folder in def.Items.OrderBy(x => x.Value.Value))
                    AddSubJurisdictionFilter(filter, folder, null);

            return filter;
        }

        /// <summary>
        /// Adds the folder as a tree node under parent, then recurses into its children sorted by
        /// display text. For folders "B" and "A", "A" and its whole subtree are added before "B".
        /// </summary>
        private void AddSubJurisdictionFilter(IntArrayINTreeViewFilter filter, ClassificationItem folder, TreeViewFilterItem parent)
        {
            var currentFolder = new TreeViewFilterItem(folder.Id, folder.Value.Value, false);
            // The node must be added before the recursion, because the children are attached to
            // currentFolder as their parent.
            filter.Add(currentFolder, parent);
            foreach (ClassificationItem child in folder.Children.Cast<ClassificationItem>().OrderBy(x => x.Value.Value))
            {
                AddSubJurisdictionFilter(filter, child, currentFolder);
            }
        }
        #endregion
    }

    public class ExpenseAccountReport
        : BaseReport<ExpenseAccountReportItem>
    {
        public ExpenseAccountReport(Context context)
            : base(context) { }

        #region Fields

        private Logger m_logger;

        #endregion

        #region Data Access

        internal override DataAccessCollector GetDAInstance()
        { return new DAExpenseAccountReport(Context.Storage); }

        #endregion

        #region Abstraction

        protected override ExpenseAccountReportItem CreateInstance(JCAttributeCollection attributes)
        { return new ExpenseAccountReportItem(attributes, Context); }

        #endregion

        #region Logger

        private Logger Log
        { get { return m_logger = m_logger ?? Logger.GetLogger("OBVATO.Core.DataObjects.ExpenseAccountReport"); } }

        #endregion
    }

    /// <summary>
    /// Filter set for ExpenseAccountReport, with filters on sub-ledger transaction date, status and
    /// paid state, all in the "transaction" group.
    /// </summary>
    public class ExpenseAccountReportFilters :
        FilterCollection
    {
        public ExpenseAccountReportFilters(Context context) : base(context)
        {
        }

        public const string c_SubLedgerTransactionDateFilterKey = "subledger_transaction_date";
        public const string c_SubLedgerTransactionStatutDepenseFilterKey = "subledger_transaction_statut";
        public const string c_PaidFilterKey = "subledger_transaction_paid";


        public const string c_TransactionFilterGroup = "transaction";

        /// <summary>
        /// Initializes the collection.
        /// </summary>
        /// <param name="loadItems">If TRUE, (default) the method will initialize its properties, if FALSE
        /// the method will only need the collection.</param>
        public override void Initialize(bool loadItems = true)
        {
            // Same order as in IdNumberReportFilters: collect the defaults, add them, then run the
            // base initialization.
            var defaultFilters = GetDefaultFilters(loadItems);

            if (defaultFilters != null && defaultFilters.Any()) AddRange(defaultFilters);

            base.Initialize(loadItems: loadItems);
        }

        /// <summary>
        /// Builds a supported filter from its specified key.
        /// </summary>
        /// <param name="key">An identification key.</param>
        /// <param name="loadItems">TRUE to populate its items, FALSE for populating values only
        /// when requested.</param>
        /// <returns><b>NULL</b> If the filter is not supported.<br />An instance of a class
        /// implementing the <see cref="IFilter" /> interface otherwise.</returns>
        public override IFilter CreateFilter(string key, bool loadItems = true)
        {
            switch (key)
            {
                case c_SubLedgerTransactionDateFilterKey:
                    return CreateTransactionDateFilter();
                case c_SubLedgerTransactionStatutDepenseFilterKey:
                    return CreateTransactionStatutDepenseFilter();
                case c_PaidFilterKey:
                    // Only the paid filter receives loadItems; the status filter always comes back
                    // with its two options.
                    return CreatePaidFilter(loadItems);
                default:
                    return base.CreateFilter(key, loadItems);
            }
        }

        /// <summary>
        /// Returns all the filters that can possibly be handled by the current filter collection
        /// (even if those filters are beyond those included in
        /// <see cref="M:OBVATO.Core.Filter.FilterCollection.GetDefaultFilters(System.Boolean)" />...).
        /// </summary>
        /// <param name="loadItems">if TRUE, loads the items of
        /// <see cref="I:OBVATO.Core.Filter.IHasGroupedItems" />filters returned. FALSE otherwise.</param>
        /// <returns>An enumeration of filters.</returns>
        public override IEnumerable<IFilter> GetAllFilters(bool loadItems = false)
        {
            var filters = new List<IFilter>();
            // AddIfNotNull keeps the list free of missing filters; the three builders here each
            // return a new instance.
            filters.AddIfNotNull(CreateTransactionDateFilter());
            filters.AddIfNotNull(CreateTransactionStatutDepenseFilter());
            filters.AddIfNotNull(CreatePaidFilter(loadItems));
            return filters;
        }

        /// <summary>
        /// Returns all default filters, used when synchronizing the filter collection with a request.
        /// </summary>
        /// <param name="loadItems">if TRUE, loads the items of
        /// <see cref="I:OBVATO.Core.Filter.IHasGroupedItems" />filters returned. FALSE otherwise.</param>
        /// <returns>An enumeration of filters.</returns>
        public override IEnumerable<IFilter> GetDefaultFilters(bool loadItems = false)
        {
            return GetAllFilters(loadItems);
        }

        #region Base Filters

        private IFilter CreateTransactionDateFilter()
        {
            // Unlike the id-number date filter, this is a single date range on the transaction
            // Date attribute.
            return new DateRangeFilter(
                "Date",
                c_SubLedgerTransactionDateFilterKey,
                IndexedDataEntity.SubLedgerTransaction,
                IndexedSubLedgerTransactionAttributes.Date)
            {
                GroupKey = c_TransactionFilterGroup,
                GroupName = CoreStrings.TransactionFilterGroup
            };
        }

        private IFilter CreateTransactionStatutDepenseFilter()
        {
            var filter = new IntArrayINFilter(
                CoreStrings.TxtStatus,
                c_SubLedgerTransactionStatutDepenseFilterKey,
                IndexedDataEntity.SubLedgerTransaction,
                IndexedSubLedgerTransactionAttributes.Type)
            {
                AsAlias = ExpenseAccountReportAttributes.Type,
                GroupKey = c_TransactionFilterGroup,
                GroupName = CoreStrings.TransactionFilterGroup
            };
            // Only these two transaction types can be selected; they are stored as object, so each
            // is cast back to SubLedgerTransactionType below.
            var types = new List<object> { SubLedgerTransactionType.ExpenseAccount, SubLedgerTransactionType.ExpenseAccountDraft };
            foreach (var item in types)
            {
                // ExpenseAccount is labelled Submitted; any other value in the list, here
                // ExpenseAccountDraft, is labelled Draft.
                var filterName = (SubLedgerTransactionType)item == SubLedgerTransactionType.ExpenseAccount ? CoreStrings.Submitted : CoreStrings.Draft;
                // The option value is the enum's integer value, which is matched against the
                // transaction Type attribute.
                filter.Add(new FilterItem((int)item, filterName, false));
            }
            return filter;
        }

        private IFilter CreatePaidFilter(bool loadItems)
        {
            var filter = new BooleanArrayINFilter(CoreStrings.Paid, c_PaidFilterKey, IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.IsPaid)
            {
                GroupKey = ExpenseAccountReportFilters.c_TransactionFilterGroup,
                GroupName = CoreStrings.TransactionFilterGroup,
                AsAlias = ExpenseAccountReportAttributes.IsPaid
            };
            // Without loadItems the filter is returned with no options.
            if (loadItems)
            {
                filter.Add(new FilterItem(0, CoreStrings.TxtYes, false));
                filter.Add(new FilterItem(1, CoreStrings.TxtNo, false));
            }
            return filter;
        }
        #endregion
    }

    /// <summary>
    /// An expense account entry with its reference, transaction type, optional date and a list of
    /// activities, each carrying an id and a description.
    /// </summary>
    public class ExpenseAccountItem
        :
            BaseExpenseAccountItem
    {
        public string Reference { get; set; }

        public SubLedgerTransactionType Type { get; set; }

        public DateTime? Date { get; set; }

        public List<BaseExpenseAccountItem> Activities { get; set; }
    }

    public class BaseExpenseAccountItem
    {
        public int Id { get; set; }

        public string Description { get; set; }
    }

    public class InvoiceDraftReport : BaseReport<InvoiceDraftReportItem>
    {
        public InvoiceDraftReport(Context context)
            : base(context) { }

        #region Buissness

        /// <summary>
        /// Returns a matter collection for the distinct matter ids of the loaded report items; with
        /// no items it returns an empty collection without querying.
        /// </summary>
        public MatterCollection LoadMatters(Enum[] attributes = null)
        {
            var matters = new MatterCollection(Context);

            if (Count > 0)
            {
                // Distinct keeps each matter id once; for items with MatterId values 5, 5 and 9,
                // the IN criterion gets 5 and 9.
                var matterIds = this.Select(x => x.MatterId).Distinct().ToArray();

                if (matterIds.Length > 0)
                {
                    var criterion = new Criterion(
                        MatterEntity.Matter,
                        StandardAttributes.Id,
                        matterIds,
                        Criterion.Operators.In,
                        null
                    );

                    // With no attributes given, the matters are fully loaded; otherwise only the
                    // listed attributes are queried.
                    if (attributes == null) matters.Load(criterion);
                    else matters.Query(attributes, criterion);
                }
            }
            return matters;
        }

        /// <summary>
        /// Sets all given matter API object to its corresponding report item.
        /// </summary>
        /// <param name="matters">An enumeration of <see cref="Matter" /> object to set to their corresponding
        /// <see cref="InvoiceDraftReportItem" />.</param>
        public void AssignMatters(IEnumerable<Matter> matters)
        {
            // An empty enumeration leaves every item untouched; matters is enumerated twice here,
            // once by Any and once by ToDictionary.
            if (matters.Any())
            {
                // Indexes matters by Id; ToDictionary throws if two matters share the same Id.
                var mapIndex = matters.ToDictionary(x => x.Id);

                foreach (InvoiceDraftReportItem item in this)

                {
                    Matter matter;
                    // Items whose MatterId has no matching matter keep their current MatterRef.
                    if (mapIndex.TryGetValue(item.MatterId, out matter))
                    {
                        item.MatterRef = matter;
                    }
                }
            }
        }

        #endregion

        #region Data Access

        internal override DataAccessCollector GetDAInstance()
        {
            // Reads the language from the thread's current culture rather than from
            // Context.Culture, as IdNumberReport does.
            return new DAInvoiceDraftReport(Context.Storage, CultureInfo.CurrentCulture.TwoLetterISOLanguageName);

        }

        #endregion

        #region Abstraction

        protected override InvoiceDraftReportItem CreateInstance(JCAttributeCollection attributes)
        {
            return new InvoiceDraftReportItem(attributes, Context);
        }

        #endregion

        #region Logger

        private Logger m_logger;

        /// <summary>
        /// Creates the logger on first access and caches it in m_logger.
        /// </summary>
        private Logger Log
        { get { return m_logger = m_logger ?? Logger.GetLogger("OBVATO.Core.DataObjects.InvoiceDraftReport"); } }

        #endregion
    }
}
