/*
 * Returns the display texts of several enum-like groups by looking each key up in the CoreStrings
 * resources. Every getter uses CoreStrings.ResourceManager, which the first access creates and
 * later accesses reuse, and passes CoreStrings.Culture as it stands at that moment. While Culture
 * is null, ResourceManager.GetString uses the current thread's UI culture and falls back to the
 * neutral resources when that culture has no entry. Each key matches its own property name and a
 * CoreStrings property of the same name, so both classes read the same text.
 */
namespace OBVATO.Core
{
    /// <summary>
    /// The texts of the enum values shown to users (statuses, operations...), kept in the core
    /// strings (CoreStrings.resx): their descriptions name them here and read them from CoreStrings.
    /// </summary>
    public static class CoreCommunicationsStrings
    {
        /// <summary>
        /// AnswerTypes texts, one per answer kind from Activity to Text. Each key is a plain
        /// string, so a misspelling still compiles and GetString returns null instead of failing;
        /// keep every key equal to its property name.
        /// </summary>
        public static string AnswerTypesActivity
        {
            // Culture is read on every call and nothing is cached here, so setting
            // CoreStrings.Culture changes the text returned by the next call.
            get { return CoreStrings.ResourceManager.GetString("AnswerTypesActivity", CoreStrings.Culture); }
        }

        public static string AnswerTypesAppointment
        {
            get { return CoreStrings.ResourceManager.GetString("AnswerTypesAppointment", CoreStrings.Culture); }
        }

        public static string AnswerTypesBoolean
        {
            get { return CoreStrings.ResourceManager.GetString("AnswerTypesBoolean", CoreStrings.Culture); }
        }

        public static string AnswerTypesDate
        {
            get { return CoreStrings.ResourceManager.GetString("AnswerTypesDate", CoreStrings.Culture); }
        }

        public static string AnswerTypesDateTime
        {
            get { return CoreStrings.ResourceManager.GetString("AnswerTypesDateTime", CoreStrings.Culture); }
        }

        public static string AnswerTypesDecimal
        {
            get { return CoreStrings.ResourceManager.GetString("AnswerTypesDecimal", CoreStrings.Culture); }
        }

        public static string AnswerTypesDocument
        {
            get { return CoreStrings.ResourceManager.GetString("AnswerTypesDocument", CoreStrings.Culture); }
        }

        public static string AnswerTypesGuide
        {
            get { return CoreStrings.ResourceManager.GetString("AnswerTypesGuide", CoreStrings.Culture); }
        }

        public static string AnswerTypesInteger
        {
            get { return CoreStrings.ResourceManager.GetString("AnswerTypesInteger", CoreStrings.Culture); }
        }

        public static string AnswerTypesIntervenor
        {
            get { return CoreStrings.ResourceManager.GetString("AnswerTypesIntervenor", CoreStrings.Culture); }
        }

        public static string AnswerTypesLabel
        {
            get { return CoreStrings.ResourceManager.GetString("AnswerTypesLabel", CoreStrings.Culture); }
        }

        public static string AnswerTypesMultiChoice
        {
            get { return CoreStrings.ResourceManager.GetString("AnswerTypesMultiChoice", CoreStrings.Culture); }
        }

        public static string AnswerTypesPlanning
        {
            get { return CoreStrings.ResourceManager.GetString("AnswerTypesPlanning", CoreStrings.Culture); }
        }

        public static string AnswerTypesSection
        {
            get { return CoreStrings.ResourceManager.GetString("AnswerTypesSection", CoreStrings.Culture); }
        }

        public static string AnswerTypesService
        {
            get { return CoreStrings.ResourceManager.GetString("AnswerTypesService", CoreStrings.Culture); }
        }

        public static string AnswerTypesServiceDocument
        {
            get { return CoreStrings.ResourceManager.GetString("AnswerTypesServiceDocument", CoreStrings.Culture); }
        }

        public static string AnswerTypesText
        {
            get { return CoreStrings.ResourceManager.GetString("AnswerTypesText", CoreStrings.Culture); }
        }

        /// <summary>
        /// ClientAsset texts. The key string repeats the property name letter for letter and must
        /// match the resource entry exactly as written there.
        /// </summary>
        public static string ClientAssetRemissionOfPossesion
        {
            get { return CoreStrings.ResourceManager.GetString("ClientAssetRemissionOfPossesion", CoreStrings.Culture); }
        }

        public static string ClientAssetTakingPossession
        {
            get { return CoreStrings.ResourceManager.GetString("ClientAssetTakingPossession", CoreStrings.Culture); }
        }

        /// <summary>
        /// ConflictStatusType texts for Accepted, Denied, Detected, Pending and Unknown. Nothing
        /// builds keys at run time, so adding a status text takes both a resource entry under the
        /// new key and a getter here.
        /// </summary>
        public static string ConflictStatusTypeAccepted
        {
            get { return CoreStrings.ResourceManager.GetString("ConflictStatusTypeAccepted", CoreStrings.Culture); }
        }

        public static string ConflictStatusTypeDenied
        {
            get { return CoreStrings.ResourceManager.GetString("ConflictStatusTypeDenied", CoreStrings.Culture); }
        }

        public static string ConflictStatusTypeDetected
        {
            get { return CoreStrings.ResourceManager.GetString("ConflictStatusTypeDetected", CoreStrings.Culture); }
        }

        public static string ConflictStatusTypePending
        {
            get { return CoreStrings.ResourceManager.GetString("ConflictStatusTypePending", CoreStrings.Culture); }
        }

        public static string ConflictStatusTypeUnknown
        {
            get { return CoreStrings.ResourceManager.GetString("ConflictStatusTypeUnknown", CoreStrings.Culture); }
        }

        /// <summary>
        /// Corporate texts for Administrator, Director and Shareholder, read under the same keys
        /// the matching CoreStrings properties use.
        /// </summary>
        public static string CorporateAdministrator
        {
            get { return CoreStrings.ResourceManager.GetString("CorporateAdministrator", CoreStrings.Culture); }
        }

        public static string CorporateDirector
        {
            get { return CoreStrings.ResourceManager.GetString("CorporateDirector", CoreStrings.Culture); }
        }

        public static string CorporateShareholder
        {
            get { return CoreStrings.ResourceManager.GetString("CorporateShareholder", CoreStrings.Culture); }
        }

        /// <summary>
        /// EntityInviteStatus texts for Completed, Pending and Sent. Each getter performs its own
        /// lookup, so one missing entry makes only that getter return null.
        /// </summary>
        public static string EntityInviteStatusCompleted
        {
            get { return CoreStrings.ResourceManager.GetString("EntityInviteStatusCompleted", CoreStrings.Culture); }
        }

        public static string EntityInviteStatusPending
        {
            get { return CoreStrings.ResourceManager.GetString("EntityInviteStatusPending", CoreStrings.Culture); }
        }

        public static string EntityInviteStatusSent
        {
            get { return CoreStrings.ResourceManager.GetString("EntityInviteStatusSent", CoreStrings.Culture); }
        }

        /// <summary>
        /// These keys use the EventTAssignee prefix, not EventType, so these three texts form their
        /// own group, apart from the EventType texts below.
        /// </summary>
        public static string EventTAssigneeCurrentEmployee
        {
            get { return CoreStrings.ResourceManager.GetString("EventTAssigneeCurrentEmployee", CoreStrings.Culture); }
        }

        public static string EventTAssigneeFixedEmployee
        {
            get { return CoreStrings.ResourceManager.GetString("EventTAssigneeFixedEmployee", CoreStrings.Culture); }
        }

        public static string EventTAssigneeMatterRelated
        {
            get { return CoreStrings.ResourceManager.GetString("EventTAssigneeMatterRelated", CoreStrings.Culture); }
        }

        /// <summary>
        /// EventType texts. A culture whose resources lack one of these keys gets the neutral text
        /// for that key instead of an empty string.
        /// </summary>
        public static string EventTypeAgreement
        {
            get { return CoreStrings.ResourceManager.GetString("EventTypeAgreement", CoreStrings.Culture); }
        }

        public static string EventTypeCollection
        {
            get { return CoreStrings.ResourceManager.GetString("EventTypeCollection", CoreStrings.Culture); }
        }

        public static string EventTypeCourt
        {
            get { return CoreStrings.ResourceManager.GetString("EventTypeCourt", CoreStrings.Culture); }
        }

        public static string EventTypeMeeting
        {
            get { return CoreStrings.ResourceManager.GetString("EventTypeMeeting", CoreStrings.Culture); }
        }

        public static string EventTypePrescription
        {
            get { return CoreStrings.ResourceManager.GetString("EventTypePrescription", CoreStrings.Culture); }
        }

        public static string EventTypeReminder
        {
            get { return CoreStrings.ResourceManager.GetString("EventTypeReminder", CoreStrings.Culture); }
        }

        /// <summary>
        /// FeeOperation texts for Addition, Fixed, Multiplication and Percent. The result is null
        /// only when neither the chosen culture's resources nor the neutral ones hold the key.
        /// </summary>
        public static string FeeOperationAddition
        {
            get { return CoreStrings.ResourceManager.GetString("FeeOperationAddition", CoreStrings.Culture); }
        }

        public static string FeeOperationFixed
        {
            get { return CoreStrings.ResourceManager.GetString("FeeOperationFixed", CoreStrings.Culture); }
        }

        public static string FeeOperationMultiplication
        {
            get { return CoreStrings.ResourceManager.GetString("FeeOperationMultiplication", CoreStrings.Culture); }
        }

        public static string FeeOperationPercent
        {
            get { return CoreStrings.ResourceManager.GetString("FeeOperationPercent", CoreStrings.Culture); }
        }

        /// <summary>
        /// FinancialTemplateType texts, from AccTransaction to SupplierPurchase. Like every getter
        /// here, each one goes through the shared CoreStrings.ResourceManager rather than a manager
        /// of its own, so all of them see the same loaded resources.
        /// </summary>
        public static string FinancialTemplateTypeAccTransaction
        {
            get { return CoreStrings.ResourceManager.GetString("FinancialTemplateTypeAccTransaction", CoreStrings.Culture); }
        }

        public static string FinancialTemplateTypeCheckPrint
        {
            get { return CoreStrings.ResourceManager.GetString("FinancialTemplateTypeCheckPrint", CoreStrings.Culture); }
        }

        public static string FinancialTemplateTypeInvoice
        {
            get { return CoreStrings.ResourceManager.GetString("FinancialTemplateTypeInvoice", CoreStrings.Culture); }
        }

        public static string FinancialTemplateTypeReceipt
        {
            get { return CoreStrings.ResourceManager.GetString("FinancialTemplateTypeReceipt", CoreStrings.Culture); }
        }

        public static string FinancialTemplateTypeStatement
        {
            get { return CoreStrings.ResourceManager.GetString("FinancialTemplateTypeStatement", CoreStrings.Culture); }
        }

        public static string FinancialTemplateTypeSupplierCredit
        {
            get { return CoreStrings.ResourceManager.GetString("FinancialTemplateTypeSupplierCredit", CoreStrings.Culture); }
        }

        public static string FinancialTemplateTypeSupplierPurchase
        {
            // This is the class's last getter. A new group of texts follows the same pattern: one
            // getter per key, reading CoreStrings.ResourceManager with CoreStrings.Culture.
            get { return CoreStrings.ResourceManager.GetString("FinancialTemplateTypeSupplierPurchase", CoreStrings.Culture); }
        }
    }
}
