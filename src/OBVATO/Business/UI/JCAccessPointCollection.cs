using OBVATO.Classes;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// The access points of the menus: each menu code is the feature of FeatureIds whose read
    /// permission shows the menu's tile (PermissionManager.HasAccess((int)code, 1, context)).
    /// </summary>
    public static class JCAccessPointCollection
    {
        public enum MenuCode
        {
            ADMMNUExportNotifications = FeatureIds.AdminGestionNotifications,
            ADMMNUMatterListing = FeatureIds.AdminManageListFeature,
            ADMMNUClassification = FeatureIds.AdminManageClassificationFeature,

            // The document management tile holds the default folders and the external documents.
            ADMMNUJaltetro = FeatureIds.AdminMatterDefaultDirectory,
            SECMNUJaltetroMatter = FeatureIds.ExternalJaltetroDocsFeature,

            ADMMNUActivity = FeatureIds.AdminGestionActivityCodes,
            ADMMNUTimeTracking = FeatureIds.ActivitiesTimeSheetFeature,
            ADMMNUBillingCategories = FeatureIds.ActivityCodeMappingFeature,

            ADMMNUTemplate = FeatureIds.AdminValriRioTemplateFeature,
            ADMMNUMacroAppVar = FeatureIds.ValriRioCRUDFeature,
            ADMMNUSequenceList = FeatureIds.AdminEntityNumberSequenceFeature,
            ADMMNUSequenceMapping = FeatureIds.AdminEntityNumberSequenceFeature,
            ADMMNUPaperPreferences = FeatureIds.AdminSettingsFeature,

            ADMMNULogin = FeatureIds.AdminGestionEmployeeFeature,
            ADMMNUProfile = FeatureIds.AdminManageProfilFeature,
            ADMMNUAddressBook = FeatureIds.AdminGestionClients,

            ADMMNUInformationBureaux = FeatureIds.AdminOfficeInfoFeature,
            SECMNUViewStenography = FeatureIds.AdminStenographie,
            ADMMNUCloseFiscalPeriod = FeatureIds.LedgerCloseFiscalYear,
            ADMMNUMesuroMaitre = FeatureIds.MesuroMaitreFeature,
            ADMMNUGoogleCalendarPerUser = FeatureIds.GoogleCalendarFeature,
            ADMMNUImportXML = FeatureIds.GeneralImportExportXML,
            ADMMNUCourthouse = FeatureIds.AdminCourthouseDistrict,

            // The in-house tiles: the fixed-fee (forfait) tiles and the in-house administration.
            SECMNUCanView_60 = FeatureIds.InHouseForfait,
            SECMNUCanView_110 = FeatureIds.InHouseAdmin,

            // The matter listing menu (every matter but the complements).
            SECMNUMatter90 = FeatureIds.MatterManageMattersFeature,
        }
    }
}
