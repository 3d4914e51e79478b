/*
 * Holds integer identifiers for features, tabs, rights and properties as compile-time constants.
 * None is 0, every other value is negative, and all values are distinct. Most regions open with a
 * private round parent constant, such as -100 for General or -1300 for Ledger, and their members
 * count down from it, so C# integer division by 100 usually recovers the band: -1342 / 100 is -13,
 * giving -1300. Main tabs, in-house rights and Matter tabs have no parent of their own. Being
 * const, the numbers are copied into calling code at compile time, so changing one means
 * rebuilding every consumer. The using directive supplies ObsoleteAttribute.
 */
using System;

namespace OBVATO.Classes {
    /// <summary>
    /// Static, so it cannot be instantiated or inherited; callers read each value as
    /// FeatureIds.Name.
    /// </summary>
    public static class FeatureIds {
        /// <summary>
        /// None is 0, the default value of an int, so an unset feature id field reads as None;
        /// every other constant is negative and cannot match it.
        /// </summary>
        public const int None = 0;

        /// <summary>
        /// Obsolete with no message and no error flag, so a reference compiles with a warning
        /// rather than failing. The value -1 stays taken in this class. The -1 to -5 entries sit
        /// before the first hundred band and outside every region.
        /// </summary>
        [Obsolete] public const int WebBasicFeature = -1;

        [Obsolete] public const int WebTimeSheetFeature = -2;

        [Obsolete] public const int WebVirtualMinuteBookFeature = -3;

        [Obsolete] public const int WebCorpoFeature = -4;

        [Obsolete] public const int WebAdminFeature = -5;
        #region General

        /// <summary>
        /// Private, so only this class can name it; -100 heads the General band, whose public
        /// members run from -101 to -109.
        /// </summary>
        const int GeneralFeatureParent = -100;

        /// <summary>
        /// Like -102 and -103 below, this entry warns when referenced, but its value remains
        /// occupied in the General band.
        /// </summary>
        [Obsolete] public const int GeneralEditFeature = -101;

        [Obsolete] public const int GeneralDeleteFeature = -102;

        [Obsolete] public const int GeneralAddFeature = -103;

        /// <summary>
        /// Not obsolete, so a reference to it compiles without a warning; the active General
        /// entries are -104 to -107 and -109.
        /// </summary>
        public const int GeneralTransfertExcel = -104;

        public const int GeneralProductionValriRio = -105;

        public const int GeneralViewPrint = -106;

        public const int GeneralImportExportXML = -107;

        /// <summary>
        /// -108 is obsolete between two active entries, so a new General id continues at -110
        /// rather than reusing -108.
        /// </summary>
        [Obsolete] public const int GeneralExcelReporting = -108;

        public const int GeneralWordExport = -109;

        #endregion

        #region MainTab

        /// <summary>
        /// Main tabs start at -151 inside the General hundred and have no parent constant; -151 /
        /// 100 truncates to -1, the same as for -100, so a hundreds check cannot tell a main tab
        /// from a General feature.
        /// </summary>
        public const int MainDashboardTab = -151;

        public const int MainPeopleTab = -152;

        public const int MainMatterTab = -153;

        public const int MainActivitiesTab = -154;

        public const int MainDocumentsTab = -155;

        public const int MainAdminTab = -156;

        public const int MainPrefTab = -157;

        public const int MainTimeSheetTab = -158;

        public const int MainFinanceTab = -159;

        public const int MainReportTab = -160;

        public const int MainChatTab = -161;

        /// <summary>
        /// -162 ends the main tab run, which is contiguous from -151.
        /// </summary>
        public const int PublishedFileTab = -162;

        #endregion

        #region ussrs rights

        /// <summary>
        /// In-house rights take -195 to -199, the last five values before the Admin parent -200, so
        /// this run cannot grow by counting down without entering the Admin band.
        /// </summary>
        public const int InHouseGeneral = -195;

        public const int InHouseSupport = -196;

        public const int InHouseForfait = -197;

        public const int InHouseAdmin = -198;

        public const int InHouseUpload = -199;

        #endregion

        #region Admin

        /// <summary>
        /// -200 heads the Admin band; its public members run without a break from -201 to -261, and
        /// the Admin region also encloses the Corpo region.
        /// </summary>
        const int AdminFeatureParent = -200;

        public const int AdminValriRioTemplateFeature = -201;

        public const int AdminManageListFeature = -202;

        public const int AdminManageClassificationFeature = -203;

        public const int AdminSettingsFeature = -204;

        public const int AdminManageProfilFeature = -205;

        public const int AdminOfficeInfoFeature = -206;

        public const int AdminLanguageFeature = -207;

        [Obsolete] public const int AdminEventTemplateFeature = -208;

        public const int AdminGestionEmployeeFeature = -209;

        public const int AdminGestionNotifications = -210;

        public const int AdminGestionActivityCodes = -211;

        public const int AdminGestionClients = -212;

        public const int AdminMatterDefaultDirectory = -213;

        public const int AdminStenographie = -214;

        public const int AdminConflitInteret = -215;

        public const int AdminBackup = -216;

        public const int AdminDownloadUpdate = -217;

        public const int AdminGestionDashboard = -218;

        public const int AdminMandatsExternes = -219;

        public const int AdminGestionEntites = -220;

        public const int AdminDeleteEntity = -221;

        public const int AdminCloneEntity = -222;

        public const int AdminMatterDocUpload = -223;

        public const int AdminUserSessionsManagement = -224;

        public const int AdminGestionActorAccess = -225;

        public const int AdminFormTypes = -226;

        public const int AdminForms = -227;

        public const int AdminGestionSupplier = -228;

        /// <summary>
        /// Has no Admin prefix, but -229 lies inside the Admin band and region.
        /// </summary>
        public const int EmployeeStenographie = -229;

        public const int AdminGEDMapping = -230;

        public const int AdminDocRestoration = -231;

        public const int AdminCourthouseDistrict = -232;

        public const int AdminGestionAccessTypes = -233;

        public const int AdminEntityEnvFeature = -234;

        public const int AdminEntitySendAccountGenFeature = -235;

        public const int AdminEntityLockVersionFeature = -236;

        public const int AdminEntityOwnerFeature = -237;

        public const int AdminEntityGeneratePasswordFeature = -238;

        public const int AdminEntityServiceContractFeature = -239;

        public const int AdminEntityDownloadBackupFeature = -240;

        public const int AdminEntityRestoreDatabaseFeature = -241;

        /// <summary>
        /// Public and numbered -242 in the Admin sequence; it is not one of the private round band
        /// heads such as AdminFeatureParent.
        /// </summary>
        public const int AdminEntityParentFeature = -242;

        public const int AdminEntityNumberSequenceFeature = -243;

        public const int AdminPingIDEmailTemplateFeature = -244;

        public const int AdminGestionGuide = -245;

        public const int AdminManageSystemClassificationFeature = -246;

        public const int AdminJurisMandatSettingsFeature = -247;

        public const int AdminGestionEditions = -248;

        public const int AdminInterestRateManagement = -249;

        public const int AdminEntityMFAManagement = -250;

        public const int AdminForceEntityUpdate = -251;

        public const int AdminPublishEntityTemplate = -252;

        public const int AdminBavardLog = -253;

        public const int AdminEntityJcSupportManagement = -254;

        public const int AdminEntityTemplateManagement = -255;

        /// <summary>
        /// Has no Admin prefix, but its value -256 places it in the Admin band.
        /// </summary>
        public const int LinkEntityToJcClientMatter = -256;

        public const int AdminSignOutUsers = -257;

        public const int AdminEntityConvertDBKind = -258;

        public const int AdminEntityChangeProduct = -259;

        public const int AdminClauseManagement = -260;

        /// <summary>
        /// -261 is the last Admin value, so a new Admin id would be -262, with room down to -299
        /// before the Corpo parent.
        /// </summary>
        public const int AdminFeeManagement = -261;

        #region Corpo

        /// <summary>
        /// Nested inside the Admin region, but regions only fold code in the editor and do not
        /// change values; Corpo has its own parent, -300, and members -301 to -313.
        /// </summary>
        const int CorpoFeatureParent = -300;

        public const int CorpoSearchFeature = -301;

        public const int CorpoNUANSFeature = -302;

        public const int CorpoRequestListFeature = -303;

        public const int CorpoCreateMinuteBookFeature = -304;

        public const int CorpoPublishMinuteBookFeature = -305;

        public const int CorpoCreateCategInfoFeature = -306;

        public const int CorpoTransactionsFeature = -307;

        public const int CorpoReportFeature = -308;

        public const int CorpoIncorporationFeature = -309;

        public const int CorpoIncorporationQuebecFeature = -310;

        public const int CorpoIncorporationOntarioFeature = -311;

        public const int CorpoIncorporationFederalFeature = -312;

        /// <summary>
        /// -313 closes Corpo; the two endregion lines below close Corpo and then Admin, in that
        /// order.
        /// </summary>
        public const int CorporationInfoFeature = -313;
        #endregion
        #endregion

        #region ValriRio

        /// <summary>
        /// -600 heads ValriRio; no constant in this class has a value between -314 and -599.
        /// </summary>
        const int ValriRioFeatureParent = -600;

        public const int ValriRioCreateFeature = -601;

        public const int ValriRioEditFeature = -602;

        public const int ValriRioActivateTemplateFeature = -603;

        public const int ValriRioMajTemplateFeature = -604;

        public const int ValriRioCRUDFeature = -605;

        /// <summary>
        /// This entry and the next have no ValriRio prefix, but their values -606 and -607 put them
        /// in this band.
        /// </summary>
        public const int ManagingSharingTemplates = -606;

        public const int ExcelTemplateCRUDFeature = -607;
        #endregion

        #region Matter

        /// <summary>
        /// -700 heads Matter. Its members run from -701 to -754, and the nested Tab region
        /// continues at -801, so Matter ids span two hundred bands and -801 / 100 gives -8, not -7.
        /// </summary>
        const int MatterFeatureParent = -700;

        public const int MatterCreateFeature = -701;

        public const int MatterEditFeature = -702;

        public const int MatterCivilFeature = -703;

        public const int MatterFamilialFeature = -704;

        public const int MatterCriminalFeature = -705;

        public const int MatterAdministrativeFeature = -706;

        public const int MatterBusinessLawFeature = -707;

        public const int MatterBusinessDevFeature = -708;

        public const int MatterLegalOpinionFeature = -709;

        /// <summary>
        /// Obsolete, like -712 and -713; all three keep their values inside the otherwise active
        /// -701 to -728 run.
        /// </summary>
        [Obsolete] public const int MatterIncorporationFeature = -710;

        public const int MatterCorporateBookFeature = -711;

        [Obsolete] public const int MatterDevFeature = -712;

        [Obsolete] public const int MatterOtherFeature = -713;

        public const int MatterManageMattersFeature = -714;

        public const int MatterFuncSoquij = -715;

        public const int MatterFuncCaij = -716;

        public const int MatterCRUDFeature = -717;

        public const int MatterSetChinaWallFeature = -718;

        public const int MatterSeeAllChinaFeature = -719;

        public const int MatterFormFeature = -720;

        public const int MatterFormDraftFeature = -721;

        public const int MatterEmployeeFeature = -722;

        public const int MatterJurisMandatLawyer = -723;

        public const int MatterGeneralInvoiceFeature = -724;

        /// <summary>
        /// Has no Matter prefix, but -725 lies in the Matter band.
        /// </summary>
        public const int ChatCRUDFeature = -725;

        public const int MatterSupplierFeature = -726;

        public const int MatterLaborFeature = -727;

        public const int MatterInstanceFeature = -728;

        #region Properties

        /// <summary>
        /// Property ids continue the Matter count with no break, -729 to -752, and have no parent
        /// constant of their own.
        /// </summary>
        public const int MatterTypeProperty = -729;

        public const int MatterNumberProperty = -730;

        public const int MatterCourtNumberProperty = -731;

        public const int MatterJurisMandatProperty = -732;

        public const int MatterDescriptionProperty = -733;

        public const int MatterClientProperty = -734;

        public const int MatterResponsibleProperty = -735;

        public const int MatterClientResponsibleProperty = -736;

        public const int MatterAssigneeProperty = -737;

        public const int MatterStartProperty = -738;

        public const int MatterEndProperty = -739;

        public const int MatterSearchResultProperty = -740;

        public const int MatterReferencePersonProperty = -741;

        public const int MatterIntervenorsProperty = -742;

        public const int MatterClassificationsProperty = -743;

        public const int MatterNotesProperty = -744;

        public const int MatterMetadataProperty = -745;

        public const int MatterStateProperty = -746;

        public const int MatterOfficeProperty = -747;

        /// <summary>
        /// Named as a feature but placed in the Properties region, as is -752; the region has no
        /// effect on values.
        /// </summary>
        public const int MatterSeeAllFormFeature = -748;

        public const int MatterTarificationProperty = -749;

        public const int MatterChinaWallProperty = -750;

        public const int MatterCustomMetadataProperty = -751;

        public const int MatterJurisZoneFeature = -752;
        #endregion

        /// <summary>
        /// After the Properties region the Matter count resumes at -753 and -754, so a new Matter
        /// id would be -755.
        /// </summary>
        public const int MatterHardDelete = -753;

        public const int MatterRestrictionSystemFeatures= -754;
        #region Tab

        /// <summary>
        /// Matter tabs start at -801, one hundred below MatterFeatureParent, and have no parent
        /// constant; the count goes from -802 to -804 with no constant at -803.
        /// </summary>
        public const int MatterSummaryTab = -801;

        public const int MatterPeopleTab = -802;

        public const int MatterActivitiesTab = -804;

        public const int MatterDocumentsTab = -805;

        public const int MatterFunctionTab = -806;

        public const int MatterReportTab = -807;

        /// <summary>
        /// Obsolete, yet -808 keeps its place in the tab sequence between -807 and -809.
        /// </summary>
        [Obsolete] public const int MatterTimeSheetTab = -808;

        public const int MatterDashboardTab = -809;

        public const int MatterFormTab = -810;

        public const int MatterChatTab = -811;

        public const int MatterFinanceTab = -812;

        public const int MatterEmployeeCardTab = -813;

        /// <summary>
        /// Sits in the Tab region by value, as does -818, although neither name ends in Tab.
        /// </summary>
        public const int MatterConvertType = -814;

        public const int MatterPreferenceTab = -815;

        public const int MatterMinuteBookTab = -816;

        public const int MatterCorpoInfoTab = -817;

        public const int MatterTypePermission = -818;

        public const int MatterEntityInvite = -819;

        public const int MatterConflictTab = -820;

        public const int MatterOverAccessLimits = -821;

        public const int MatterNotariesSuccession = -822;

        /// <summary>
        /// -823 is the highest Matter tab value; the two endregion lines below close Tab and then
        /// Matter.
        /// </summary>
        public const int MatterNotariesRealEstate = -823;
        #endregion
        #endregion

        #region Other Menu

        /// <summary>
        /// -900 heads the Other Menu band, whose members run from -901 to -920 with no break.
        /// </summary>
        const int OtherFeatureParent = -900;

        public const int ActorSearchBarreauQc = -901;

        public const int IntercomFeature = -902;

        public const int GoogleCalendarFeature = -903;

        public const int MesuroMaitreFeature = -904;

        public const int EmployeeMandateFeature = -905;

        public const int FormExportConfigFeature = -906;

        public const int JurisMandatAcceptFormFeature = -907;

        public const int JurisMandatRefuseFormFeature = -908;

        public const int SeeDataWithoutRoleObjectLinkFeature = -909;

        public const int CanSetAssigneeFeature = -910;

        public const int BusinessConnectFeature = -911;

        public const int BusinessConnectAdminFeature = -912;

        public const int ExternalMatterImporter = -913;

        public const int CrispFeature = -914;

        public const int ImportMaitreFeature = -915;

        public const int ImpairedModeFeature = -916;

        public const int ApiKeyManagement = -917;

        public const int CalculateInterestRate = -918;
        
        public const int WebHook = -919;

        public const int BailiffOrder = -920;
        #endregion

        #region Activities

        /// <summary>
        /// -1000 heads Activities, -1001 to -1018; from here the bands use four digits, and -1018 /
        /// 100 truncates to -10, which matches -1000.
        /// </summary>
        const int ActivitiesFeatureParent = -1000;

        public const int ActivitiesCRUDFeature = -1001;

        public const int ActivitiesTemplateFeature = -1002;

        public const int ActivitiesPlanningFeature = -1003;

        public const int ActivityCodeMappingFeature = -1004;

        public const int ActivityCodeMappingCMPAFeature = -1005;

        public const int ActivityCodeMappingLEDESFeature = -1006;

        public const int ActivitiesTimeSheetFeature = -1007;

        public const int ActivitiesCanModifyBeforeTECLimit = -1008;

        public const int ActivitiesCanModifyOutlayPrice = -1009;

        public const int ActivitiesCanModifyFixedPrice = -1010;

        public const int ActivitiesEditTECInvoice = -1011;

        public const int ActivitiesCanTransferMatter = -1012;

        public const int ActivitiesCanTransferRecipient = -1013;

        public const int ActivitiesCanTransferFees = -1014;

        /// <summary>
        /// This entry and the three after it have no Activities prefix, but their values -1015 to
        /// -1018 put them in this band.
        /// </summary>
        public const int ExternalOutlaysFeature = -1015;

        public const int DisponibilityFeature = -1016;

        public const int ImportSoquijOutlays = -1017;

        public const int TaskTabFeature = -1018;
        #endregion

        #region Peoples

        /// <summary>
        /// -1100 heads Peoples, with members -1101 to -1109 in unbroken order.
        /// </summary>
        const int PeoplesFeatureParent = -1100;

        public const int PeopleCRUDFeature = -1101;

        public const int PhysicalPeopleFeature = -1102;

        public const int MoralPeopleFeature = -1103;

        public const int GroupPeopleFeature = -1104;

        /// <summary>
        /// Its value is -1105; FeatureNotificationIds also declares a ConflictOfInterest, with
        /// value -1, which in this class is the obsolete WebBasicFeature, so the two names cannot
        /// stand in for each other.
        /// </summary>
        public const int ConflictOfInterest = -1105;

        public const int ManageRestrictedPerson = -1106;

        public const int SeeRestrictedPerson = -1107;

        public const int ExternalPeopleFeature = -1108;

        public const int ConfidentialIdNumber = -1109;
        #endregion

        #region Documents

        /// <summary>
        /// -1200 heads Documents, with members -1201 to -1212 in unbroken order.
        /// </summary>
        const int DocumentFeatureParent = -1200;

        public const int DocumentCRUDFeature = -1201;

        public const int DocumentPublishFeature = -1202;

        public const int DocumentDirManagerFeature = -1203;

        public const int DocumentScanFeature = -1204;

        public const int ExternalJaltetroDocsFeature = -1205;

        public const int DocumentSignFeature = -1206;

        public const int DocumentInActivityFeature = -1207;

        public const int DocumentUnlockAllFeature = -1208;

        public const int DocumentInSubLedgerTransactionFeature = -1209;

        public const int DocumentDownloadFeature = -1210;

        public const int DocumentSignNotarialActFeature = -1211;

        /// <summary>
        /// -1212 is the highest Documents value, so a new Documents id would be -1213.
        /// </summary>
        public const int NotaireMinuteManagement = -1212;


        #endregion

        #region Ledger

        /// <summary>
        /// -1300 heads Ledger, the largest band, whose values reach -1373.
        /// </summary>
        const int LedgerFeatureParent = -1300;

        /// <summary>
        /// Transaction-type entries are not one range: -1301 to -1318 come first, then -1328,
        /// -1329, -1352, -1360 and -1365 appear later among other ledger rights.
        /// </summary>
        public const int LedgerTransactionTypeGLOpeningBalance = -1301;

        public const int LedgerTransactionTypeGLJournal = -1302;

        public const int LedgerTransactionTypeGLCheck = -1303;

        public const int LedgerTransactionTypeGLDeposit = -1304;

        public const int LedgerTransactionTypeARInvoice = -1305;

        public const int LedgerTransactionTypeARCredit = -1306;

        public const int LedgerTransactionTypeARInterest = -1307;

        public const int LedgerTransactionTypeARRadiation = -1308;

        public const int LedgerTransactionTypeARPayment = -1309;

        public const int LedgerTransactionTypeARRefund = -1310;

        public const int LedgerTransactionTypeAPInvoice = -1311;

        public const int LedgerTransactionTypeAPCredit = -1312;

        /// <summary>
        /// The count goes from -1312 to -1314; no constant in this class has the value -1313.
        /// </summary>
        public const int LedgerTransactionTypeAPPayment = -1314;

        public const int LedgerTransactionTypeAPRefund = -1315;

        public const int LedgerTransactionTypeTaxRebate = -1316;

        public const int LedgerTransactionTypeProvision = -1317;

        public const int LedgerTransactionTypeNSF = -1318;

        public const int LedgerGLAccountFeature = -1319;

        public const int LedgerGeneralJournal = -1320;

        public const int LedgerBankConciliation = -1321;

        public const int LedgerInvoiceTemplateFeature = -1322;

        public const int LedgerAccountStatementTemplateFeature = -1323;

        public const int LedgerWorkInProgress = -1324;

        /// <summary>
        /// Obsolete, as is -1327; both values stay inside the active Ledger run.
        /// </summary>
        [Obsolete] public const int LedgerPayableAccount = -1325;

        public const int LedgerSupplierJournal = -1326;

        [Obsolete] public const int LedgerFinanceSummary = -1327;

        public const int LedgerTransactionTypeARAdvanceTrust = -1328;

        public const int LedgerTransactionTypeTrustWithDrawal = -1329;

        public const int LedgerTrustAccount = -1330;

        public const int LedgerManageClientAssetFeature = -1331;

        public const int LedgerAccountStatement = -1332;

        public const int LedgerProvisionalInvoice = -1333;

        /// <summary>
        /// The six Family entries run from -1334 to -1339; they are ordinary constants, and the
        /// code expresses no parent link between them and other ledger ids.
        /// </summary>
        public const int LedgerInvoiceFamily = -1334;

        public const int LedgerRecoveryFamily = -1335;

        public const int LedgerDepositFamily = -1336;

        public const int LedgerAccountingFamily = -1337;

        public const int LedgerSupplierFamily = -1338;

        public const int LedgerTrustFamily = -1339;

        public const int LedgerManageFinanceTemplate = -1340;

        public const int LedgerInvoiceList = -1341;

        public const int LedgerCRUDFeature = -1342;

        public const int LedgerSupplierCancellationCheck = -1343;

        /// <summary>
        /// -1344 is obsolete, while the supplier counterpart -1343 above is still active.
        /// </summary>
        [Obsolete] public const int LedgerClientCancellationCheck = -1344;
        public const int LedgerDisplayAmountFeesWhenTyping = -1345;
        public const int LedgerGlobalFinanceSummaryAmount = -1346;
        public const int LedgerMatterFinanceSummaryAmount = -1347;

        public const int LedgerCloseFiscalYear = -1348;

        public const int LedgerEditClosedFiscalYear = -1349;

        public const int LedgerCancelWIP = -1350;

        public const int LedgerUseReservedAccount = -1351;

        public const int LedgerTransactionTypeARInvoiceAccounting = -1352;

        public const int LedgerInvoiceProject = -1353;

        public const int LedgerClientAging = -1354;

        public const int LedgerSupplierAging = -1355;

        public const int LedgerClientStats = -1356;

        public const int LedgerFeesDistribution = -1357;

        public const int LedgerPPA = -1358;

        public const int LedgerPPADirectDeposit = -1359;

        public const int LedgerTransactionTypeARInvoiceBatch = -1360;

        public const int LedgerPPAGenerate = -1361;

        public const int LedgerSupplierPPA = -1362;

        public const int LedgerSupplierPPABank = -1363;

        public const int LedgerSupplierPPAGenerate = -1364;

        public const int LedgerTransactionTypeMultiPayment = -1365;

        public const int LedgerTransactionCanAcceptInvoice = -1366;

        public const int LedgerInvoiceTaxAdjustments = -1367;

        public const int LedgerMatterFinanceSummary = -1368;

        public const int LedgerExternalPayment = -1369;

        public const int LedgerAdjustementTypeForPayment = -1370;

        public const int LedgerExpenseAccount = -1371;

        public const int LedgerExpenseAccountPayment = -1372;

        /// <summary>
        /// Has no Ledger prefix, but -1373 is the last value in the Ledger band.
        /// </summary>
        public const int OnlineFeePayment = -1373;

        #endregion

        #region Report

        /// <summary>
        /// -1500 heads Report; no constant falls between -1374 and -1499, and the count goes from
        /// -1504 to -1506.
        /// </summary>
        const int ReportFeatureParent = -1500;

        public const int ReportFamilyFinance = -1501;

        public const int ReportFamilyStats = -1502;

        public const int ReportFamilyTrust = -1503;

        public const int ReportFamilyBarreauQc = -1504;

        public const int ReportFamilyClient = -1506;

        public const int ReportFamilySupplier = -1507;

        public const int ReportFamilyTec = -1508;

        public const int ReportFamilyActivity = -1509;

        public const int ReportFamilyList = -1510;

        public const int ReportFamilyFinancialAnalysis = -1511;

        /// <summary>
        /// -1512 is the lowest value in the class.
        /// </summary>
        public const int ReportParameterised = -1512;

        #endregion

    }
}
