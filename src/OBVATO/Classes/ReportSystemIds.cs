namespace OBVATO.Classes
{
    /////////////////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// Liste des différents rapport disponible dans le système
    /// </summary>
    /////////////////////////////////////////////////////////////////////////////////////
    public static class ReportSystemIds
    {
        /// <summary>
        /// Zero is the value an int field holds before anything is assigned, so this constant is
        /// what an unset report id reads as. Leave it at 0 and keep every real report away from it.
        /// </summary>
        public const int Undefined = 0;

        // Acteurs 10-19
        /// <summary> Liste d'acteur </summary>
        public const int ActorList = 10;
        /// <summary> Fiche d'acteur </summary>
        public const int ActorCard = 11;
        /// <summary> Liste des clients  </summary> 
        public const int ClientList = 12;
        /// <summary> Liste des employés </summary>
        public const int EmployeeList = 13;
        /// <summary> Liste sommaire des activités des profils </summary>
        public const int ProfileSummaryList = 14;
        /// <summary> Liste des tendances de profils </summary>
        public const int ProfileDetailedList = 15;
        /// <summary> Liste des barêmes des employés </summary>
        public const int EmployeeFeeList = 16;

        // Activité 20-39
        /// <summary> Liste des activités </summary>
        public const int ActivityList = 20;
        /// <summary> Rapport d'horaire </summary>
        public const int TimeLog = 21;
        /// <summary> Fiche d'activité </summary>
        public const int ActivityCard = 22;
        /// <summary> Liste des activités planifiées </summary>
        public const int PlanningList = 23;
        /// <summary> Rapport graphique des temps employés </summary>
        public const int TimeStats = 24;
        /// <summary> Journal des activités enregistrés </summary>
        public const int RecordedActivity = 25;
        /// <summary> Liste des profils </summary>
        public const int ProfilList = 26;
        /// <summary> Fiche Profil </summary>
        public const int ProfilCard = 27;
        /// <summary> Liste des codes d'honoraire </summary>
        public const int FeeCodeList = 28;
        /// <summary> Liste des définition d'activité </summary>
        public const int ActivityDefinitionList = 29;

        // Dossier 30-39
        /// <summary> Liste des dossiers </summary>
        public const int MatterList = 30;
        /// <summary> Fiche de dossier </summary>
        public const int MatterCard = 31;
        /// <summary> Sommaire des dossiers Civils </summary>
        public const int MatterCivilSummary = 32;
        /// <summary> Sommaire des dossiers de Droit Familial </summary>
        public const int MatterFamilySummary = 33;
        /// <summary> Sommaire des dossiers de Droit criminel </summary>
        public const int MatterCriminalSummary = 34;
        /// <summary> Sommaire des dossiers de Droit corporatif et Livre </summary>
        public const int MatterCorporateBookSummary = 35;
        /// <summary> Sommaire des dossiers de Droit des Affaires </summary>
        public const int MatterBusinessLawSummary = 36;
        /// <summary> Liste des dossiers sans activité</summary>
        public const int MatterListWithoutActivity = 37;
        /// <summary> Sommaire des dossiers de consultation</summary>
        public const int MatterConsultationSummary = 38;
        /// <summary> Sommaire des dossiers de Droit du travail </summary>
        public const int MatterLaborSummary = 39;

        /// <summary> Formulaire de saisie collective d'activité </summary>
        public const int ActivityCollectCard = 40;
        /// <summary> Liste des dossiers actifs </summary>
        public const int ActiveMatterList = 41;
        /// <summary> Liste des dossiers Ouvert-Fermé </summary>
        public const int OpenOrCloseMatterList = 42;
        /// <summary> Sommaire des dossiers de droit Imig </summary>
        public const int EmployeeMatterSummary = 43;
        /// <summary> Liste des dossiers de droit Imig </summary>
        public const int PublishedFileList = 44;
        /// <summary> Liste des Dossiers de Droit Corpo </summary>
        public const int MatterCorpoList = 45;
        /// <summary> Resumé des dossiers TAQ, Radiation et Syndic </summary>
        public const int MatterTAQSummary = 46;
        /// <summary> Sommaire des dossiers droits Général </summary>
        public const int MatterGeneralSummary = 47;

        /// <summary> Liste des implication d'acteur dans les dossiers </summary>
        public const int ActorImplication = 48;
        /// <summary> Liste des mandats externe </summary>
        public const int ExternalMandateList = 49;
        /// <summary> Sommaire des mandats externe </summary>
        public const int ExternalMandateOpenClose = 50;
        /// <summary>
        /// Each id is a const, so its value is compiled into every caller that references it.
        /// Renumbering an id therefore takes effect in another assembly only after that assembly is
        /// rebuilt.
        /// </summary>
        public const int MatterListWithPayers = 51;

        // Juridique 100-199 
        /// <summary> Liste des districts judiciaire </summary>
        public const int JudicialDistrict = 101;
        /// <summary> Rapport de saisie du SOQUIJ </summary>
        public const int Soquij = 102;

        /// <summary> Liste des dossiers avec conflit potenitel </summary>
        public const int ConflictOfInterest = 103;

        // Comptabilité 200-399
        /// <summary> Bilan des comptes</summary>
        public const int GLBalanceSheet = 201;
        /// <summary> Rapport de résultat pour la période</summary>
        public const int GLEarningStatement = 202;
        /// <summary> Balance de vérification </summary>
        public const int GLTrialBalance = 203;
        /// <summary> Liste des transactions </summary>
        public const int GLTransactionList = 204;
        /// <summary> Details de compte dans G/L </summary>
        public const int GLAccountDetails = 205;
        /// <summary> Fiche de chèque </summary>
        public const int CheckCard = 206;
        /// <summary> Analyse des factures envoyés d'un client </summary>
        public const int ARClientInvoice = 207;
        /// <summary> Liste des transactions des factures </summary>
        public const int ARInvoiceDetail = 208;
        /// <summary> Liste des transactions des comptes clients</summary>
        public const int ARTransactionList = 209;
        /// <summary> Liste des réceptions des comptes clients </summary>
        public const int ARReceivableList = 210;
        /// <summary> Liste des dépôts </summary>
        public const int GLDeposit = 211;
        /// <summary> Liste des rapprochements </summary>
        public const int GLConciliation = 212;
        /// <summary> Fiche des reçu d'argent </summary>
        public const int ReceiptPaymentCard = 213;
        /// <summary> Etas de compte des comptes client </summary>
        public const int ARAccountStatement = 214;
        /// <summary> Fiche des remboursements </summary>
        public const int ReceiptRefundCard = 215;
        /// <summary> Liste des comptes dans G/L </summary>
        public const int GLAccountList = 216;
        /// <summary> Rapport TPS TVQ </summary>
        public const int TpsTvq = 217;
        /// <summary> Saisie des immobilisations </summary>
        public const int AssetReceiptTake = 218;
        /// <summary> Sommaire des journaux de clients </summary>
        public const int ARJournalSummary = 219;
        /// <summary> Detail des journaux de clients </summary>
        public const int ARJournalDetail = 220;
        /// <summary> affiche les stats de factures du mois </summary>
        public const int ARStats = 221;
        /// <summary> Sortie d'un bien immobilisage </summary>
        public const int AssetReceiptGive = 222;
        /// <summary> Journal de fond en fidéicommis </summary>
        public const int TrustJournal = 223;
        /// <summary> Registre de fond en fidéicommis </summary>
        public const int TrustRegister = 224;
        /// <summary> Conciliation en fidéicommis </summary>
        public const int TrustConciliation = 225;
        /// <summary> Sommaire de vieillissement des temps </summary>
        public const int ARTecAging = 226;
        /// <summary> Analyse de TEC et frais en attente</summary>
        public const int ARTecFeeOutlay = 227;
        /// <summary> Résumé des placements des fonds en fidéicommis </summary>
        public const int TrustAssetJournal = 228;
        /// <summary> Sommaire des comptes des dossiers </summary>
        public const int ARMatterSummary = 229;
        /// <summary> Liste des comptes de crédits clients </summary>
        public const int ARClientCredit = 230;
        /// <summary> Analyse globale du temps de paiment des factures </summary>
        public const int ARPaymentStats = 231;
        /// <summary> Analyse du temps de paiment des factures d'un client </summary>
        public const int ARInvoicePayStats = 232;
        /// <summary> Journal des caisses </summary>
        public const int ARCashTransacion = 233;
        /// <summary> Journal des créditions intérèts des fonds en fidéi </summary>
        public const int TrustAnnualAccounting = 234;
        /// <summary> Comptabilisation et Ecarts des comptes clients </summary>
        public const int ARAccounting = 235;
        /// <summary> Facturation de projet sur dossier fermé </summary>
        public const int ARInvoiceProject = 236;
        /// <summary> Rapport des activités facturés </summary>
        public const int ARInvoicedActivities = 237;
        /// <summary> Comparatif de l'état de revenus entre deux exercices financiers </summary>
        public const int GLEarningStatementComparative = 238;
        /// <summary> Rapport des temps enregistré par un employé </summary>
        public const int ARRecordedFinancialActivities = 239;
        /// <summary>
        /// This takes the next free accounting number, 240, between ARRecordedFinancialActivities
        /// at 239 and ARProductivityEmploye at 241.
        /// </summary>
        public const int ARCancelWIP = 240;

        /// <summary> Analyse de productivité par employé basé sur le pourcentage de TEC et Dtee </summary>
        public const int ARProductivityEmploye = 241;
        /// <summary> Fiche de transaction en fidéicommis </summary>
        public const int CheckTrustCard = 242;
        /// <summary> Solde des comptes du G/L en version mensuelle </summary>
        public const int GLMonthlyBalance = 243;
        /// <summary> Variation des comptes du G/L en version mensuelle </summary>
        public const int GLMonthlyVariation = 244;
        /// <summary> Rapport de radiation des temps </summary>
        public const int ARRadiationReport = 245;
        /// <summary> Liste des activités qui sont radiées </summary>
        public const int Radiation = 249;

        /// <summary> Liste des transactions dans les comptes fournisseurs </summary>
        public const int APTransactionList = 250;
        /// <summary> Liste des comptes fournisseurs </summary>
        public const int APPayableList = 251;
        /// <summary> Liste des détails des journeaux des fournisseur </summary>
        public const int APJournalSummary = 252;
        /// <summary> Liste du détail comptables selon les transactions fournisseurs</summary>
        public const int APJournalDetail = 253;
        /// <summary> Rapport comptable des transaction fournisseurs </summary>
        public const int APAccounting = 254;
        /// <summary> Liste des transactions des factures corrections et des crédits </summary>
        public const int ARCollectionList = 255;

        /// <summary> Analyse détaillée de la tarification par dossier </summary>
        public const int ARTecDetail = 256;
        /// <summary> Journal des activités enregistrées pour tous les employés par dossier </summary>
        public const int ARMatterRecordedActivities = 257;

        /// <summary> Statistiques des opérations patron-avocat pour la période indiquée </summary>
        public const int AREmployeOperations = 258;
        /// <summary> Vieillissement des avocats et techniciens</summary>
        public const int ARTecAgingEmployee = 259;
        /// <summary> Statistiques des matières par service pour la période indiquée </summary>
        public const int ClientStatsPerClient = 260;
        /// <summary> Statistiques des matières par service pour la période indiquée </summary>
        public const int ClientStatsPerMatter = 261;
        /// <summary> Statistiques des matières par service pour la période indiquée </summary>
        public const int ClientStatsPerERC = 262;
        /// <summary> Statistiques des matières par service pour la période indiquée </summary>
        public const int ClientStatsPerERD = 263;
        /// <summary> Statistiques des matières par service pour la période indiquée </summary>
        public const int ClientStatsPerMatterType = 264;
        /// <summary> Statistiques des matières par service pour la période indiquée </summary>
        public const int ClientStatsPerFeeType = 265;
        /// <summary> Statistiques des matières par service pour la période indiquée </summary>
        public const int ClientStatsPerClassification = 266;
        /// <summary> Rapport comptable des opérations TEC </summary>
        public const int ARTecAcounting = 267;
        /// <summary> Liste des transactions appliquées </summary>
        public const int GLTransactionApplied = 268;
        /// <summary> Rapport de tarification par période et employé </summary>
        public const int ARTecByEmployee = 269;
        /// <summary> Rapport de tarification par période, employé et dossiers </summary>
        public const int ARTecByEmployeeMatter = 270;
        /// <summary> Liste des transactions de factures dans les comptes clients</summary>
        public const int ARReceivableDetailList = 271;
        /// <summary> Liste des transactions de factures dans les comptes fournisseurs</summary>
        public const int APPayableDetailList = 272;
        /// <summary> Emission des factures des une liste de dossiers</summary>
        public const int ARInvoiceBatch = 273;
        /// <summary> Statistiques mensuelles des TEC et DTee/FO Saisi</summary>
        public const int ARStatsMonthly = 274;
        /// <summary> Statistiques des mouvements des fournisseurs avec les dossiers</summary>
        public const int APLinkedOutlay = 275;
        /// <summary> Statistiques des mouvements des clients avec les dossiers</summary>
        public const int ARLinkedOutlay = 276;
        /// <summary> Variations des TEC et des FO pour un dossiers</summary>
        public const int TecVariation = 277;
        /// <summary> Emission des Etats de Comptes pour une liste de dossiers</summary>
        public const int ARStatementBatch = 278;
        /// <summary> Emission de PPA pour un liste de fournisseurs</summary>
        public const int APBatchPPA = 281;
        /// <summary> Facturation des réceptions en fidéicommis sur les dossiers</summary>
        public const int InvoiceTrustWithdrawal = 282;
        /// <summary> Liste des collections payeurs par périodes</summary>
        public const int ARReceivablePayorList = 283;
        /// <summary>
        /// This follows ARReceivablePayorList at 283. Ids 279 and 280 are not declared anywhere in
        /// this class, so those two numbers are free for new reports.
        /// </summary>
        public const int ARReceivablePayorDetailList = 284;
        /// <summary> Liste de facture avec infos d'un payeur </summary>
        public const int MatterInvoicePayerList = 285;

        /// <summary> Liste de facture avec infos d'un payeur </summary>
        public const int PayerMatterInvoiceList = 286;


        // 301-399 -- Rapports Décisionnel
        /// <summary> Age moyen des dossiers </summary>
        public const int AvgMatterAgeReport = 301;
        /// <summary> Valeur moyenne des dossiers </summary>
        public const int AvgMatterValueReport = 302;
        /// <summary> Statistiques d'ouvertures des dossiers </summary>
        public const int OpenedMatterReport = 303;
        /// <summary> Honoraire moyen des avocats </summary>
        public const int AvgLawyerFeesReport = 304;
        /// <summary> Recettes moyennes des avocats </summary>
        public const int AvgLawyerIncomeReport = 305;
        /// <summary> Periodes moyennes de recouvrement </summary>
        public const int AvgRecoveryTimeReport = 306;
        /// <summary> Dossiers par avocat </summary>
        public const int OpenedMatterPerLawyerReport = 307;


        // Formulaire            401-449    
        /// <summary> Fiche des liens </summary>
        public const int FormLink = 401;
        /// <summary> Ouverture de dossier </summary>
        public const int FormMattersOpen = 402;
        /// <summary> Conditions de mandat </summary>
        public const int FormMatterMandate = 403;
        /// <summary> Dossiers Actifs </summary>
        public const int FormMattersActive = 404;
        /// <summary> Statistiques des dossiers </summary>
        public const int FormMattersStats = 405;
        /// <summary> Questionnaire </summary>
        public const int FormQuestions = 406;


        // Externe            501-599      
        /// <summary> Registre des administrateurs </summary>
        public const int AdministratorRegistersReport = 501;
        /// <summary> Registre des directeurs </summary>
        public const int DirectorRegistersReport = 502;
        /// <summary> Registre des actionnaires </summary>
        public const int ShareholderRegistersReport = 503;
        /// <summary> Registre des actions </summary>
        public const int ShareRegistersReport = 504;
        /// <summary> Registre des transferts </summary
        public const int ShareTransfertRegistersReport = 505;
        /// <summary> Registre des changements d'adresses </summary
        public const int AddressChangeRegistersReport = 506;
        /// <summary> Registre des administrateurs </summary
        public const int TrusteeRegistersReport = 507;
        /// <summary> Registre des béneficiaires </summary
        public const int BeneficiaryRegistersReport = 508;
        /// <summary> Sommaire des informations corpo </summary
        public const int CorporateSummaryReport = 509;
        /// <summary> Détail des administrateurs </summary
        public const int AdminDetailsRegistersReport = 510;
        /// <summary> Détail des directeurs </summary
        public const int DirectorDetailsRegistersReport = 511;
        /// <summary> Registre des directeurs et des administrateurs  </summary>
        public const int AdminAndDirectorRegistersReport = 512;
        /// <summary> Certificat des administrateurs  </summary>
        public const int CertificatesRegistersReport = 513;

        /// <summary> Capital social  </summary>
        public const int ShareCapitalRegistersReport = 514;
        ///QC
        public const int IncorporationQC = 601;


        // Debug            8000- 10000      
        /// <summary> Analyse des écarts Grand Livre VS Activités </summary>
        public const int GLAndActivityXLTM = 801;
        /// <summary> Analyse des écarts Grand Livre VS Activités </summary>
        public const int GLAndActivityReport = 802;

    /// <summary> DebugStimusoft </summary>
    public const int TestStimulsoft = 999;

        /// <summary> Rapport Parent des Rapport array Records Financieres d'activitées</summary>
        public const int ARRecordedFinancialActivitiesDetailedParent = 1000;
        /// <summary>
        /// This shares the value 1000 with the parent constant above it, so a parent id also
        /// selects this default variant. Both names cannot be case labels in the same switch,
        /// because C# rejects duplicate case values.
        /// </summary>
        public const int ARRecordedFinancialActivitiesDetailedDefault = 1000;
        /// <summary>
        /// The detailed variants run from 1000 to 1005 in steps of one, and the summary block
        /// starts at 1006. Adding a detailed variant here would collide with 1006, so new ids
        /// belong after the last block in use.
        /// </summary>
        public const int ARRecordedFinancialActivitiesDetailedActivityCode = 1001;
        public const int ARRecordedFinancialActivitiesDetailedMatter = 1002;
        public const int ARRecordedFinancialActivitiesDetailedEmployee = 1003;
        public const int ARRecordedFinancialActivitiesDetailedEmployeeCode = 1004;
        public const int ARRecordedFinancialActivitiesDetailedEmployeeMatter = 1005;

        /// <summary>
        /// The summary parent reuses the first summary id, 1006, in the same way the detailed
        /// parent reuses 1000.
        /// </summary>
        public const int ARRecordedFinancialActivitiesSummaryParent = 1006;
        /// <summary>
        /// This has the same value as ARRecordedFinancialActivitiesSummaryParent, so a comparison
        /// against either name matches both.
        /// </summary>
        public const int ARRecordedFinancialActivitiesSummaryActivityCode = 1006;
        /// <summary>
        /// The summary variants fill 1006 to 1017 with no gaps, and 1018 is already taken by the
        /// variation block.
        /// </summary>
        public const int ARRecordedFinancialActivitiesSummaryMatter = 1007;
        public const int ARRecordedFinancialActivitiesSummaryFee = 1008;
        public const int ARRecordedFinancialActivitiesSummaryTarification = 1009;
        public const int ARRecordedFinancialActivitiesSummaryMatterType = 1010;
        public const int ARRecordedFinancialActivitiesSummaryEmployee = 1011;
        public const int ARRecordedFinancialActivitiesSummaryEmployeeERD = 1012;
        public const int ARRecordedFinancialActivitiesSummaryEmployeeActivityCode = 1013;
        public const int ARRecordedFinancialActivitiesSummaryEmployeeMatter = 1014;
        public const int ARRecordedFinancialActivitiesSummaryEmployeeDay = 1015;
        public const int ARRecordedFinancialActivitiesSummaryERDMatter = 1016;
        public const int ARRecordedFinancialActivitiesSummaryFeeMatter = 1017;

        /// <summary>
        /// The variation parent takes 1018, which is one past the last summary id, 1017. Its first
        /// child has the same value.
        /// </summary>
        public const int ARRecordedFinancialActivitiesVariationParent = 1018;
        /// <summary>
        /// This equals ARRecordedFinancialActivitiesVariationParent. The variation group runs from
        /// 1018 to 1024.
        /// </summary>
        public const int ARRecordedFinancialActivitiesVariationClient = 1018;
        public const int ARRecordedFinancialActivitiesVariationMatter = 1019;
        public const int ARRecordedFinancialActivitiesVariationEmployee = 1020;
        public const int ARRecordedFinancialActivitiesVariationERC = 1021;
        public const int ARRecordedFinancialActivitiesVariationERD = 1022;
        public const int ARRecordedFinancialActivitiesVariationDetailedEmployee = 1023;
        public const int ARRecordedFinancialActivitiesVariationDetailedActivity = 1024;

        /// <summary>
        /// The costing parent takes 1025, one past the last variation id, and shares it with the
        /// detailed costing variant on the next line.
        /// </summary>
        public const int ARRecordedFinancialActivitiesCostingParent = 1025;
        /// <summary>
        /// The costing group holds only 1025 and 1026, so 1027 already belongs to the pending fees
        /// and WIP parent.
        /// </summary>
        public const int ARRecordedFinancialActivitiesCostingDetailedEmployee = 1025;
        public const int ARRecordedFinancialActivitiesCostingSummaryEmployee = 1026;

        /// <summary> Rapport Parent des Frais et TEC en attente </summary>
        public const int ARTecFeeOutlayParent = 1027;
        /// <summary>
        /// This equals ARTecFeeOutlayParent, 1027. It is a different value from ARTecFeeOutlay at
        /// 227, so the single report and the parent of its variants are separate ids. The
        /// by-grouping variants run from 1027 to 1034.
        /// </summary>
        public const int ARTecFeeOutlayByMatter = 1027;
        public const int ARTecFeeOutlayByClient = 1028;
        public const int ARTecFeeOutlayByERC = 1029;
        public const int ARTecFeeOutlayByERD = 1030;
        public const int ARTecFeeOutlayByERCMatter = 1031;
        public const int ARTecFeeOutlayByERCClient = 1032;
        public const int ARTecFeeOutlayByERDMatter = 1033;
        public const int ARTecFeeOutlayByPriceModeMatter = 1034;

        /// <summary> Rapport Parent des Vieillissements </summary>
        public const int ARTecAgingParent = 1035;
        /// <summary>
        /// This equals ARTecAgingParent, 1035, and is separate from ARTecAging at 226. The aging
        /// variants run from 1035 to 1040. The client-matter aging variants are placed later, at
        /// 1071 and 1072, because 1041 is taken.
        /// </summary>
        public const int ARTecAgingByMatter = 1035;
        public const int ARTecAgingByClient = 1036;
        public const int ARTecAgingByERC = 1037;
        public const int ARTecAgingByERD = 1038;
        public const int ARTecAgingByERCClient = 1039;
        public const int ARTecAgingByERDMatter = 1040;

        /// <summary> Rapport Parent des Rapport Records Financieres d'activitées</summary>
        public const int ARTecDetailParent = 1041;
        /// <summary>
        /// The chronological variant shares 1041 with ARTecDetailParent. ARTecDetail itself is 256,
        /// so the parent and the single report are different numbers. This group runs from 1041 to
        /// 1049.
        /// </summary>
        public const int ARTecDetailChrono = 1041;
        public const int ARTecDetailByMatter = 1042;
        public const int ARTecDetailByClient = 1043;
        public const int ARTecDetailByERC = 1044;
        public const int ARTecDetailByERD = 1045;
        public const int ARTecDetailByEmployee = 1046;
        public const int ARTecDetailByEmployeeMatter = 1047;
        public const int ARTecDetailByERCClient = 1048;
        public const int ARTecDetailByERDMatter = 1049;

        /// <summary> Rapport Parent des Rapport Records Financieres d'activitées</summary>
        public const int ARTecSummaryParent = 1050;
        /// <summary>
        /// This shares 1050 with ARTecSummaryParent. The summary variants run from 1050 to 1057.
        /// </summary>
        public const int ARTecSummaryByMatter = 1050;
        public const int ARTecSummaryByClient = 1051;
        public const int ARTecSummaryByERC = 1052;
        public const int ARTecSummaryByERD = 1053;
        public const int ARTecSummaryByEmployee = 1054;
        public const int ARTecSummaryByEmployeeMatter = 1055;
        public const int ARTecSummaryByERCClient = 1056;
        public const int ARTecSummaryByERDMatter = 1057;

        /// <summary> Rapport parent des  comptes clients</summary>
        public const int ARAgingDetailParent = 1058;
        /// <summary>
        /// This shares 1058 with ARAgingDetailParent. The receivables aging group holds 1058 to
        /// 1061.
        /// </summary>
        public const int ARAgingDetailByMatter = 1058;
        public const int ARAgingDetailByClient = 1059;
        public const int ARAgingDetailByERC = 1060;
        public const int ARAgingDetailByERD = 1061;

        /// <summary> Rapport parent des  comptes fournisseurs</summary>
        public const int APAgingDetailParent = 1062;
        /// <summary>
        /// This shares 1062 with APAgingDetailParent. The payables aging group holds 1062 to 1065,
        /// with supplier in place of client.
        /// </summary>
        public const int APAgingDetailByMatter = 1062;
        public const int APAgingDetailBySupplier = 1063;
        public const int APAgingDetailByERC = 1064;
        public const int APAgingDetailByERD = 1065;

        /// <summary> Rapport parent des  Stats Génerales</summary>
        public const int ARStatsMonthlyByERD = 1066;
        /// <summary>
        /// No separate parent constant is declared for this group, so its first id, 1066, serves
        /// both as the group's entry and as the by-ERD variant. The group continues sequentially up
        /// to 1068. ARStatsMonthly, the single report, is 274.
        /// </summary>
        public const int ARStatsMonthlyByERC = 1067;
        public const int ARStatsMonthlyByEmployee = 1068;

        /// <summary> Rapport parent des  Rapport Horaire</summary>
        public const int TimeStatsWeekly = 1069;
        /// <summary>
        /// Weekly at 1069 and monthly at 1070 make up the time report group. TimeStats, the single
        /// report, stays at 24.
        /// </summary>
        public const int TimeStatsMonthly = 1070;

        /// <summary> 1.8018 - Rapport vieillissement des techniciens avocats par Client Dossier</summary>
        public const int ARTecAgingByERCClientMatter = 1071;
        /// <summary>
        /// This pairs with the ERC variant at 1071 as the last sequential id in the 1000s. A new
        /// variant id should start at 1073 so it does not overlap any group.
        /// </summary>
        public const int ARTecAgingByERDClientMatter = 1072;

        /// <summary> Rapport Generique à données Externe </summary>
        public const int ExternalDataReport = 9999;
    }

}
