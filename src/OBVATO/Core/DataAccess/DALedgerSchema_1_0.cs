/*
 * Version 1.0 of the ledger schema, built directly on DASchema with the LedgerEntity type and the
 * name held in c_name. The constructor registers nineteen tables, each paired with a protected
 * virtual method that lists attribute-to-column mappings. BuildCreateQuery supplies the creation
 * script from the tables and data resources. Each mapping method is passed as a delegate created
 * from a virtual method on this instance, so a later ledger schema that overrides one gets its
 * override registered. That override can call the base method first and then add columns.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess.Schema.Ledger;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
    #region Database Schema 1.0
    /// <summary>
    /// Base schema v1.0 (framework 4.1)
    /// </summary>
    internal class DALedgerSchema_1_0 : DASchema
    {
        #region Members

        /// <summary>
        /// This is the schema name handed to DASchema by the version constructor. As an internal
        /// static field, other classes in the assembly can read it without an instance.
        /// </summary>
        internal static string c_name = "ledger";

        private Logger m_logger;

        #endregion

        #region Consructors / Destructors

        /// <summary>
        /// Default constructor
        /// </summary>
        public DALedgerSchema_1_0(Storage.DbStorage storage) : this(new Version(1, 0), storage)
        {
        }

        /// <summary>
        /// Version constructor
        /// </summary>
        public DALedgerSchema_1_0(Version version, Storage.DbStorage storage) : base(typeof(LedgerEntity), DALedgerSchema_1_0.c_name, version, storage)
        {
            // Each entity value is tied to a qualified table name and a mapping method. A delegate
            // made from a virtual method binds to the most-derived override, so a subclass can
            // change a table's columns without registering it again.
            RegisterTable(LedgerEntity.GLAccount, "ledger.gl_account", BuildGLAccountMapping);
            RegisterTable(LedgerEntity.GLTransaction, "ledger.gl_transaction", BuildGLTransactionMapping);
            RegisterTable(LedgerEntity.GLPosting, "ledger.gl_posting", BuildGLPostingMapping);
            RegisterTable(LedgerEntity.SystemAccount, "ledger.system_account", BuildSystemAccountMapping);
            RegisterTable(LedgerEntity.Tax, "ledger.tax", BuildTaxMapping);
            RegisterTable(LedgerEntity.TaxRate, "ledger.tax_rate", BuildTaxRateMapping);
            RegisterTable(LedgerEntity.TaxGroup, "ledger.tax_group", BuildTaxGroupMapping);
            RegisterTable(LedgerEntity.TaxGroupItem, "ledger.tax_group_item", BuildTaxGroupItemMapping);
            RegisterTable(LedgerEntity.SubLedgerTransaction, "ledger.subledger_transaction", BuildSubLedgerTransactionMapping);
            RegisterTable(LedgerEntity.ClientTransaction, "ledger.client_transaction", BuildClientTransactionMapping);
            RegisterTable(LedgerEntity.TrustTransaction, "ledger.trust_transaction", BuildTrustTransactionMapping);
            RegisterTable(LedgerEntity.SupplierTransaction, "ledger.supplier_transaction", BuildSupplierTransactionMapping);
            RegisterTable(LedgerEntity.AppliedDetail, "ledger.applied_detail", BuildAppliedDetailMapping);
            // Entity and table names differ here: FinancialTemplate is stored in
            // ledger.financial_model. The two conciliation entities below drop the GL prefix in
            // their table names.
            RegisterTable(LedgerEntity.FinancialTemplate, "ledger.financial_model", BuildFinancialTemplateMapping);
            RegisterTable(LedgerEntity.SubLedgerDistribution, "ledger.subledger_distribution", BuildSubLedgerDistributionMapping);
            RegisterTable(LedgerEntity.GLConciliation, "ledger.conciliation", BuildConciliationMapping);
            RegisterTable(LedgerEntity.GLConciliationPostings, "ledger.conciliation_posting", BuildConciliationPostingMapping);
            RegisterTable(LedgerEntity.ClientAsset, "ledger.client_asset", BuildClientAssetMapping);
            RegisterTable(LedgerEntity.ClientAssetTransaction, "ledger.client_asset_transaction", BuildClientAssetTransactionMapping);
        }

        #endregion

        #region DASchema: Build Methods

        protected override QueryBuilder BuildCreateQuery()
        {
            // The + operator appends in order, so the tables resource comes before the data
            // resource in the returned builder. No base create query is included.
            return Storage.CreateQueryBuilder() + LedgerSchemaRes_1_0.tables + LedgerSchemaRes_1_0.data;
        }

        /// <summary>
        /// The mapping lists Id first, then the shared columns from AddTrackingMappings, then the
        /// account's own columns. Sixteen of the nineteen mapping methods in this class follow this
        /// order.
        /// </summary>
        protected virtual void BuildGLAccountMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");

            AddTrackingMappings(mapper);

            mapper.AddMapping(GLAccountAttributes.Number, "number");
            mapper.AddMapping(GLAccountAttributes.Name, "name");
            mapper.AddMapping(GLAccountAttributes.Category, "category");
            mapper.AddMapping(GLAccountAttributes.SubCategory, "subcategory");
            mapper.AddMapping(GLAccountAttributes.IsInactive, "is_inactive");
            mapper.AddMapping(GLAccountAttributes.MaskIfBalanceIsZero, "mask_if_balance_is_zero");
            // SubCategoryMetaData is stored in the column named metadata, and GroupId below is
            // stored in balance_sheet_category. A search by column name will not turn up these
            // attribute names.
            mapper.AddMapping(GLAccountAttributes.SubCategoryMetaData, "metadata");
            mapper.AddMapping(GLAccountAttributes.CheckPrintTemplateId, "check_print_template_id");
            mapper.AddMapping(GLAccountAttributes.GroupId, "balance_sheet_category");
        }

        protected virtual void BuildGLTransactionMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");

            AddTrackingMappings(mapper);

            mapper.AddMapping(GLTransactionAttributes.Number, "number");
            mapper.AddMapping(GLTransactionAttributes.Reference, "reference");
            mapper.AddMapping(GLTransactionAttributes.Description, "description");
            // TransTypeId maps to type_system_id. RefObjectClassId and RefObjectId then use two
            // separate columns, one for a class id and one for an object id.
            mapper.AddMapping(GLTransactionAttributes.TransTypeId, "type_system_id");
            mapper.AddMapping(GLTransactionAttributes.TransDate, "trans_date");
            mapper.AddMapping(GLTransactionAttributes.RefObjectClassId, "reference_object_class_id");
            mapper.AddMapping(GLTransactionAttributes.RefObjectId, "reference_object_id");
            mapper.AddMapping(GLTransactionAttributes.Archived, "archived");
        }

        protected virtual void BuildGLPostingMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");

            AddTrackingMappings(mapper);

            // A posting stores its transaction's id and also a copy-named transaction_date column
            // of its own.
            mapper.AddMapping(GLPostingAttributes.TransactionId, "transaction_id");
            mapper.AddMapping(GLPostingAttributes.TransactionDate, "transaction_date");
            mapper.AddMapping(GLPostingAttributes.AccountId, "account_id");
            // Credit and debit are two separate columns, credit_mnt and debit_mnt, rather than one
            // signed amount.
            mapper.AddMapping(GLPostingAttributes.Credit, "credit_mnt");
            mapper.AddMapping(GLPostingAttributes.Debit, "debit_mnt");
        }

        protected virtual void BuildSystemAccountMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");

            AddTrackingMappings(mapper);

            mapper.AddMapping(SystemAccountAttributes.SystemId, "system_id");
            mapper.AddMapping(SystemAccountAttributes.AccountId, "account_id");
            // InfoBureauId maps to info_bureau_id alongside the system and account ids.
            mapper.AddMapping(SystemAccountAttributes.InfoBureauId, "info_bureau_id");
        }

        protected virtual void BuildTaxMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");

            AddTrackingMappings(mapper);

            mapper.AddMapping(TaxAttributes.NameId, "name_id");
            mapper.AddMapping(TaxAttributes.Number, "number");
            // The tax row holds two GL account ids, one for paid tax and one for received tax.
            mapper.AddMapping(TaxAttributes.PaidGLAccountId, "paid_glaccount_id");
            mapper.AddMapping(TaxAttributes.ReceivedGLAccountId, "received_glaccount_id");
            mapper.AddMapping(TaxAttributes.SystemId, "system_id");
        }

        protected virtual void BuildTaxRateMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");

            AddTrackingMappings(mapper);
            // TaxRate is the only mapping in this class that also calls AddLifetimeMappings, so
            // its columns include the lifetime set as well as the tracking set.
            AddLifetimeMappings(mapper);

            mapper.AddMapping(TaxRateAttributes.TaxId, "tax_id");
            mapper.AddMapping(TaxRateAttributes.Type, "type");
            mapper.AddMapping(TaxRateAttributes.Value, "value");
            mapper.AddMapping(TaxRateAttributes.CompoundToId, "compound_to_id");
        }

        protected virtual void BuildTaxGroupMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");

            AddTrackingMappings(mapper);

            mapper.AddMapping(TaxGroupAttributes.NameId, "name_id");
            mapper.AddMapping(TaxGroupAttributes.DivisionId, "division_id");
            mapper.AddMapping(TaxGroupAttributes.SystemId, "system_id");
            mapper.AddMapping(TaxGroupAttributes.TypeId, "type_id");
        }

        protected virtual void BuildTaxGroupItemMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");

            AddTrackingMappings(mapper);

            mapper.AddMapping(TaxGroupItemAttributes.TaxId, "tax_id");
            mapper.AddMapping(TaxGroupItemAttributes.TaxGroupId, "tax_group_id");
            // Rank comes from the shared RankAttributes set rather than from
            // TaxGroupItemAttributes, and it is stored in the rank column.
            mapper.AddMapping(RankAttributes.Rank, "rank");
        }

        /// <summary>
        /// This is the widest mapping in the class, with eighteen entity columns after the tracking
        /// ones.
        /// </summary>
        protected virtual void BuildSubLedgerTransactionMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");

            AddTrackingMappings(mapper);

            mapper.AddMapping(SubLedgerTransactionAttributes.Number, "number");
            mapper.AddMapping(SubLedgerTransactionAttributes.Reference, "reference");
            mapper.AddMapping(SubLedgerTransactionAttributes.Description, "description");
            mapper.AddMapping(SubLedgerTransactionAttributes.TransType, "trans_type");
            mapper.AddMapping(SubLedgerTransactionAttributes.TransDate, "trans_date");
            mapper.AddMapping(SubLedgerTransactionAttributes.TransMode, "trans_mode");
            mapper.AddMapping(SubLedgerTransactionAttributes.ActorId, "actor_id");
            mapper.AddMapping(SubLedgerTransactionAttributes.MatterId, "matter_id");
            mapper.AddMapping(SubLedgerTransactionAttributes.TotalTransAmount, "total_trans_amount");
            mapper.AddMapping(SubLedgerTransactionAttributes.TotalPayAmount, "total_pay_amount");
            mapper.AddMapping(SubLedgerTransactionAttributes.Balance, "balance");
            mapper.AddMapping(SubLedgerTransactionAttributes.IsPaid, "is_paid");
            mapper.AddMapping(SubLedgerTransactionAttributes.IsCanceled, "is_canceled");
            mapper.AddMapping(SubLedgerTransactionAttributes.MainAccountId, "main_account_id");
            mapper.AddMapping(SubLedgerTransactionAttributes.HasCheck, "has_check");
            mapper.AddMapping(SubLedgerTransactionAttributes.HasReceipt, "has_receipt");
            mapper.AddMapping(SubLedgerTransactionAttributes.Immutable, "immutable");
            mapper.AddMapping(SubLedgerTransactionAttributes.DepositId, "deposit_id");
        }

        protected virtual void BuildClientTransactionMapping(StorageAttributesMapper mapper)
        {
            // The client, trust and supplier transaction mappings skip AddTrackingMappings.
            // Besides their own columns, they map only Id and the Deleted flag.
            mapper.AddMapping(StandardAttributes.Id, "id");

            mapper.AddMapping(TrackingAttributes.Deleted, "deleted");

            // Amount columns come in pairs with the suffixes _x and _j; each _j column holds the
            // Judicial variant of the attribute.
            mapper.AddMapping(ClientTransactionAttributes.MntFee, "mnt_fee_x");
            mapper.AddMapping(ClientTransactionAttributes.MntFeeJudicial, "mnt_fee_j");
            mapper.AddMapping(ClientTransactionAttributes.MntOutlay, "mnt_outlay_x");
            mapper.AddMapping(ClientTransactionAttributes.MntOutlayJudicial, "mnt_outlay_j");
            mapper.AddMapping(ClientTransactionAttributes.MntBeforeTax, "mnt_before_tax");
            mapper.AddMapping(ClientTransactionAttributes.MntTotalTax, "mnt_total_tax");
            // Taxes maps to cl_taxes here, while the supplier mapping uses cp_taxes.
            mapper.AddMapping(ClientTransactionAttributes.Taxes, "cl_taxes");
        }

        protected virtual void BuildTrustTransactionMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");

            mapper.AddMapping(TrackingAttributes.Deleted, "deleted");

            mapper.AddMapping(TrustTransactionAttributes.MntFee, "mnt_fee");
            mapper.AddMapping(TrustTransactionAttributes.MntSettlement, "mnt_settlement");
            mapper.AddMapping(TrustTransactionAttributes.MntBalanceFee, "mnt_balance_fee");
            mapper.AddMapping(TrustTransactionAttributes.MntBalanceSettlement, "mnt_balance_settlement");
            mapper.AddMapping(TrustTransactionAttributes.MainTransactionId, "main_transaction_id");
            // DisponibilityDate is stored in disponibility_date, spelled as the attribute is.
            mapper.AddMapping(TrustTransactionAttributes.DisponibilityDate, "disponibility_date");
        }

        protected virtual void BuildSupplierTransactionMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");

            mapper.AddMapping(TrackingAttributes.Deleted, "deleted");

            // Apart from Id and Deleted, this is the only column mapped for supplier transactions.
            mapper.AddMapping(SupplierTransactionAttributes.Taxes, "cp_taxes");
        }

        protected virtual void BuildAppliedDetailMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");

            AddTrackingMappings(mapper);

            // SourceId and AppliedToId are stored as trans_source_id and trans_applied_to_id.
            mapper.AddMapping(AppliedDetailAttributes.SourceId, "trans_source_id");
            mapper.AddMapping(AppliedDetailAttributes.AppliedToId, "trans_applied_to_id");
            mapper.AddMapping(AppliedDetailAttributes.Amount, "amount");
            mapper.AddMapping(AppliedDetailAttributes.Immutable, "immutable");
        }

        protected virtual void BuildFinancialTemplateMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");

            AddTrackingMappings(mapper);

            mapper.AddMapping(FinancialTemplateAttributes.Type, "type");
            mapper.AddMapping(FinancialTemplateAttributes.Name, "name");
            mapper.AddMapping(FinancialTemplateAttributes.Description, "description");
            // Definition is a single column, kept next to type, name and description.
            mapper.AddMapping(FinancialTemplateAttributes.Definition, "definition");
        }

        protected virtual void BuildSubLedgerDistributionMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");

            AddTrackingMappings(mapper);

            mapper.AddMapping(SubLedgerDistributionAttributes.TransactionId, "transaction_id");
            mapper.AddMapping(SubLedgerDistributionAttributes.ActorId, "actor_id");
            mapper.AddMapping(SubLedgerDistributionAttributes.BilledHour, "billed_hour");
            mapper.AddMapping(SubLedgerDistributionAttributes.BilledHourMnt, "billed_hour_mnt");
            // The column for BilledAjustementMnt is billed_ajust_mnt, shorter than the attribute
            // name.
            mapper.AddMapping(SubLedgerDistributionAttributes.BilledAjustementMnt, "billed_ajust_mnt");
            mapper.AddMapping(SubLedgerDistributionAttributes.TotalMnt, "total_mnt");
        }

        protected virtual void BuildConciliationMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");

            AddTrackingMappings(mapper);

            mapper.AddMapping(GLConciliationAttributes.AccountId, "account_id");
            mapper.AddMapping(GLConciliationAttributes.Closed, "closed");
            // StartDate and EndDate map to date_start and date_end, with the word order reversed
            // from the attribute names.
            mapper.AddMapping(GLConciliationAttributes.StartDate, "date_start");
            mapper.AddMapping(GLConciliationAttributes.EndDate, "date_end");
            mapper.AddMapping(GLConciliationAttributes.StatementBalance, "statement_balance");
        }

        protected virtual void BuildConciliationPostingMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");

            AddTrackingMappings(mapper);

            mapper.AddMapping(GLConciliationPostingAttributes.ConciliationId, "conciliation_id");
            mapper.AddMapping(GLConciliationPostingAttributes.PostingId, "posting_id");
            // Concilied and ConciliedDate use the column names concilied and concilied_date as
            // they stand.
            mapper.AddMapping(GLConciliationPostingAttributes.Concilied, "concilied");
            mapper.AddMapping(GLConciliationPostingAttributes.ConciliedDate, "concilied_date");
        }

        protected virtual void BuildClientAssetMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");

            AddTrackingMappings(mapper);

            mapper.AddMapping(ClientAssetAttributes.Description, "description");
            mapper.AddMapping(ClientAssetAttributes.MatterId, "matter_id");
            mapper.AddMapping(ClientAssetAttributes.TypeId, "type_id");
        }

        protected virtual void BuildClientAssetTransactionMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");

            AddTrackingMappings(mapper);

            mapper.AddMapping(ClientAssetTransactionAttributes.ClientAssetId, "client_asset_id");
            mapper.AddMapping(ClientAssetTransactionAttributes.AssetLocation, "asset_location");
            // Date and Type map to trans_date and trans_type. The sender and the receiver each
            // have an actor id column and a name column.
            mapper.AddMapping(ClientAssetTransactionAttributes.Date, "trans_date");
            mapper.AddMapping(ClientAssetTransactionAttributes.FromActorId, "from_actor_id");
            mapper.AddMapping(ClientAssetTransactionAttributes.FromName, "from_name");
            mapper.AddMapping(ClientAssetTransactionAttributes.ReceiptNumber, "receipt_number");
            mapper.AddMapping(ClientAssetTransactionAttributes.ToActorId, "to_actor_id");
            mapper.AddMapping(ClientAssetTransactionAttributes.ToName, "to_name");
            mapper.AddMapping(ClientAssetTransactionAttributes.Type, "trans_type");
        }

        #endregion

        #region Instances

        /// <summary>
        /// ActionsLog instance.
        /// </summary>
        private Logger Log
        {
            get
            {
                // The logger is created on first access and then cached in m_logger for later
                // calls.
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DALedgerSchema_1_0");
                }

                return m_logger;
            }
        }

        #endregion
    }

    #endregion
}
