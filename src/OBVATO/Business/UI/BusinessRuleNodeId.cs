using OBVATO.Classes;
using OBVATO.Core.BusinessTools;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// The business rules that gate the tiles of the finance families and of the matter and
    /// document management menus. Each rule is a feature of FeatureIds (the permission a role is
    /// given on it); the callers check it with PermissionManager.HasAccess(rule, BusinessRulesFolderId, context).
    /// </summary>
    public enum BusinessRuleNodeId
    {
        /// <summary>
        /// The action the rules are checked with (the callers pass it as the action of HasAccess):
        /// a rule is granted as a read permission, as the finance menus check the same families.
        /// </summary>
        BusinessRulesFolderId = BTFeaturePermission.Actions.Read,

        FacturationFamilyNodeId = FeatureIds.LedgerInvoiceFamily,
        RecoveryFamilyNodeId = FeatureIds.LedgerRecoveryFamily,
        DepositFamilyNodeId = FeatureIds.LedgerDepositFamily,
        AccountingFamilyNodeId = FeatureIds.LedgerAccountingFamily,
        SupplierFamilyNodeId = FeatureIds.LedgerSupplierFamily,
        TrustFamilyNodeId = FeatureIds.LedgerTrustFamily,

        ModifyMatterRuleId = FeatureIds.MatterEditFeature,
        ManageDefaultJaltetroFolderNodeId = FeatureIds.AdminMatterDefaultDirectory,
        ManageExternalDocumentsNodeId = FeatureIds.ExternalJaltetroDocsFeature,

        /// <summary>
        /// The identification number descriptors are managed with the lists (the admin menu shows
        /// their tile under the same access point as the matter listing).
        /// </summary>
        ManageIdentificationNumberDescriptorsRuleId = FeatureIds.AdminManageListFeature,
    }
}
