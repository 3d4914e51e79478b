/*
 * Edits a multi-share conversion: one main transaction of operation MultiConversionOperation plus
 * child transactions linked to it through LinkedTransactionId. A nonzero id loads an existing
 * conversion, while id 0 needs Create before any item list, validation or save is used. Source
 * items are built from certificates or read back from the main transaction, and toward items are
 * read back from the linked children; both lists are cached on first access. Save runs inside a
 * storage transaction and writes the main transaction first, then the cancellation children, stock
 * balance children and toward children in that order. It then rewrites the main transaction's
 * source items and updates the indexed records through FixIndexation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Users;
using OBVATO.Core.Workflow;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;
using OBVATO.Utilities.Helpers;
using OBVATO.Utilities.Extensions;
using OBVATO.Core.DataAccess;
using System.Data.SqlClient;
using OBVATO.Core.Utils;
using OBVATO.Core.Storage;
using OBVATO.Core.BusinessTools;
using System.Security.Cryptography.X509Certificates;
using OBVATO.Core.Parameters;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// MultiShareConversionEditor
    /// </summary>
    public class MultiShareConversionEditor
    {
        /// <summary>
        /// Operation given to every new non-stock-balance child. It comes from the first loaded
        /// non-stock-balance toward item, from Create's argument, or from ConvertToType, and falls
        /// back to Conversion when no such item exists.
        /// </summary>
        private ShareOperations m_ChildrenTransType;
        public string m_Note;
        /// <summary>
        /// Detail texts hold either the value stored in the main transaction's Details under the
        /// operation's enum name or a generated default. Save stores only texts that differ from
        /// the default, so an unchanged default is regenerated on the next load.
        /// </summary>
        public string m_ConversionDetail;
        public string m_CancellationDetail;
        public string m_StockBalanceDetail;
        public DateTime m_Date;
        /// <summary>
        /// Both lists stay null until the TowardItems or SourceItems getter first runs. Null means
        /// "not loaded yet", not "empty".
        /// </summary>
        private List<MultiShareConversionTowardItem> m_TowardItems;
        private List<MultiShareConversionSourceItem> m_SourceItems;
        private ShareTransaction m_MainTransaction;
        private Context m_Context;
        private CorporationInfo m_CorpoInfo;
        private Matter m_MatterRef;
        /// <summary>
        /// Holder chosen by the caller. While null, CorpoActorId falls back to the first source
        /// item's holder.
        /// </summary>
        private int? m_CorpoActorId;

        /// <summary>
        /// With id 0 nothing is loaded and m_MainTransaction stays null, so Create must run before
        /// SourceItems, TowardItems or Save are touched.
        /// </summary>
        public MultiShareConversionEditor(int id, Context context)
        {
            m_Context = context;

            if (id != 0)
            {
                m_MainTransaction = Singleton<ShareTransactionCreator>.Instance.Create(id, context);

                m_CorpoInfo = m_MainTransaction.Corporation;

                m_MatterRef = BusinessTools.BTMatter.GetMatterFromCorpoInfo(m_CorpoInfo);

                // A stored transaction without a date is shown with the current date and time.
                m_Date = m_MainTransaction.Date.GetValueOrDefault(DateTime.Now);

                m_Note = m_MainTransaction.Note;

                // Get the child transaction type from the first toward item
                var firstCategoryChildOperation = TowardItems
                    .Where(x => !x.IsStockBalance)
                    .FirstOrDefault();

                m_ChildrenTransType = firstCategoryChildOperation != null ?
                    firstCategoryChildOperation.Operation : ShareOperations.Conversion;

                // For details, load the label from the transaction, or geterate default
                if (m_MainTransaction.Details.Any(x => x.Key == ShareOperations.MultiConversionOperation.ToString()))
                    m_ConversionDetail = m_MainTransaction.Details.First(x => x.Key == ShareOperations.MultiConversionOperation.ToString()).Value;
                else
                    m_ConversionDetail = GetDefaultConversionLabel(m_ChildrenTransType, SourceCategories, TowardsCategories, MatterRef);

                if (m_MainTransaction.Details.Any(x => x.Key == ShareOperations.Cancellation.ToString()))
                    m_CancellationDetail = m_MainTransaction.Details.First(x => x.Key == ShareOperations.Cancellation.ToString()).Value;
                else
                    m_CancellationDetail = GetDefaultCancellationLabel(m_ChildrenTransType, SourceCategories, TowardsCategories, MatterRef);

                if (m_MainTransaction.Details.Any(x => x.Key == ShareOperations.StockBalance.ToString()))
                    m_StockBalanceDetail = m_MainTransaction.Details.First(x => x.Key == ShareOperations.StockBalance.ToString()).Value;
                else
                    m_StockBalanceDetail = GetDefaultStockBalanceLabel(StockBalanceTowardsCategories, MatterRef);
            }
        }

        public ShareOperations ChildrenTransType { get { return m_ChildrenTransType; } }

        public bool IsNew
        {
            get
            {
                return this.Id == 0;
            }
        }

        public int Id
        {
            get
            {
                if (m_MainTransaction == null) return 0;
                return m_MainTransaction.Id;
            }
        }

        /// <summary>
        /// True when no legal system is set, when the system id is a Quebec one, or when the report
        /// prefix is exactly "QC-". False when no corporation is known yet.
        /// </summary>
        public bool IsQuebec
        {
            get
            {
                if (m_CorpoInfo == null) return false;

                return m_CorpoInfo.CurrentLegalSystem == null ||
                    CorporateLegalSystemSystemIds.IsQuebec(m_CorpoInfo.CurrentLegalSystem.SystemId) ||
                    OBVATO.Core.BusinessTools.BTCorpo.GetReportPrefix(m_CorpoInfo.CurrentLegalSystem, m_Context).Equals("QC-");
            }
        }

        public Matter MatterRef
        {
            get { return m_MatterRef; }
        }

        public DateTime? CreatedOn
        {
            get
            {
                if (m_MainTransaction == null) return null;
                return m_MainTransaction.CreatedOn;
            }
        }

        public DateTime? ModifiedOn
        {
            get
            {
                if (m_MainTransaction == null) return null;
                return m_MainTransaction.ModifiedOn;
            }
        }

        public string CreatedBy
        {
            get
            {
                if (m_MainTransaction == null) return null;
                return m_MainTransaction.CreatedBy;
            }
        }

        public string CreatedByActor
        {
            get
            {
                if (m_MainTransaction == null) return null;

                return m_MainTransaction.CreatedByActor;
            }
        }

        public string ModifiedBy
        {
            get
            {
                if (m_MainTransaction == null) return null;
                return m_MainTransaction.ModifiedBy;
            }
        }

        public string ModifiedByActor
        {
            get
            {
                if (m_MainTransaction == null) return null;
                return m_MainTransaction.ModifiedByActor;
            }
        }

        /// <summary>
        /// Used for the memo field for the transaction
        /// </summary>
        public string Note
        {
            get { return m_Note; }
            set
            {
                // The value is assigned whenever it differs from the current one. The null check
                // only matters when both values are null, and then the assignment changes nothing.
                if (m_Note == null || m_Note != value)
                {
                    m_Note = value;
                }
            }
        }

        /// <summary>
        /// The detail text appearing on the conversion transaction
        /// </summary>
        public string ConversionDetail
        {
            get { return m_ConversionDetail; }
            set
            {
                if (m_ConversionDetail == null || m_ConversionDetail != value)
                {
                    m_ConversionDetail = value;
                }
            }
        }

        /// <summary>
        /// The detail text appearing on the cancellation transaction
        /// </summary>
        public string CancellationDetail
        {
            get { return m_CancellationDetail; }
            set
            {
                if (m_CancellationDetail == null || m_CancellationDetail != value)
                {
                    m_CancellationDetail = value;
                }
            }
        }

        /// <summary>
        /// The detail text appearing on the stockbalance transaction
        /// </summary>
        public string StockBalanceDetail
        {
            get { return m_StockBalanceDetail; }
            set
            {
                if (m_StockBalanceDetail == null || m_StockBalanceDetail != value)
                {
                    m_StockBalanceDetail = value;
                }
            }
        }

        public int CorpoActorId
        {
            get
            {
                // An explicit holder wins, then the first source item's holder, then 0. For
                // example, with no explicit holder and source items held by 12 and 15, the result
                // is 12.
                if (m_CorpoActorId != null)
                {
                    return m_CorpoActorId.Value;
                }
                else if (SourceItems.Any())
                {
                    return SourceItems.First().CorpoActorId;
                }
                return 0;
            }
            set
            {
                // Setting 0 while no holder is stored does nothing, because GetValueOrDefault(0)
                // already equals 0. The getter then keeps falling back to the source items.
                if (m_CorpoActorId.GetValueOrDefault(0) != value)
                {
                    m_CorpoActorId = value;
                }
            }
        }

        public DateTime Date
        {
            get { return m_Date; }
            set
            {
                if (m_Date != value)
                {
                    m_Date = value;
                }
            }
        }

        /// <summary>
        /// Set by IsValid and by failed saves from the validation manager. It is never cleared on
        /// success, so an old message can remain after a later call succeeds.
        /// </summary>
        public string[] ErrorMsg { get; set; }

        public List<MultiShareConversionSourceItem> SourceItems
        {
            get
            {
                // First access: a new main transaction gives an empty list. An existing one gives
                // its stored source items, with each certificate-bearing item's Number refreshed
                // from the current certificate record. Reading m_MainTransaction here requires
                // Create or a nonzero id first.
                if (m_SourceItems == null)
                {
                    m_SourceItems = new List<MultiShareConversionSourceItem>();

                    if (!m_MainTransaction.IsNew)
                    {
                        var sourceItem = m_MainTransaction.GetSourceItems();

                        foreach (var item in sourceItem.Where(x => x.CertificateId != 0))
                        {
                            var cert = Singleton<ShareCertificateCreator>.Instance.Create(item.CertificateId, m_Context);
                            item.Number = cert.Number;
                        }
                        m_SourceItems = sourceItem;
                    }
                }

                return m_SourceItems;
            }
        }

        List<ShareCategory> SourceCategories
        {
            get
            {
                // A new ShareCategory is created for each item with a category on every read.
                // Items with category 0 are skipped, and duplicates are kept; the label builders
                // remove repeated names.
                return SourceItems
                    .Where(x => x.CategoryId != 0)
                    .Select(x => Singleton<ShareCategoryCreator>.Instance.Create(x.CategoryId, m_Context))
                    .ToList();
            }
        }

        List<ShareCategory> TowardsCategories
        {
            get
            {
                // The toward list is split by IsStockBalance. This list feeds the conversion
                // label, and the next property feeds the stock balance label.
                return TowardItems
                    .Where(x => (x.CategoryId != 0) && !x.IsStockBalance)
                    .Select(x => Singleton<ShareCategoryCreator>.Instance.Create(x.CategoryId, m_Context))
                    .ToList();
            }
        }

        List<ShareCategory> StockBalanceTowardsCategories
        {
            get
            {
                return TowardItems
                    .Where(x => (x.CategoryId != 0) && x.IsStockBalance)
                    .Select(x => Singleton<ShareCategoryCreator>.Instance.Create(x.CategoryId, m_Context))
                    .ToList();
            }
        }

        public List<MultiShareConversionTowardItem> TowardItems
        {
            get
            {
                if (m_TowardItems == null)
                {
                    // For a new main transaction the list starts empty and the caller fills it.
                    m_TowardItems = new List<MultiShareConversionTowardItem>();

                    if (!m_MainTransaction.IsNew)
                    {
                        ShareTransactionCollection children = new ShareTransactionCollection(m_Context);
                        Criteria criteria = new Criteria();

                        // The query matches children linked to this main transaction, with the
                        // StockBalance operation excluded through its GetHashCode value.
                        // Cancellation children are not excluded, so they appear as toward items
                        // too.
                        criteria.Add(new Criterion(CorporateEntities.ShareTransaction, ShareTransactionAttributes.LinkedTransactionId, m_MainTransaction.Id, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);

                        criteria.Add(new Criterion(CorporateEntities.ShareTransaction, ShareTransactionAttributes.Operation, ShareOperations.StockBalance.GetHashCode(), Criterion.Operators.NotEqual), Criteria.LogicalOperartors.And);

                        children.Load(criteria, 0, 0);

                        // Items are ordered by the name of the credit account's category. Position
                        // in this list is what IsValid reports as the item number.
                        m_TowardItems = children
                            .OrderBy(x => x.CreditAccount.Category.Name)
                            .Select(x => new MultiShareConversionTowardItem(x))
                            .ToList();
                    }
                }

                return m_TowardItems;
            }
        }

        /// <summary>
        /// Prepares a new, unsaved main transaction for the corporation. The cached item lists are
        /// not reset here.
        /// </summary>
        public void Create(CorporationInfo corpoInfo, Context context, ShareOperations childrenTransType = ShareOperations.Conversion)
        {
            // Create a new main transaction instance
            m_MainTransaction = new ShareTransaction(ShareOperations.MultiConversionOperation, corpoInfo, context);

            // Keep a reference to the corporation
            m_CorpoInfo = corpoInfo;

            m_MatterRef = BusinessTools.BTMatter.GetMatterFromCorpoInfo(m_CorpoInfo);

            m_Context = context;

            m_ChildrenTransType = childrenTransType;
        }

        /// <summary>
        /// Returns the default cancellation label
        /// </summary>
        public string GetDefaultCancellationLabel()
        {
            return GetDefaultCancellationLabel(ChildrenTransType, SourceCategories, TowardsCategories, MatterRef);
        }

        /// <summary>
        /// Returns the default cancellation label
        /// </summary>
        public static string GetDefaultCancellationLabel(ShareOperations operationType, List<ShareCategory> sourceCategIds, List<ShareCategory> towardsCategIds, Matter matterRef)
        {
            // Labels are built in the matter's language, or "fr" when the matter has none, for the
            // length of the using block. matterRef must not be null.
            using (new OverrideCurrentUICulture(ContextCultureInfoHelper.CreateCulture(matterRef.Context, matterRef.Language != null ? matterRef.Language.Code : "fr")))
            {
                // Any children type other than Exchange, Modification or Redesignation uses the
                // conversion wording.
                var convTxt = CoreStrings.ShareOperationsConversion;
                if (operationType == ShareOperations.Exchange) { convTxt = CoreStrings.ShareOperationsExchange; }
                else if (operationType == ShareOperations.Modification) { convTxt = CoreStrings.ShareOperationsModification; }
                else if (operationType == ShareOperations.Redesignation) { convTxt = CoreStrings.ShareOperationsRedesignation; }

                var cancelTxt = CoreStrings.ShareOperationsCancellation;

                // Format arguments are the cancellation word, the distinct source category full
                // names joined by commas, and the operation word. For example, sources named A, A
                // and B give "A,B".
                return string.Format(CoreStrings.MultiShareconversionCancellationDetailTxtFormat,
                    cancelTxt,
                    string.Join(",", sourceCategIds.Select(x => x.FullName).Distinct()),
                    convTxt);
            }
        }

        /// <summary>
        /// Returns the default conversion label
        /// </summary>
        public string GetDefaultConversionLabel()
        {
            return GetDefaultConversionLabel(ChildrenTransType, SourceCategories, TowardsCategories, MatterRef);
        }

        /// <summary>
        /// Gets the default conversion label
        /// </summary>
        public static string GetDefaultConversionLabel(ShareOperations operationType, List<ShareCategory> sourceCategIds, List<ShareCategory> towardsCategIds, Matter matterRef)
        {
            using (new OverrideCurrentUICulture(ContextCultureInfoHelper.CreateCulture(matterRef.Context, matterRef.Language != null ? matterRef.Language.Code : "fr")))
            {
                var convTxt = CoreStrings.ShareOperationsConversion;
                if (operationType == ShareOperations.Exchange) { convTxt = CoreStrings.ShareOperationsExchange; }
                else if (operationType == ShareOperations.Modification) { convTxt = CoreStrings.ShareOperationsModification; }
                else if (operationType == ShareOperations.Redesignation) { convTxt = CoreStrings.ShareOperationsRedesignation; }

                // Format arguments are the operation word, the distinct source category names and
                // the distinct toward category names, each list joined by commas.
                return String.Format(CoreStrings.MultiShareconversionCancellationDetailTxtFormat,
                    convTxt,
                    string.Join(",", sourceCategIds.Select(x => x.FullName).Distinct()),
                    string.Join(",", towardsCategIds.Select(x => x.FullName).Distinct()));
            }
        }

        /// <summary>
        /// Gets the default stockbalance for the specified share category
        /// </summary>
        public string GetDefaultStockBalanceLabel()
        {
            return GetDefaultStockBalanceLabel(StockBalanceTowardsCategories, MatterRef);
        }

        /// <summary>
        /// Gets the default stockbalance for the specified share category
        /// </summary>
        public static string GetDefaultStockBalanceLabel(List<ShareCategory> towardsCategIds, Matter matterRef)
        {
            using (new OverrideCurrentUICulture(ContextCultureInfoHelper.CreateCulture(matterRef.Context, matterRef.Language != null ? matterRef.Language.Code : "fr")))
            {
                // For example, stock balance toward categories A, B and A give the label "<stock
                // balance word> A,B".
                var sb1 = String.Join(",", towardsCategIds.Select(x => x.FullName).Distinct());

                return CoreStrings.ShareOperationsStockBalance + " " + String.Join(",", new[] { sb1 });
            }
        }

        /// <summary>
        /// Works only while the main transaction is new. For every account of the category held by
        /// CorpoActorId, it adds one source item per certificate that is not cancelled and was
        /// issued on or before Date. Set CorpoActorId and Date before calling. Calling twice for
        /// the same category adds the same certificates again, because nothing checks for existing
        /// items.
        /// </summary>
        public void AddSourceItemFromCategoryId(int categoryId)
        {
            if (categoryId == 0 || !m_MainTransaction.IsNew) { return; }

            var instance = Singleton<ShareCategoryCreator>.Instance.Create(categoryId, m_Context);
            if (instance == null) { return; }

            // The field is filled directly rather than through the SourceItems getter, which on a
            // new transaction would also only create an empty list.
            if (m_SourceItems == null)
            {
                m_SourceItems = new List<MultiShareConversionSourceItem>();
            }

            var accountIds = BTShareCategory.GetAccountIdsFromCategoryId(categoryId, m_Context);
            foreach (var accountId in accountIds.ToArray())
            {
                var account = Singleton<ShareAccountCreator>.Instance.Create(accountId, m_Context);
                
                if (account != null && account.CorpoActorId == CorpoActorId && account.Certificates != null && account.Certificates.Any())
                {
                    foreach (var certificate in account.Certificates.Where(x => x.IssuedFrom.Date <= Date))
                    {
                        //Do not add cancelled certificates as Source items
                        if (!certificate.IsCanceled)
                        {
                            var sourceItem = new MultiShareConversionSourceItem(certificate);
                            // Balance is the certificate's issued quantity and Amount is its total
                            // paid. Later code treats Amount / Balance as the price per share.
                            sourceItem.Balance = certificate.IssuedFrom.CreditedQuantity;
                            sourceItem.Date = certificate.IssuedFrom.Date.Value;
                            sourceItem.Amount = certificate.IssuedFrom.TotalPaid;
                            m_SourceItems.Add(sourceItem);
                        }                       
                    }
                }
            }
        }

        /// <summary>
        /// Only new objects at errorLevel 1 are checked. Existing objects and any other level
        /// always pass.
        /// </summary>
        public bool IsValid(int errorLevel = 1)
        {
            List<string> errorMessages = new List<string>();

            // Each source item with a positive Quantity contributes its pro-rata amount. For
            // example, Amount 1000, Balance 100 and Quantity 40 give 400. This total must exactly
            // equal the sum of non-stock-balance toward amounts.
            var sourceAmount = SourceItems.Where(x => x.Quantity > 0).Sum(x => (x.Amount / x.Balance * x.Quantity).AsAmount());
            var totalAmount = TowardItems.Where(x => !x.IsStockBalance).Sum(x => x.Amount);

            if (IsNew)
            {
                if (errorLevel == 1)
                {
                    if (sourceAmount != totalAmount)
                    {
                        errorMessages.Add(CoreStrings.MultiShareConversionEditorWarning);
                    }

                    // Toward items that want a certificate but have no number produce one section
                    // heading and then one bullet per item. Each bullet carries the item's 1-based
                    // position in TowardItems, and stock balance items count in that position.
                    var towardsUsingCertificate = TowardItems.Where(x => x.UseCertificate && string.IsNullOrEmpty(x.NewCertificateNumber));
                    if (towardsUsingCertificate.Count() > 0)
                    {
                        errorMessages.Add(CoreStrings.MultiShareConversionTowardItemSectionName);
                    }

                    foreach (var towardsUsingCertificateItem in towardsUsingCertificate)
                    {
                        var itemNumber = (this.TowardItems.IndexOf(towardsUsingCertificateItem) + 1).ToString();
                        errorMessages.Add("    • " + CoreStrings.ShareTransactionNewCertificateNumberWarning + "(" + itemNumber + ")");
                    }
                }
            }

            if (errorMessages.Count() > 0)
            {
                ErrorMsg = errorMessages.ToArray();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Save the share multitransaction conversion
        /// </summary>
        public Status Save()
        {
            // Captured before the main save, which gives the transaction an Id and makes IsNew
            // false. The cancellation children and the final source item update depend on this
            // earlier value.
            var wasNew = IsNew;

            return m_Context.Storage.Transaction(() =>
            {
                List<KeyValuePair<string, string>> details = new List<KeyValuePair<string, string>>();

                // Defaults are computed from the current items so that the comparisons below only
                // keep details the user changed.
                var defaultConversionLabel = GetDefaultConversionLabel(ChildrenTransType, SourceCategories, TowardsCategories, MatterRef);
                var defaultCancellationLabel = GetDefaultCancellationLabel(ChildrenTransType, SourceCategories, TowardsCategories, MatterRef);
                var defaultStockBalanceLabel = GetDefaultStockBalanceLabel(StockBalanceTowardsCategories, MatterRef);

                var result = Status.Success;

                // ---------------------------------------------------------------
                // Save main transaction
                // ---------------------------------------------------------------
                if (m_MainTransaction.IsNew)
                {
                    // We use the first source item
                    // debit/credit === source account
                    var firstSourceAccount = SourceItems.First();

                    // The main transaction both debits and credits the first source account. It
                    // debits the total source quantity, credits the total non-stock-balance toward
                    // quantity, and uses the toward amounts as both total paid and total
                    // consideration.
                    m_MainTransaction.DebitAccountId = firstSourceAccount.AccountId;
                    m_MainTransaction.CreditAccountId = m_MainTransaction.DebitAccountId;
                    m_MainTransaction.CreditedQuantity = TowardItems.Where(x => !x.IsStockBalance).Sum(x => x.Quantity);
                    m_MainTransaction.DebitedQuantity = SourceItems.Sum(x => x.Quantity);

                    //Amount for ShareIssuedFrom
                    m_MainTransaction.TotalPaid = TowardItems.Where(x => !x.IsStockBalance).Sum(x => x.Amount);
                    m_MainTransaction.TotalConsideration = m_MainTransaction.TotalPaid;
                    m_MainTransaction.Date = Date;
                    m_MainTransaction.Note = Note;
                }
                else
                {
                    // On an existing conversion only the note is changed. Quantities and accounts
                    // stay as first saved.
                    if (Note != m_MainTransaction.Note)
                        m_MainTransaction.Note = Note;
                }

                //If the Detail is present in the resources and is a valid one
                if (!String.IsNullOrEmpty(ConversionDetail) && defaultConversionLabel != ConversionDetail)
                    details.Add(new KeyValuePair<string, string>(ShareOperations.MultiConversionOperation.ToString(), ConversionDetail));

                //If the Detail is present in the resources and is a valid one
                if (!String.IsNullOrEmpty(CancellationDetail) && defaultCancellationLabel != CancellationDetail)
                    details.Add(new KeyValuePair<string, string>(ShareOperations.Cancellation.ToString(), CancellationDetail));

                //If the Detail is present in the resources and is a valid one
                if (!String.IsNullOrEmpty(StockBalanceDetail) && defaultStockBalanceLabel != StockBalanceDetail)
                    details.Add(new KeyValuePair<string, string>(ShareOperations.StockBalance.ToString(), StockBalanceDetail));

                //Update ShareAmountsDetails only if we have strings in the list
                if (details.Count > 0)
                    m_MainTransaction.Details = details;

                //Save the main transaction
                result = m_MainTransaction.Save();

                if (result != Status.Success)
                {
                    //We cannot save or commit the transaction due to validation done in the save
                    ErrorMsg = m_MainTransaction.ValidationManager.GetErrorMessages();
                    // The first failure ends the delegate and its status is returned. Every later
                    // step follows the same pattern.
                    return result;
                }

                // ---------------------------------------------------------------
                // Save child transactions - on new object only (do not update child transactions in edition)
                // ---------------------------------------------------------------
                if (wasNew)
                {
                    // Group share items by account, so we can sum the items for the same account and do the computation
                    // Cancellation - only applies to "Category" conversion type
                    var itemsByAccount = SourceItems
                        .Where(x => x.CertificateId != 0 && x.Quantity != 0)
                        .GroupBy(x => x.AccountId);

                    //Create the Source items based on the SourceCollection
                    foreach (var sourceItemByAccountId in itemsByAccount)
                    {
                        decimal sourceQty = 0M;
                        decimal sourceAmt = 0M;

                        foreach (var item in sourceItemByAccountId)
                        {
                            //We take another transaction certificate here, they are not all the same
                            sourceQty += item.Quantity;
                            sourceAmt += (item.Amount / item.Balance) * item.Quantity;
                        }

                        var categoryId = sourceItemByAccountId.First().CategoryId;

                        //Gets the Corporate Share account by Corporation to save the HolderAccount ID from the certificate
                        var corpoShareAccountFrom = GetShareAccountByCorpoActorId(null, categoryId);

                        var trans = new ShareTransaction(ShareOperations.Cancellation, m_CorpoInfo, m_Context);
                        trans.Date = Date;
                        trans.DebitAccountId = sourceItemByAccountId.First().AccountId;
                        trans.CreditAccount = corpoShareAccountFrom;
                        trans.DebitedQuantity = sourceQty;
                        trans.ConsiderationPerShare = sourceAmt / sourceQty;
                        trans.TotalPaid = sourceAmt;
                        trans.CreditedQuantity = sourceQty;

                        trans.LinkedTransactionId = m_MainTransaction.Id;

                        // The cancellation is saved before its certificate operations are
                        // attached, and saved again afterwards.
                        result = trans.Save();

                        if (result != Status.Success)
                        {
                            ErrorMsg = trans.ValidationManager.GetErrorMessages();
                            return result;
                        }

                        //HACK: Workaround - Since Category Certificates are currently linked to sources items (IndexedTransaction), not to JUCE Category
                        foreach (var sourceOperation in SourceItems.Where(x => x.CertificateId != 0 && x.Quantity != 0 && x.AccountId == sourceItemByAccountId.First().AccountId))
                        {
                            var certificate = Singleton<ShareCertificateCreator>.Instance.Create(sourceOperation.CertificateId, m_Context);

                            var op = new CertificateOperation(m_Context)
                            {
                                Certificate = certificate,
                                Transaction = trans,
                                Quantity = sourceOperation.Quantity
                            };

                            trans.CertificateOperations.Add(op);
                        }

                        result = trans.Save();

                        if (result != Status.Success)
                        {
                            ErrorMsg = trans.ValidationManager.GetErrorMessages();
                            return result;
                        }
                    }
                }

                //We manage the StockBalance items on the toward side. These operations are done if the new was new or not
                foreach (var towardItem in TowardItems.Where(x => x.IsStockBalance))
                {
                    if (towardItem.CategoryId != 0 && towardItem.Quantity != 0)
                    {
                        // We stock balance only the newly created 'new conversion share items' (new TotalPaid/NewQuantity)
                        var sourceItemsForCategory = SourceItems
                            .Where(x => x.CategoryId == towardItem.CategoryId && x.CorpoActorId == CorpoActorId && x.Quantity > 0);

                        if (sourceItemsForCategory.Count() == 0)
                            continue;

                        //We edit an existing stockbalance transaction
                        if (towardItem.TransId != 0)
                        {
                            // For an existing stock balance child, only a changed certificate
                            // number is saved. The transaction is then forced dirty and saved so
                            // that it is rewritten too.
                            var trans = Singleton<ShareTransactionCreator>.Instance.Create(towardItem.TransId, m_Context);
                            var cert = trans.CertificateIssued;

                            if (towardItem.NewCertificateNumber != cert.Number)
                            {
                                cert.Number = towardItem.NewCertificateNumber;
                                result = cert.Save();
                                if (result == Status.Success)
                                {
                                    trans.Tracker.ForceHasChanged();
                                    trans.IsDirty = true;
                                    result = trans.Save();

                                    if (result != Status.Success)
                                    {
                                        ErrorMsg = trans.ValidationManager.GetErrorMessages();
                                        return result;
                                    }
                                }
                                else
                                    return result;
                            }
                        }
                        else
                        {
                            //Gets the Corporate Share account by Corporation to save the HolderAccount ID from the certificate
                            var shareAccount = GetShareAccountByCorpoActorId(CorpoActorId, towardItem.CategoryId);

                            // The holder's account for the category is used on both sides.
                            var trans = new ShareTransaction(ShareOperations.StockBalance, m_CorpoInfo, m_Context);
                            trans.CreditedQuantity = towardItem.Quantity;
                            trans.DebitedQuantity = towardItem.Quantity;
                            // TotalPaid is the amount that remains after conversion. For example,
                            // Amount 1000, Balance 100 and Quantity 40 give 1000 - 400 = 600.
                            trans.TotalPaid = sourceItemsForCategory.Sum(x => x.Amount) - sourceItemsForCategory.Sum(x => x.Amount / x.Balance * x.Quantity);
                            trans.TotalConsideration = trans.TotalPaid;
                            trans.LinkedTransactionId = m_MainTransaction.Id;
                            trans.DebitAccount = shareAccount; //Fake account just to validate
                            trans.CreditAccount = shareAccount;
                            trans.Date = m_MainTransaction.Date;

                            result = trans.Save();

                            if (result != Status.Success)
                            {
                                ErrorMsg = trans.ValidationManager.GetErrorMessages();
                                return result;
                            }

                            // With UseCertificate, the typed number is used or else the category's
                            // next number. Without it, the certificate number is an empty string.
                            string certificateNumber = towardItem.UseCertificate ?
                                !string.IsNullOrWhiteSpace(towardItem.NewCertificateNumber) ? towardItem.NewCertificateNumber : trans.CreditAccount.Category.GetNextCertificate() : string.Empty;

                            var certificate = new ShareCertificate(m_Context) { IssuedFrom = trans, Number = certificateNumber };

                            trans.CertificateIssued = certificate;

                            //We create the CertificateOperations for the sourceItems of the existing StockBalance and update the adjustedAmounts on all transactions
                            BTShareTransaction.InitializeAndUpdateCertificateOperationsFromStockBalance(trans, m_Context);

                            result = trans.Save();

                            if (result != Status.Success)
                                return result;
                        }
                    }
                }

                //We Save all the other transaction edits only for edits and converts
                //It has to be after the main transaction edit because the adjustedAmounts are being updated in the transaction and we save this while saving the main transaction
                var towardsOrderItem = 0;
                // Every non-stock-balance toward item is handled on both new and existing saves.
                foreach (var towardItem in TowardItems.Where(x => !x.IsStockBalance))
                {
                    towardsOrderItem++;

                    // Items with a TransId and a positive quantity only get their certificate
                    // number updated. Every other item reaches the creation branch.
                    if (towardItem.TransId != 0 && towardItem.Quantity > 0)
                    {
                        var trans = Singleton<ShareTransactionCreator>.Instance.Create(towardItem.TransId, m_Context);
                        var cert = trans.CertificateIssued;

                        if (towardItem.NewCertificateNumber != cert.Number)
                        {
                            cert.Number = towardItem.NewCertificateNumber;

                            result = cert.Save();

                            if (result == Status.Success)
                            {
                                trans.Tracker.ForceHasChanged();
                                trans.IsDirty = true;
                                result = trans.Save();
                                if (result != Status.Success)
                                    ErrorMsg = trans.ValidationManager.GetErrorMessages();
                            }

                            if (result != Status.Success)
                                return result;
                        }
                    }
                    else
                    {
                        //Gets the Corporate Share account by Corporation to save the HolderAccount ID from the certificate
                        var corpoShareAccountFrom = GetShareAccountByCorpoActorId(null, towardItem.CategoryId);
                        // A new child of the children type moves the quantity from the
                        // corporation's account (no holder) to the holder's account for the
                        // category.
                        var corpoShareAccountTo = GetShareAccountByCorpoActorId(CorpoActorId, towardItem.CategoryId);

                        var trans = new ShareTransaction(ChildrenTransType, m_CorpoInfo, m_Context);
                        trans.CreditedQuantity = towardItem.Quantity;
                        trans.DebitedQuantity = towardItem.Quantity;
                        trans.TotalPaid = towardItem.Amount;
                        trans.TotalConsideration = trans.TotalPaid;
                        trans.LinkedTransactionId = m_MainTransaction.Id;
                        trans.DebitAccount = corpoShareAccountFrom;
                        trans.CreditAccount = corpoShareAccountTo;
                        trans.Date = m_MainTransaction.Date;

                        result = trans.Save();

                        if (result != Status.Success)
                        {
                            ErrorMsg = trans.ValidationManager.GetErrorMessages();
                            return result;
                        }

                        string certificateNumber = towardItem.UseCertificate ? 
                            !string.IsNullOrWhiteSpace(towardItem.NewCertificateNumber) ? towardItem.NewCertificateNumber : trans.CreditAccount.Category.GetNextCertificate() : string.Empty;

                        var certificate = new ShareCertificate(m_Context) { IssuedFrom = trans, Number = certificateNumber };

                        trans.CertificateIssued = certificate;

                        result = trans.Save();
                        if (result != Status.Success)
                            return result;

                        // In import mode, a typed certificate number also triggers an explicit
                        // save of the issued certificate.
                        if (!String.IsNullOrEmpty(towardItem.NewCertificateNumber) && m_Context.Mode == ContextMode.Import)
                        {
                            trans.SaveIssuedCertificate();
                        }
                    }
                }

                if (result == Status.Success && wasNew)
                {
                    // Only after all children exist are the main transaction's source items
                    // rewritten and saved again. Indexation then syncs the category ids.
                    m_MainTransaction.UpdateSourceItems(m_SourceItems);
                    result = m_MainTransaction.Save();

                    if (result == Status.Success)
                    {
                        result = FixIndexation(true);
                    }
                }

                return result;
            }, true, false);
        }

        /// <summary>
        /// Converts the MultiConversion transaction to a specific type
        /// </summary>
        /// <param name="newOperation"></param>
        public Status ConvertToType(ShareOperations newOperation)
        {
            // Only the four conversion-like operations are accepted. Any other operation returns
            // InvalidObject without changing anything.
            if (newOperation != ShareOperations.Conversion &&
                newOperation != ShareOperations.Modification &&
                newOperation != ShareOperations.Redesignation &&
                newOperation != ShareOperations.Exchange)
            {
                return Status.InvalidObject;
            }

            m_ChildrenTransType = newOperation;

            if (TowardItems.Any(x => !x.IsStockBalance && x.Operation != ShareOperations.Cancellation))
            {
                var result = Status.Success;
                // Each linked child that is neither a cancellation nor a stock balance is reloaded
                // and saved with the new operation. The first failure stops the loop.
                foreach (var item in TowardItems.Where(x => x.Operation != ShareOperations.Cancellation && x.Operation != ShareOperations.StockBalance))
                {
                    var trans = Singleton<ShareTransactionCreator>.Instance.Create(item.TransId, m_Context);
                    trans.Operation = newOperation;
                    result = trans.Save();

                    if (result != Status.Success)
                    {
                        ErrorMsg = trans.ValidationManager.GetErrorMessages();
                        return result;
                    }
                }
            }

            // Indexation runs without category sync, so only the operation stored on the indexed
            // records changes.
            return FixIndexation();
        }

        /// <param name="corpoActorId"></param>
        /// <param name="categoryId"></param>
        private ShareAccount GetShareAccountByCorpoActorId(int? corpoActorId, int categoryId)
        {
            // A null corpoActorId looks for the corporation's own account, matching rows whose
            // holder is NULL. A value looks for that holder's account. Both lookups are limited to
            // the category.
            var shareAccountCollection = new ShareAccountCollection(m_Context);
            var shareAccountCriteria = new Criteria();

            if (corpoActorId.HasValue)
            {
                shareAccountCriteria.Add(new Criterion(CorporateEntities.ShareAccount, ShareAccountAttributes.CorpoActorId, corpoActorId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            }
            else
            {
                shareAccountCriteria.Add(new Criterion(CorporateEntities.ShareAccount, ShareAccountAttributes.CorpoActorId, null, Criterion.Operators.IsNull), Criteria.LogicalOperartors.And);
            }

            shareAccountCriteria.Add(new Criterion(CorporateEntities.ShareAccount, ShareAccountAttributes.ShareCategoryId, categoryId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);

            shareAccountCollection.Load(shareAccountCriteria, 0, 0);
            // The first match is used. With no match, a new account is built; it is saved at once
            // only in import mode and otherwise left unsaved for the caller.
            var corpoShareAccount = shareAccountCollection.FirstOrDefault();
            if (corpoShareAccount == null)
            {
                corpoShareAccount = new ShareAccount(m_Context);
                if (corpoActorId.HasValue)
                    corpoShareAccount.CorpoActorId = corpoActorId.Value;
                corpoShareAccount.CategoryId = categoryId;

                if (m_Context.Mode == ContextMode.Import)
                    corpoShareAccount.Save();
            }

            return corpoShareAccount;
        }

        /// <summary>
        /// This method update the indexed tables with new informations
        /// </summary>
        /// <param name="syncCategoryIds"></param>
        private Status FixIndexation(bool syncCategoryIds = false)
        {
            var result = Status.Success;

            // A missing indexed record, or one of another type, returns Success without writing
            // anything.
            var indexedTransaction = Singleton<IndexedShareTransactionCreator>.Instance.Create(m_MainTransaction.Id, m_Context);

            if (indexedTransaction != null && ((indexedTransaction as IndexedObject<ShareTransaction>) is IndexedShareTransaction))
            {
                // With syncCategoryIds, the credit ids become the distinct non-stock-balance
                // toward categories and the debit ids the distinct source categories.
                if (syncCategoryIds)
                {
                    (indexedTransaction as IndexedShareTransaction).ShareCategoryCreditIds = TowardItems.Where(x => !x.IsStockBalance).Select(x => x.CategoryId).Distinct().ToArray();
                    (indexedTransaction as IndexedShareTransaction).ShareCategoryDebitIds = SourceItems.Select(x => x.CategoryId).Distinct().ToArray();
                }

                // The operation column is written only when the indexed schema "1.64" exists, and
                // the same check guards the update of the children below.
                if (m_Context.Storage.IsSchemaCreated(OBVATO.Core.DataAccess.DAIndexedDataSchema_1_0.c_name, "1.64"))
                    (indexedTransaction as IndexedShareTransaction).LinkedTransactionOperation = (int)ChildrenTransType;

                result = indexedTransaction.Save();

                if (result != Status.Success)
                {
                    return result;
                }

                if (m_Context.Storage.IsSchemaCreated(OBVATO.Core.DataAccess.DAIndexedDataSchema_1_0.c_name, "1.64"))
                {
                    //Also update the child indexedtransactions (Duplicate info for correct indexation of childs)
                    IndexedShareTransactionCollection childrenIndexedTransactions = new IndexedShareTransactionCollection(m_Context, null);
                    // Every indexed child linked to the main transaction gets the same operation.
                    // The first failed save stops the loop and returns its status.
                    childrenIndexedTransactions.Load(new Criterion(IndexedDataEntity.ShareTransaction, IndexedShareTransactionAttributes.LinkedTransactionId, m_MainTransaction.Id, Criterion.Operators.Equal), 0, 0);

                    if (childrenIndexedTransactions.Any())
                    {
                        foreach (IndexedShareTransaction item in childrenIndexedTransactions)
                        {
                            item.LinkedTransactionOperation = (int)ChildrenTransType;

                            result = item.Save();

                            if (result != Status.Success)
                            {
                                return result;
                            }
                        }
                    }
                }
            }

            return result;
        }
    }
}
