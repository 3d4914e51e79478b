namespace OBVATO.Reporting.Resources {
    /// <summary>
    ///   Une classe de ressource fortement typée destinée, entre autres, à la consultation des chaînes localisées.
    /// </summary>
    // Cette classe a été générée automatiquement par la classe StronglyTypedResourceBuilder
    // à l'aide d'un outil, tel que ResGen ou Visual Studio.
    // Pour ajouter ou supprimer un membre, modifiez votre fichier .ResX, puis réexécutez ResGen
    // avec l'option /str ou régénérez votre projet VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class JCReportingStrings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal JCReportingStrings() {
        }
        
        /// <summary>
        ///   Retourne l'instance ResourceManager mise en cache utilisée par cette classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("OBVATO.Reporting.Resources.JCReportingStrings", typeof(JCReportingStrings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Remplace la propriété CurrentUICulture du thread actuel pour toutes
        ///   les recherches de ressources à l'aide de cette classe de ressource fortement typée.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Actif.
        /// </summary>
        public static string Active {
            get {
                return ResourceManager.GetString("Active", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Changements d'adresses.
        /// </summary>
        public static string AddressChangeRegistersReportTitle {
            get {
                return ResourceManager.GetString("AddressChangeRegistersReportTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Administrateurs.
        /// </summary>
        public static string AdministratorRegistersReportTitle {
            get {
                return ResourceManager.GetString("AdministratorRegistersReportTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Et.
        /// </summary>
        public static string AndTxt {
            get {
                return ResourceManager.GetString("AndTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Comptabilité - Comptes fournisseurs.
        /// </summary>
        public static string APAccountingTitle {
            get {
                return ResourceManager.GetString("APAccountingTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Rapport balance d&apos;âge - comptes fournisseurs.
        /// </summary>
        public static string APAgingReportModalTitle {
            get {
                return ResourceManager.GetString("APAgingReportModalTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Comptabilité - Comptes clients.
        /// </summary>
        public static string ARAccountingTitle {
            get {
                return ResourceManager.GetString("ARAccountingTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Rapport balance d&apos;âge - comptes clients.
        /// </summary>
        public static string ARAgingReportModalTitle {
            get {
                return ResourceManager.GetString("ARAgingReportModalTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Sommaire par client.
        /// </summary>
        public static string ARAgingViewTypeClient {
            get {
                return ResourceManager.GetString("ARAgingViewTypeClient", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Détaillé.
        /// </summary>
        public static string ARAgingViewTypeDetailed {
            get {
                return ResourceManager.GetString("ARAgingViewTypeDetailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Sommaire par associé.
        /// </summary>
        public static string ARAgingViewTypeERC {
            get {
                return ResourceManager.GetString("ARAgingViewTypeERC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Sommaire par responsable.
        /// </summary>
        public static string ARAgingViewTypeERD {
            get {
                return ResourceManager.GetString("ARAgingViewTypeERD", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Sommaire par dossier.
        /// </summary>
        public static string ARAgingViewTypeMatter {
            get {
                return ResourceManager.GetString("ARAgingViewTypeMatter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Bénéficiaires.
        /// </summary>
        public static string BeneficiaryRegistersReportTitle {
            get {
                return ResourceManager.GetString("BeneficiaryRegistersReportTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Impossible de remplacer un fichier déjà utilisé comme modèle de rapport.
        /// </summary>
        public static string CantReplaceFileInUse {
            get {
                return ResourceManager.GetString("CantReplaceFileInUse", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Fermé.
        /// </summary>
        public static string Closed {
            get {
                return ResourceManager.GetString("Closed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Copie du fichier modèle Excel pour le rapport.
        /// </summary>
        public static string CopyingExcelTemplateFile {
            get {
                return ResourceManager.GetString("CopyingExcelTemplateFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Sommaire des parts.
        /// </summary>
        public static string CorporateSummaryReportTitle {
            get {
                return ResourceManager.GetString("CorporateSummaryReportTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Registre des compagnies.
        /// </summary>
        public static string CorpoRegistersReportTitle {
            get {
                return ResourceManager.GetString("CorpoRegistersReportTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Administrateurs.
        /// </summary>
        public static string DirectorRegistersReportTitle {
            get {
                return ResourceManager.GetString("DirectorRegistersReportTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Grand-livre.
        /// </summary>
        public static string GeneralLedgerReportTitle {
            get {
                return ResourceManager.GetString("GeneralLedgerReportTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Liste détaillée du compte.
        /// </summary>
        public static string GLAccountDetailedListReportTitle {
            get {
                return ResourceManager.GetString("GLAccountDetailedListReportTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Grand-livre (XLTM).
        /// </summary>
        public static string GLAndActivityXltmTitle {
            get {
                return ResourceManager.GetString("GLAndActivityXltmTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Suivi des activités.
        /// </summary>
        public static string MatterActivityReportTitle {
            get {
                return ResourceManager.GetString("MatterActivityReportTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Balances des dossiers sans activités.
        /// </summary>
        public static string MatterListWithoutActivities {
            get {
                return ResourceManager.GetString("MatterListWithoutActivities", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Liste des dossiers et clients.
        /// </summary>
        public static string MatterListWithPayers {
            get {
                return ResourceManager.GetString("MatterListWithPayers", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Mois.
        /// </summary>
        public static string Months {
            get {
                return ResourceManager.GetString("Months", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Bénéfices nets.
        /// </summary>
        public static string NetIncomeDefName {
            get {
                return ResourceManager.GetString("NetIncomeDefName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Bureau.
        /// </summary>
        public static string Office {
            get {
                return ResourceManager.GetString("Office", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Ouvert ce mois.
        /// </summary>
        public static string OpenedThisMonth {
            get {
                return ResourceManager.GetString("OpenedThisMonth", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Parts encore en circulation.
        /// </summary>
        public static string OutstandingSharesReportTitle {
            get {
                return ResourceManager.GetString("OutstandingSharesReportTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Province.
        /// </summary>
        public static string Province {
            get {
                return ResourceManager.GetString("Province", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Région.
        /// </summary>
        public static string Region {
            get {
                return ResourceManager.GetString("Region", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Générer le fichier Excel.
        /// </summary>
        public static string RenderExcel {
            get {
                return ResourceManager.GetString("RenderExcel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Ouvrir le fichier PDF.
        /// </summary>
        public static string RenderPdf {
            get {
                return ResourceManager.GetString("RenderPdf", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Sommaire des activités.
        /// </summary>
        public static string RpActivityCardTtitle {
            get {
                return ResourceManager.GetString("RpActivityCardTtitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Travaux en cours - WIP.
        /// </summary>
        public static string RpARCancelWIP {
            get {
                return ResourceManager.GetString("RpARCancelWIP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Moyenne d&apos;âge du dossier.
        /// </summary>
        public static string RpAvgFeeLawyerTitle {
            get {
                return ResourceManager.GetString("RpAvgFeeLawyerTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Moyenne des revenus par avocat.
        /// </summary>
        public static string RpAvgLawyerIncomeTitle {
            get {
                return ResourceManager.GetString("RpAvgLawyerIncomeTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Moyenne d&apos;âge des dossiers à régler.
        /// </summary>
        public static string RpAvgMatterAgeTitle {
            get {
                return ResourceManager.GetString("RpAvgMatterAgeTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Valeur moyenne du dossier.
        /// </summary>
        public static string RpAvgMatterValueTitle {
            get {
                return ResourceManager.GetString("RpAvgMatterValueTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Délai moyen de recouvrement.
        /// </summary>
        public static string RpAvgRecoveryTimeTitle {
            get {
                return ResourceManager.GetString("RpAvgRecoveryTimeTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Rapport benchmark - Paramètres insuffisants.
        /// </summary>
        public static string RpBenchmarkMissingParameters {
            get {
                return ResourceManager.GetString("RpBenchmarkMissingParameters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Rapport benchmark - Le service de rapport semble inaccessible..
        /// </summary>
        public static string RpBenchmarkServiceInvalid {
            get {
                return ResourceManager.GetString("RpBenchmarkServiceInvalid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Vue par activité.
        /// </summary>
        public static string RpCollectActivitiesTitle {
            get {
                return ResourceManager.GetString("RpCollectActivitiesTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Dossiers ouverts par avocat.
        /// </summary>
        public static string RpOpenedMattersByLawerTitle {
            get {
                return ResourceManager.GetString("RpOpenedMattersByLawerTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Dossiers ouverts.
        /// </summary>
        public static string RpOpenedMattersTitle {
            get {
                return ResourceManager.GetString("RpOpenedMattersTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Détail des heures saisies.
        /// </summary>
        public static string RpTecActivityDetailTitle {
            get {
                return ResourceManager.GetString("RpTecActivityDetailTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Capital action.
        /// </summary>
        public static string ShareCapitalRegistersReportTitle {
            get {
                return ResourceManager.GetString("ShareCapitalRegistersReportTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Actionnaires.
        /// </summary>
        public static string ShareholderRegistersReportTitle {
            get {
                return ResourceManager.GetString("ShareholderRegistersReportTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Droit de vote des actionnaires.
        /// </summary>
        public static string ShareholderVotingReportTitle {
            get {
                return ResourceManager.GetString("ShareholderVotingReportTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Actions.
        /// </summary>
        public static string ShareRegistersReportTitle {
            get {
                return ResourceManager.GetString("ShareRegistersReportTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Actions par catégories.
        /// </summary>
        public static string SharesByCategoryReportTitle {
            get {
                return ResourceManager.GetString("SharesByCategoryReportTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Cession d&apos;action.
        /// </summary>
        public static string ShareTransfertRegistersReportTitle {
            get {
                return ResourceManager.GetString("ShareTransfertRegistersReportTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Avec.
        /// </summary>
        public static string StatsRestrictionAvec {
            get {
                return ResourceManager.GetString("StatsRestrictionAvec", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Sans.
        /// </summary>
        public static string StatsRestrictionSans {
            get {
                return ResourceManager.GetString("StatsRestrictionSans", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Crédit fournisseur.
        /// </summary>
        public static string SupplierCreditMatter {
            get {
                return ResourceManager.GetString("SupplierCreditMatter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Remb. crédit fournisseur.
        /// </summary>
        public static string SupplierCreditRefundMatter {
            get {
                return ResourceManager.GetString("SupplierCreditRefundMatter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Payement fournisseur.
        /// </summary>
        public static string SupplierPaymentMatter {
            get {
                return ResourceManager.GetString("SupplierPaymentMatter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Achat fournisseur.
        /// </summary>
        public static string SupplierPurchaseMatter {
            get {
                return ResourceManager.GetString("SupplierPurchaseMatter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Achat payé fournisseur.
        /// </summary>
        public static string SupplierPurchasePaymentMatter {
            get {
                return ResourceManager.GetString("SupplierPurchasePaymentMatter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Rembourt fournisseur.
        /// </summary>
        public static string SupplierRefundMatter {
            get {
                return ResourceManager.GetString("SupplierRefundMatter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Fichier modèle de rapport introuvable.
        /// </summary>
        public static string TemplateFileNotFound {
            get {
                return ResourceManager.GetString("TemplateFileNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Total.
        /// </summary>
        public static string Total {
            get {
                return ResourceManager.GetString("Total", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Du.
        /// </summary>
        public static string TransFrom {
            get {
                return ResourceManager.GetString("TransFrom", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Administrateurs.
        /// </summary>
        public static string TrusteeRegistersReportTitle {
            get {
                return ResourceManager.GetString("TrusteeRegistersReportTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0} - {1}.
        /// </summary>
        public static string TxtAging_X_to_Y {
            get {
                return ResourceManager.GetString("TxtAging_X_to_Y", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Plus que {0}.
        /// </summary>
        public static string TxtAgingMore_X {
            get {
                return ResourceManager.GetString("TxtAgingMore_X", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Créé par.
        /// </summary>
        public static string TxtCreatedBy {
            get {
                return ResourceManager.GetString("TxtCreatedBy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Graticiel.
        /// </summary>
        public static string TxtFixedFee {
            get {
                return ResourceManager.GetString("TxtFixedFee", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Génération du rapport en cours&amp;#8230;.
        /// </summary>
        public static string TxtGeneratingReport {
            get {
                return ResourceManager.GetString("TxtGeneratingReport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Officiel.
        /// </summary>
        public static string TxtHourFact {
            get {
                return ResourceManager.GetString("TxtHourFact", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Honoraires.
        /// </summary>
        public static string TxtHourlyFee {
            get {
                return ResourceManager.GetString("TxtHourlyFee", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à A transférer.
        /// </summary>
        public static string TxtHourNF {
            get {
                return ResourceManager.GetString("TxtHourNF", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Offert.
        /// </summary>
        public static string TxtHourPB {
            get {
                return ResourceManager.GetString("TxtHourPB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Chargement des informations utilisateurs.
        /// </summary>
        public static string TxtLoadingActors {
            get {
                return ResourceManager.GetString("TxtLoadingActors", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Modifié par.
        /// </summary>
        public static string TxtModifiedBy {
            get {
                return ResourceManager.GetString("TxtModifiedBy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Identifiant MRT.
        /// </summary>
        public static string TxtMRTId {
            get {
                return ResourceManager.GetString("TxtMRTId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Non.
        /// </summary>
        public static string TxtNo {
            get {
                return ResourceManager.GetString("TxtNo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Aucun modèle MRT dans le système.
        /// </summary>
        public static string TxtNoMRTFound {
            get {
                return ResourceManager.GetString("TxtNoMRTFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Déboursés.
        /// </summary>
        public static string TxtOutlay {
            get {
                return ResourceManager.GetString("TxtOutlay", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Du.
        /// </summary>
        public static string TxtPeriodFrom {
            get {
                return ResourceManager.GetString("TxtPeriodFrom", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à du {0} au {1}.
        /// </summary>
        public static string TxtPeriodFromTo {
            get {
                return ResourceManager.GetString("TxtPeriodFromTo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Au.
        /// </summary>
        public static string TxtPeriodTo {
            get {
                return ResourceManager.GetString("TxtPeriodTo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Rapport.
        /// </summary>
        public static string TxtReport {
            get {
                return ResourceManager.GetString("TxtReport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Oui.
        /// </summary>
        public static string TxtYes {
            get {
                return ResourceManager.GetString("TxtYes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Impossible de trouver le modèle MRT dans le fichier.
        /// </summary>
        public static string UnableToFindMRT {
            get {
                return ResourceManager.GetString("UnableToFindMRT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Par activité.
        /// </summary>
        public static string ViewTypeCode {
            get {
                return ResourceManager.GetString("ViewTypeCode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Par employé.
        /// </summary>
        public static string ViewTypeEmploye {
            get {
                return ResourceManager.GetString("ViewTypeEmploye", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Employé et Activité .
        /// </summary>
        public static string ViewTypeEmployeCode {
            get {
                return ResourceManager.GetString("ViewTypeEmployeCode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Par employé/dossier.
        /// </summary>
        public static string ViewTypeEmployeMatter {
            get {
                return ResourceManager.GetString("ViewTypeEmployeMatter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Zéro.
        /// </summary>
        public static string ZeroTxt {
            get {
                return ResourceManager.GetString("ZeroTxt", resourceCulture);
            }
        }
    }
}
