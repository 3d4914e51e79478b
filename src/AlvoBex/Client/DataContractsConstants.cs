/*
 * Declares enums shared by the client: plain selectors for views and activity state, a job state
 * and a question kind, and [Flags] rights sets. In each rights set, every named right occupies one
 * bit of a 32-bit int, so several rights combine with bitwise OR and are tested with AND or
 * HasFlag. In every rights enum None is 0 and All is -1, which in two's complement sets all 32
 * bits, so All includes every named right and any unnamed bit as well. Ledger and matter rights
 * continue in enums with a _2 suffix, because their first enums already assign every bit from 0 to
 * 31.
 */
using System;

namespace AlvoBex.Client
{
    /// <summary>
    /// The explicit numbers keep each value the same even if the members are reordered; a view
    /// picks one of the three values, never a combination.
    /// </summary>
    public enum ActiveViewType
    {
        Active = 0,
        Inactive = 1,
        All = 2,
    }

    /// <summary>
    /// Example: a user with CRUD and planning rights holds 1 | 4 = 5. Testing (rights &amp;
    /// ActivitiesPlanningFeature) != 0 is true, while the template bit (2) tests false.
    /// </summary>
    [Flags]
    public enum ActivitiesFeatureRights
    {
        None = 0,
        ActivitiesCRUDFeature = 1 << 0,
        ActivitiesTemplateFeature = 1 << 1,
        ActivitiesPlanningFeature = 1 << 2,
        ActivityCodeMappingFeature = 1 << 3,
        ActivitiesEditTECInvoice = 1 << 4,
        ActivitiesCanModifyFixedPrice = 1 << 5,
        ActivitiesCanModifyOutlayPrice = 1 << 6,
        ActivitiesCanModifyBeforeTECLimit = 1 << 7,
        ActivitiesCanTransferMatter = 1 << 8,
        ActivitiesCanTransferRecipient = 1 << 9,
        ActivitiesCanTransferFees = 1 << 10,
        ExternalOutlaysFeature = 1 << 11,
        All = -1,
    }

    /// <summary>
    /// Has the same 0/1/2 layout as ActiveViewType but is a distinct type, so one cannot be passed
    /// as the other without a cast.
    /// </summary>
    public enum ActivityStateView
    {
        Active = 0,
        Inactive = 1,
        All = 2
    }

    /// <summary>
    /// Bits 0 to 27 are named. Bits 28 to 31 have no member but are still set in All.
    /// </summary>
    [Flags]
    public enum AdminFeatureRights
    {
        None = 0,
        AdminValriRioTemplateFeature = 1 << 0,
        AdminManageListFeature = 1 << 1,
        AdminManageClassificationFeature = 1 << 2,
        AdminSettingsFeature = 1 << 3,
        AdminManageProfilFeature = 1 << 4,
        AdminOfficeInfoFeature = 1 << 5,
        AdminLanguageFeature = 1 << 6,
        AdminEventTemplateFeature = 1 << 7,
        AdminGestionEmployeeFeature = 1 << 8,
        AdminGestionNotifications = 1 << 9,
        AdminGestionActivityCodes = 1 << 10,
        AdminGestionClients = 1 << 11,
        AdminMatterDefaultDirectory = 1 << 12,
        AdminStenographie = 1 << 13,
        AdminConflitInteret = 1 << 14,
        AdminBackup = 1 << 15,
        AdminDownloadUpdate = 1 << 16,
        AdminGestionDashboard = 1 << 17,
        AdminMandatsExternes = 1 << 18,
        AdminGestionEntites = 1 << 19,
        AdminDeleteEntity = 1 << 20,
        AdminCloneEntity = 1 << 21,
        AdminMatterDocUpload = 1 << 22,
        AdminUserSessionsManagement = 1 << 23,
        AdminGestionActorAccess = 1 << 24,
        AdminFormTypes = 1 << 25,
        AdminForms = 1 << 26,
        AdminGestionSupplier = 1 << 27,
        All = -1,
    }

    /// <summary>
    /// Sequential values, not flags, so a job holds exactly one state at a time.
    /// </summary>
    public enum AsyncJobState
    {
        Queued = 0,
        InProgress = 1,
        Completed = 2,
        Error = 3,
        Cancelled = 4,
    }

    /// <summary>
    /// Bits 0 to 7 form the first group, and bit 8 starts the incorporation rights.
    /// CorporationInfoFeature at bit 12 is the highest named bit.
    /// </summary>
    [Flags]
    public enum CorpoFeatureRights
    {
        None = 0,
        CorpoSearchFeature = 1 << 0,
        CorpoNUANSFeature = 1 << 1,
        CorpoRequestListFeature = 1 << 2,
        CorpoCreateMinuteBookFeature = 1 << 3,
        CorpoPublishMinuteBookFeature = 1 << 4,
        CorpoCreateCategInfoFeature = 1 << 5,
        CorpoTransactionsFeature = 1 << 6,
        CorpoReportFeature = 1 << 7,

        CorpoIncorporationFeature = 1 << 8,
        CorpoIncorporationQuebecFeature = 1 << 9,
        CorpoIncorporationOntarioFeature = 1 << 10,
        CorpoIncorporationFederalFeature = 1 << 11,
        CorporationInfoFeature = 1 << 12,
        All = -1,
    }

    /// <summary>
    /// Bits 4 to 8 are left unnamed, so DocumentDownloadFeature is 1 &lt;&lt; 9 = 512 rather than
    /// 16.
    /// </summary>
    [Flags]
    public enum DocumentFeatureRights
    {
        None = 0,
        DocumentCRUDFeature = 1 << 0,
        DocumentPublishFeature = 1 << 1,
        DocumentDirManagerFeature = 1 << 2,
        DocumentScanFeature = 1 << 3,
        DocumentDownloadFeature = 1 << 9,
        All = -1,
    }
    
    /// <summary>
    /// Example: granting only the people and matter tabs gives 16 | 32 = 48, and
    /// HasFlag(MainAdminTab) on that value is false.
    /// </summary>
    [Flags]
    public enum GeneralFeatureRights
    {
        None = 0,
        GeneralTransfertExcel = 1 << 0,
        GeneralProductionValriRio = 1 << 1,
        GeneralViewPrint = 1 << 2,
        MainDashboardTab = 1 << 3,
        MainPeopleTab = 1 << 4,
        MainMatterTab = 1 << 5,
        MainActivitiesTab = 1 << 6,
        MainDocumentsTab = 1 << 7,
        MainAdminTab = 1 << 8,
        MainPrefTab = 1 << 9,
        GeneralImportExportXML = 1 << 10,
        MainTimeSheetTab = 1 << 11,
        MainFinanceTab = 1 << 12,
        MainReportTab = 1 << 13,
        InHouseGeneral = 1 << 14,
        MainChatTab = 1 << 15,
        All = -1,
    }

    /// <summary>
    /// Only bits 0 to 2 are named. All still covers the 29 bits no member names.
    /// </summary>
    [Flags]
    public enum ValriRioFeatureRights
    {
        None = 0,
        ValriRioActivateTemplateFeature = 1 << 0,
        ValriRioMajTemplateFeature = 1 << 1,
        ValriRioCRUDFeature = 1 << 2,
        All = -1,
    }

    /// <summary>
    /// All 32 bits of this enum carry a named right, and further ledger rights live in
    /// LedgerFeatureRights_2.
    /// </summary>
    [Flags]
    public enum LedgerFeatureRights
    {
        None = 0,
        LedgerTransactionTypeGLOpeningBalance = 1 << 0,
        LedgerTransactionTypeGLJournal = 1 << 1,
        LedgerTransactionTypeGLCheck = 1 << 2,
        LedgerTransactionTypeGLDeposit = 1 << 3,
        LedgerTransactionTypeARInvoice = 1 << 4,
        LedgerTransactionTypeARCredit = 1 << 5,
        LedgerTransactionTypeARInterest = 1 << 6,
        LedgerTransactionTypeARRadiation = 1 << 7,
        LedgerTransactionTypeARPayment = 1 << 8,
        LedgerTransactionTypeARRefund = 1 << 9,
        LedgerTransactionTypeAPInvoice = 1 << 10,
        LedgerTransactionTypeAPCredit = 1 << 11,
        LedgerTransactionTypeAPPayment = 1 << 12,
        LedgerTransactionTypeAPRefund = 1 << 13,

        LedgerTransactionTypeTaxRebate = 1 << 14,
        LedgerTransactionTypeProvision = 1 << 15,
        LedgerTransactionTypeNSF = 1 << 16,

        LedgerGLAccountFeature = 1 << 17,
        LedgerGeneralJournal = 1 << 18,
        LedgerBankConciliation = 1 << 19,
        LedgerInvoiceTemplateFeature = 1 << 20,
        LedgerAccountStatementTemplateFeature = 1 << 21,
        LedgerWorkInProgress = 1 << 22,

        LedgerPayableAccount = 1 << 23,
        LedgerSupplierJournal = 1 << 24,
        LedgerFinanceSummary = 1 << 25,

        LedgerTransactionTypeARAdvanceTrust = 1 << 26,
        LedgerTransactionTypeTrustWithDrawal = 1 << 27,
        LedgerTrustAccount = 1 << 28,


        LedgerManageClientAssetFeature = 1 << 29,
        LedgerAccountStatement = 1 << 30,
        /// <summary>
        /// 1 &lt;&lt; 31 is evaluated as an int and lands on the sign bit, giving int.MinValue
        /// (-2147483648). A value holding this right is therefore negative, and it must be tested
        /// bitwise, not by comparing with zero.
        /// </summary>
        LedgerProvisionalInvoice = 1 << 31,
        All = -1,
    }
    
    /// <summary>
    /// A separate value that is checked on its own. Its bit positions have no relation to
    /// LedgerFeatureRights: the ARPayment right sits at bit 8 in that enum but at bit 18 here.
    /// </summary>
    [Flags]
    public enum LedgerFeatureRights_2
    {
        None = 0,
        LedgerInvoiceFamily = 1 << 0,
        LedgerRecoveryFamily = 1 << 1,
        LedgerDepositFamily = 1 << 2,
        LedgerAccountingFamily = 1 << 3,
        LedgerSupplierFamily = 1 << 4,
        LedgerTrustFamily = 1 << 5,
        LedgerManageFinanceTemplate = 1 << 6,
        LedgerInvoiceList = 1 << 7,
        LedgerCRUDFeature = 1 << 8,
        LedgerSupplierCancellationCheck = 1 << 9,
        LedgerClientCancellationCheck = 1 << 10,
        LedgerDisplayAmountFeesWhenTyping = 1 << 11,
        LedgerCloseFiscalYear = 1 << 12,
        LedgerEditClosedFiscalYear = 1 << 13,
        LedgerGlobalFinanceSummaryAmount = 1 << 14,
        LedgerMatterFinanceSummaryAmount = 1 << 15,
        LedgerMatterCancelWIP = 1 << 16,
        LedgerTransactionTypeARInvoiceAccounting = 1 << 17,
        LedgerTransactionTypeARPayment = 1 << 18,

        All = -1,
    }

    /// <summary>
    /// Every bit from 0 to 31 is named, so matter rights continue in MatterFeatureRights_2.
    /// </summary>
    [Flags]
    public enum MatterFeatureRights
    {
        None = 0,
        MatterCivilFeature = 1 << 0,
        MatterFamilialFeature = 1 << 1,
        MatterCriminalFeature = 1 << 2,
        MatterAdministrativeFeature = 1 << 3,
        MatterBusinessLawFeature = 1 << 4,
        MatterBusinessDevFeature = 1 << 5,
        MatterLegalOpinionFeature = 1 << 6,
        MatterIncorporationFeature = 1 << 7,
        MatterCorporateBookFeature = 1 << 8,
        MatterDevFeature = 1 << 9,
        MatterOtherFeature = 1 << 10,
        MatterManageMattersFeature = 1 << 11,
        MatterFuncSoquij = 1 << 12,
        MatterFuncCaij = 1 << 13,
        MatterSummaryTab = 1 << 14,
        MatterPeopleTab = 1 << 15,
        MatterActivitiesTab = 1 << 16,
        MatterDocumentsTab = 1 << 17,
        MatterFunctionTab = 1 << 18,
        MatterReportTab = 1 << 19,
        MatterCRUDFeature = 1 << 20,
        MatterSetChinaWallFeature = 1 << 21,
        MatterSeeAllChinaFeature = 1 << 22,
        MatterDashboardTab = 1 << 23,
        MatterFormDraftFeature = 1 << 24,
        MatterFormFeature = 1 << 25,
        MatterEmployeeFeature = 1 << 26,
        MatterJurisMandatLawyer = 1 << 27,
        MatterGeneralInvoiceFeature = 1 << 28,
        ChatCRUDFeature = 1 << 29,
        MatterFormTab = 1 << 30,
        /// <summary>
        /// The unchecked cast accepts the sign-bit result, int.MinValue, as the constant. Any set
        /// that contains this right is a negative int.
        /// </summary>
        MatterChatTab = unchecked((int)(1 << 31)),
        All = -1,
    }
    
    /// <summary>
    /// Bit positions are independent of MatterFeatureRights. Bits 4 to 22 hold one right per matter
    /// property, and bits 0 to 3 hold features and tabs.
    /// </summary>
    [Flags]
    public enum MatterFeatureRights_2
    {
        None = 0,
        MatterLaborFeature = 1 << 0,
        MatterFinanceTab = 1 << 1,
        MatterInstanceFeature = 1 << 2,
        MatterEmployeeCardTab = 1 << 3,
        MatterTypeProperty = 1 << 4,
        MatterNumberProperty = 1 << 5,
        MatterCourtNumberProperty = 1 << 6,
        MatterJurisMandatProperty = 1 << 7,
        MatterDescriptionProperty = 1 << 8,
        MatterClientProperty = 1 << 9,
        MatterResponsibleProperty = 1 << 10,
        MatterClientResponsibleProperty = 1 << 11,
        MatterAssigneeProperty = 1 << 12,
        MatterStartProperty = 1 << 13,
        MatterEndProperty = 1 << 14,
        MatterSearchResultProperty = 1 << 15,
        MatterReferencePersonProperty = 1 << 16,
        MatterIntervenorsProperty = 1 << 17,
        MatterClassificationsProperty = 1 << 18,
        MatterNotesProperty = 1 << 19,
        MatterMetadataProperty = 1 << 20,
        MatterStateProperty = 1 << 21,
        MatterOfficeProperty = 1 << 22,
        All = -1
    }
    
    /// <summary>
    /// Bits 0 to 11 are named. Example: mandate plus assignee rights is 16 | 512 = 528.
    /// </summary>
    [Flags]
    public enum OtherFeatureRights
    {
        None = 0,
        ActorSearchBarreauQc = 1 << 0,
        IntercomFeature = 1 << 1,
        GoogleCalendarFeature = 1 << 2,
        MesuroMaitreFeature = 1 << 3,
        EmployeeMandateFeature = 1 << 4,
        ExportFormsFeature = 1 << 5,
        JurisMandatAcceptFormFeature = 1 << 6,
        JurisMandatRefuseFormFeature = 1 << 7,
        SeeDataWithoutRoleObjectLinkFeature = 1 << 8,
        CanSetAssigneeFeature = 1 << 9,
        BusinessConnectFeature = 1 << 10,
        BusinessConnectAdminFeature = 1 << 11,
        All = -1,
    }
    
    /// <summary>
    /// Example: CRUD on physical people only is 1 | 2 = 3. A check for MoralPeopleFeature (4) on
    /// that value fails.
    /// </summary>
    [Flags]
    public enum PeopleFeatureRights
    {
        None = 0,
        PeopleCRUDFeature = 1 << 0,
        PhysicalPeopleFeature = 1 << 1,
        MoralPeopleFeature = 1 << 2,
        GroupPeopleFeature = 1 << 3,
        ConflictOfInterest = 1 << 4,
        All = -1,
    }

    /// <summary>
    /// Not flags; a question is either General or Choice.
    /// </summary>
    public enum QuestionType
    {
        General = 0,
        Choice = 1
    }

    /// <summary>
    /// Nine report families take bits 0 to 8. Example: finance plus trust is 1 | 4 = 5, and All
    /// still passes any family test.
    /// </summary>
    [Flags]
    public enum ReportFeatureRights
    {
        None = 0,
        ReportFamilyFinance = 1 << 0,
        ReportFamilyStats = 1 << 1,
        ReportFamilyTrust = 1 << 2,
        ReportFamilyBarreauQc = 1 << 3,
        ReportFamilyClient = 1 << 4,
        ReportFamilySupplier = 1 << 5,
        ReportFamilyTec = 1 << 6,
        ReportFamilyActivity = 1 << 7,
        ReportFamilyList = 1 << 8,
        All = -1,
    }
}
