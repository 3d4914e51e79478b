/*
 * Describes the corporate storage schema. The constructor registers twelve CorporateEntities
 * values, each with a table under business and a method that fills a StorageAttributesMapper with
 * attribute-to-column pairs. BuildCreateQuery supplies the resource text used to create the
 * schema. Every mapping method first maps StandardAttributes.Id to id, calls the inherited
 * tracking helper and, for some tables, the lifetime helper, and then adds the entity's own
 * attributes. The mapping methods share no state and only write to the mapper they receive.
 * Subclasses can replace the protected virtual ones to change a table's columns.
 */
using System;
using OBVATO.Core.Storage;

using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess.Schema.Corporate;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Schéma de stockage des corporations
    /// </summary>
    internal class DACorporateSchema_1_0 : DASchema
    {
        /// <summary>
        /// Schema name given to the base class. Because the string is verbatim, the backslash is a
        /// literal character rather than the start of an escape sequence.
        /// </summary>
        public const string c_name = @"business\corporate";

        /// <summary>
        /// Defaults the version to 1.0 and chains to the two-argument constructor. The argument
        /// order here is storage, then version, which is the reverse of the indexed data schema
        /// constructors.
        /// </summary>
        public DACorporateSchema_1_0(DbStorage storage) : this(storage, new Version("1.0")) { }

        /// <summary>
        /// Constructeur, stockage en argument
        /// </summary>
        /// <param name="storage">object de stockage</param>
        public DACorporateSchema_1_0(DbStorage storage, Version version)
            : base(typeof(CorporateEntities), c_name, version, storage)
        {
            // Each registration pairs an entity with its table name and passes a mapping method as
            // a delegate. For the protected virtual methods, the delegate is created from this
            // instance, so it binds to the most derived override even though it is built inside
            // this constructor.
            RegisterTable(CorporateEntities.Director, "business.director", BuildDirectorMappings);
            RegisterTable(CorporateEntities.CorporationInfo, "business.corporation_info", BuildCorporationInfoMappings);
            RegisterTable(CorporateEntities.OtherName, "business.other_name", BuildOtherNameMappings);
            RegisterTable(CorporateEntities.Merge, "business.corporation_merge", BuildMergeMappings);
            // BuildShareCategory is the one mapping method without the Mappings suffix, so a
            // subclass override must use this exact name.
            RegisterTable(CorporateEntities.ShareCategory, "business.share_category", BuildShareCategory);
            RegisterTable(CorporateEntities.ShareTransaction, "business.share_transaction", BuildShareTransactionMappings);
            RegisterTable(CorporateEntities.ShareHolder, "business.shareholder", BuildShareHolderMappings);
            RegisterTable(CorporateEntities.ShareAccount, "business.share_account", BuildShareAccountMappings);
            RegisterTable(CorporateEntities.ShareCertificate, "business.share_certificate", BuildShareCertificateMappings);
            RegisterTable(CorporateEntities.CertificateOperation, "business.certificate_operation", BuildCertificateOperationMappings);
            RegisterTable(CorporateEntities.BankInfo, "business.bank_info", BuildBankInfoMappings);
            RegisterTable(CorporateEntities.Accountant, "business.accountant", BuildAccountantMappings);
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            // The three resource texts are appended to a fresh builder in this order: sequences,
            // then tables, then data. The data text therefore comes after the table definitions.
            return Storage.CreateQueryBuilder() +
                                CorporateSchemaRes_1_0.sequences +
                                CorporateSchemaRes_1_0.tables +
                                CorporateSchemaRes_1_0.data;
        }

        /// <summary>
        /// Assigne les mappings table <--> classe
        /// </summary>
        /// <param name="mapper">Le mapper de stockage</param>
        private void BuildDirectorMappings(StorageAttributesMapper mapper)
        {
            // Standard Attributes
            mapper.AddMapping(StandardAttributes.Id, "id");

            // Director rows get both tracking and lifetime mappings, as do other name, share
            // category, shareholder, bank info and accountant.
            AddTrackingMappings(mapper);
            AddLifetimeMappings(mapper);

            // The attribute is CorporateId but the column is corporation_id, so a rename on either
            // side has to be mirrored in this pair.
            mapper.AddMapping(DirectorAttributes.CorporateId, "corporation_id");
            mapper.AddMapping(DirectorAttributes.ActorId, "actor_id");
            mapper.AddMapping(DirectorAttributes.Position, "position");
            mapper.AddMapping(DirectorAttributes.Type, "type");
        }

        /// <summary>
        /// Assigne les mappings table <--> classe
        /// </summary>
        /// <param name="mapper">Le mapper de stockage</param>
        protected virtual void BuildCorporationInfoMappings(StorageAttributesMapper mapper)
        {
            // Standard Attributes
            mapper.AddMapping(StandardAttributes.Id, "id");

            // Only the tracking helper is called here. Corporation info has no lifetime mappings,
            // unlike the director table.
            AddTrackingMappings(mapper);

            mapper.AddMapping(CorporationInfoAttributes.ActorId, "actor_id");
            mapper.AddMapping(CorporationInfoAttributes.AddressForServiceContactId, "address_for_service_contact_id");
            mapper.AddMapping(CorporationInfoAttributes.AddressForServiceId, "address_for_service_id");
            mapper.AddMapping(CorporationInfoAttributes.FinancialYearEnd, "financial_year_end");
            mapper.AddMapping(CorporationInfoAttributes.BookNumber, "book_number");
            mapper.AddMapping(CorporationInfoAttributes.CheckerFirmId, "checker_firm_id");
            mapper.AddMapping(CorporationInfoAttributes.CheckerId, "checker_id");
            mapper.AddMapping(CorporationInfoAttributes.CurrentRegime, "current_regime");
            mapper.AddMapping(CorporationInfoAttributes.EndReason, "end_reason");
            mapper.AddMapping(CorporationInfoAttributes.FinancialStatementChecked, "financial_statement_checked");
            mapper.AddMapping(CorporationInfoAttributes.ImmatriculationDate, "immatriculation_date");
            mapper.AddMapping(CorporationInfoAttributes.InitialRegime, "initial_regime");
            mapper.AddMapping(CorporationInfoAttributes.LegalForm, "legal_form");
            mapper.AddMapping(CorporationInfoAttributes.NumberOfEmployees, "number_of_employees");
            mapper.AddMapping(CorporationInfoAttributes.PlaceOfIssue, "place_of_issue");
            // The column names for the unanimous shareholder agreement attributes are shorter than
            // the attribute names (has_shareholder_agreement, sa_sign_date). Only this mapping
            // ties each attribute to its column.
            mapper.AddMapping(CorporationInfoAttributes.HasUnanimousShareholderAgreement, "has_shareholder_agreement");
            mapper.AddMapping(CorporationInfoAttributes.UnanimousShareholderAgreementSignDate, "sa_sign_date");
            mapper.AddMapping(CorporationInfoAttributes.HasBoardPowerWithdrawn, "has_board_power_withdrawn");
            // ShareTransfertNextNumber maps to transfert_next_number, the same transfert spelling
            // used by the share transaction's transfert_number column.
            mapper.AddMapping(CorporationInfoAttributes.ShareTransfertNextNumber, "transfert_next_number");
        }

        /// <summary>
        /// Assigne les mappings table <--> classe
        /// </summary>
        /// <param name="mapper">Le mapper de stockage</param>
        protected virtual void BuildOtherNameMappings(StorageAttributesMapper mapper)
        {
            // Standard Attributes
            mapper.AddMapping(StandardAttributes.Id, "id");

            // Other names carry lifetime mappings in addition to tracking.
            AddTrackingMappings(mapper);
            AddLifetimeMappings(mapper);

            mapper.AddMapping(OtherNameAttributes.CorporationId, "corporation_id");
            mapper.AddMapping(OtherNameAttributes.Name, "name");
        }

        /// <summary>
        /// Assigne les mappings table <--> classe
        /// </summary>
        /// <param name="mapper">Le mapper de stockage</param>
        private void BuildMergeMappings(StorageAttributesMapper mapper)
        {
            // Standard Attributes
            mapper.AddMapping(StandardAttributes.Id, "id");

            // Merge rows map tracking only, with no lifetime mappings.
            AddTrackingMappings(mapper);

            // Two distinct attributes fill two separate corporation id columns, corporation_id and
            // merged_corporation_id, together with the merge date.
            mapper.AddMapping(MergeAttributes.CorporationId, "corporation_id");
            mapper.AddMapping(MergeAttributes.MergedCorporationId, "merged_corporation_id");
            mapper.AddMapping(MergeAttributes.MergeDate, "merge_date");
        }

        /// <summary>
        /// Assigne les mappings table <--> classe
        /// </summary>
        /// <param name="mapper">Le mapper de stockage</param>
        protected virtual void BuildShareCategory(StorageAttributesMapper mapper)
        {
            // Standard Attributes
            mapper.AddMapping(StandardAttributes.Id, "id");

            // Share categories carry both tracking and lifetime mappings before their own long
            // list of attributes.
            AddTrackingMappings(mapper);
            AddLifetimeMappings(mapper);

            mapper.AddMapping(ShareCategoryAttributes.CorporationId, "corporation_id");
            mapper.AddMapping(ShareCategoryAttributes.CategoryName, "category_name");
            mapper.AddMapping(ShareCategoryAttributes.Series, "series");
            mapper.AddMapping(ShareCategoryAttributes.Type, "type");
            mapper.AddMapping(ShareCategoryAttributes.Description, "description");
            mapper.AddMapping(ShareCategoryAttributes.ValuePerShare, "value_per_share");
            mapper.AddMapping(ShareCategoryAttributes.Currency, "currency");
            mapper.AddMapping(ShareCategoryAttributes.CertificatePrefix, "certificate_prefix");
            // CertificatePrefix and CertificateNextNumber are stored on the category row, in
            // certificate_prefix and certificate_next_number.
            mapper.AddMapping(ShareCategoryAttributes.CertificateNextNumber, "certificate_next_number");
            mapper.AddMapping(ShareCategoryAttributes.AuthorizedQuantity, "authorized_quantity");
            mapper.AddMapping(ShareCategoryAttributes.VotePerShare, "vote_per_share");
            mapper.AddMapping(ShareCategoryAttributes.DividendRight, "dividend_right");
            mapper.AddMapping(ShareCategoryAttributes.DividendRate, "dividend_rate");
            // DividendVariableRateBasedOn maps to the abbreviated column dividend_vr_based_on, and
            // ShareholderAgreementSubjection below maps to sa_subjection. These names are kept as
            // they stand.
            mapper.AddMapping(ShareCategoryAttributes.DividendVariableRateBasedOn, "dividend_vr_based_on");
            mapper.AddMapping(ShareCategoryAttributes.DividendComputedOn, "dividend_computed_on");
            mapper.AddMapping(ShareCategoryAttributes.DividendFrequency, "dividend_frequency");
            mapper.AddMapping(ShareCategoryAttributes.DividendIsCumulative, "dividend_is_cumulative");
            mapper.AddMapping(ShareCategoryAttributes.DividendRank, "dividend_rank");
            mapper.AddMapping(ShareCategoryAttributes.ProfitRight, "profit_right");
            mapper.AddMapping(ShareCategoryAttributes.ConversionRight, "conversion_right");
            mapper.AddMapping(ShareCategoryAttributes.ReimbursementRight, "reimbursement_right");
            mapper.AddMapping(ShareCategoryAttributes.ReimbursementRank, "reimbursement_rank");
            mapper.AddMapping(ShareCategoryAttributes.CompanyRedemptionRight, "company_redemption_right");
            mapper.AddMapping(ShareCategoryAttributes.ShareholderRedemptionRight, "shareholder_redemption_right");
            mapper.AddMapping(ShareCategoryAttributes.PurchaseRight, "purchase_right");
            mapper.AddMapping(ShareCategoryAttributes.VetoRight, "veto_right");
            mapper.AddMapping(ShareCategoryAttributes.VetoRightPercentage, "veto_right_percentage");
            mapper.AddMapping(ShareCategoryAttributes.PreemptionRight, "preemption_right");
            mapper.AddMapping(ShareCategoryAttributes.TransfertRestriction, "transfert_restriction");
            mapper.AddMapping(ShareCategoryAttributes.ShareholderAgreementSubjection, "sa_subjection");
            mapper.AddMapping(ShareCategoryAttributes.CompanyChargesSubjection, "company_charges_subjection");
            mapper.AddMapping(ShareCategoryAttributes.EndorsementSubjection, "endorsement_subjection");
            mapper.AddMapping(ShareCategoryAttributes.FixedRateType, "fixed_rate_type");
        }

        /// <summary>
        /// Assigne les mappings table <--> classe
        /// </summary>
        /// <param name="mapper">Le mapper de stockage</param>
        protected virtual void BuildShareTransactionMappings(StorageAttributesMapper mapper)
        {
            // Standard Attributes
            mapper.AddMapping(StandardAttributes.Id, "id");

            // Share transactions map tracking only, with no lifetime mappings.
            AddTrackingMappings(mapper);

            // ShareTransactionAttributes
            mapper.AddMapping(ShareTransactionAttributes.CorporationId, "corporation_id");
            // Each transaction row holds both a debit and a credit share account id, with separate
            // debited_quantity and credited_quantity columns below.
            mapper.AddMapping(ShareTransactionAttributes.DebitAccountId, "debit_account_id");
            mapper.AddMapping(ShareTransactionAttributes.CreditAccountId, "credit_account_id");
            mapper.AddMapping(ShareTransactionAttributes.Operation, "operation");
            mapper.AddMapping(ShareTransactionAttributes.Date, "date");
            mapper.AddMapping(ShareTransactionAttributes.CreditedQuantity, "credited_quantity");
            mapper.AddMapping(ShareTransactionAttributes.DebitedQuantity, "debited_quantity");
            mapper.AddMapping(ShareTransactionAttributes.ConsiderationPerShare, "consideration_per_share");
            mapper.AddMapping(ShareTransactionAttributes.TransfertNumber, "transfert_number");
            mapper.AddMapping(ShareTransactionAttributes.Ratio, "ratio");
            mapper.AddMapping(ShareTransactionAttributes.Note, "note");

            // LinkedTransactionId is stored in linked_transaction_id, apart from the other
            // transaction columns.
            mapper.AddMapping(ShareTransactionAttributes.LinkedTransactionId, "linked_transaction_id");
        }

        /// <summary>
        /// Assigne les mappings table <--> classe
        /// </summary>
        /// <param name="mapper">Le mapper de stockage</param>
        private void BuildShareHolderMappings(StorageAttributesMapper mapper)
        {
            // Standard Attributes
            mapper.AddMapping(StandardAttributes.Id, "id");

            // Shareholders carry both tracking and lifetime mappings.
            AddTrackingMappings(mapper);
            AddLifetimeMappings(mapper);

            // As for directors, CorporateId is written to corporation_id.
            mapper.AddMapping(ShareholderAttributes.CorporateId, "corporation_id");
            mapper.AddMapping(ShareholderAttributes.ActorId, "actor_id");
        }

        /// <summary>
        /// Assigne les mappings table <--> classe
        /// </summary>
        /// <param name="mapper">Le mapper de stockage</param>
        protected virtual void BuildShareAccountMappings(StorageAttributesMapper mapper)
        {
            // Standard Attributes
            mapper.AddMapping(StandardAttributes.Id, "id");

            // Share accounts map tracking only.
            AddTrackingMappings(mapper);

            // ShareAccountAttributes
            mapper.AddMapping(ShareAccountAttributes.ShareCategoryId, "category_id");
            // ShareCategoryId is stored in category_id, not share_category_id, so the column name
            // does not follow the attribute name.
            mapper.AddMapping(ShareAccountAttributes.ShareholderId, "shareholder_id");
        }

        /// <summary>
        /// Assigne les mappings table <--> classe
        /// </summary>
        /// <param name="mapper">Le mapper de stockage</param>
        private void BuildShareCertificateMappings(StorageAttributesMapper mapper)
        {
            // Standard Attributes
            mapper.AddMapping(StandardAttributes.Id, "id");

            // Share certificates map tracking only.
            AddTrackingMappings(mapper);

            // ShareCertificateAttributes
            mapper.AddMapping(ShareCertificateAttributes.IssuedFromId, "tx_issued_id");
            // IssuedFromId and CanceledFromId map to tx_issued_id and tx_canceled_id, column names
            // that differ from the attribute names.
            mapper.AddMapping(ShareCertificateAttributes.CanceledFromId, "tx_canceled_id");
            mapper.AddMapping(ShareCertificateAttributes.Number, "number");
        }

        /// <summary>
        /// Assigne les mappings table <--> classe
        /// </summary>
        /// <param name="mapper">Le mapper de stockage</param>
        private void BuildCertificateOperationMappings(StorageAttributesMapper mapper)
        {
            // Standard Attributes
            mapper.AddMapping(StandardAttributes.Id, "id");

            // Certificate operations map tracking only.
            AddTrackingMappings(mapper);

            mapper.AddMapping(CertificateOperationAttributes.TransactionId, "transaction_id");
            mapper.AddMapping(CertificateOperationAttributes.CertificateId, "certificate_id");
            mapper.AddMapping(CertificateOperationAttributes.Quantity, "quantity");
        }

        /// <summary>
        /// Assigne les mappings table <--> classe
        /// </summary>
        /// <param name="mapper">Le mapper de stockage</param>
        private void BuildBankInfoMappings(StorageAttributesMapper mapper)
        {
            // Standard Attributes
            mapper.AddMapping(StandardAttributes.Id, "id");

            // Bank info rows carry both tracking and lifetime mappings.
            AddTrackingMappings(mapper);
            AddLifetimeMappings(mapper);

            mapper.AddMapping(BankInfoAttributes.CorporationId, "corporation_id");
            mapper.AddMapping(BankInfoAttributes.BankId, "bank_id");
            // SucursalId keeps the same spelling in both the attribute and the sucursal_id column.
            mapper.AddMapping(BankInfoAttributes.SucursalId, "sucursal_id");
            mapper.AddMapping(BankInfoAttributes.ContactId, "contact_id");
        }

        /// <summary>
        /// Assigne les mappings table <--> classe
        /// </summary>
        /// <param name="mapper">Le mapper de stockage</param>
        protected virtual void BuildAccountantMappings(StorageAttributesMapper mapper)
        {
            // Standard Attributes
            mapper.AddMapping(StandardAttributes.Id, "id");

            // Accountant rows carry both tracking and lifetime mappings.
            AddTrackingMappings(mapper);
            AddLifetimeMappings(mapper);

            mapper.AddMapping(AccountantAttributes.CorporationId, "corporation_id");
            // AccountantFirmId is stored in accountant_id, not in a column named after the firm
            // attribute.
            mapper.AddMapping(AccountantAttributes.AccountantFirmId, "accountant_id");
            mapper.AddMapping(AccountantAttributes.ContactId, "contact_id");
            mapper.AddMapping(AccountantAttributes.Role, "role");
        }
    }
}
