namespace OBVATO.Core
{
    /// <summary>
    /// The strings of the core (CoreStrings.resx, English, with CoreStrings.fr.resx for the French
    /// texts the code asks for), read in the UI culture unless Culture is set.
    /// </summary>
    public class CoreStrings
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal CoreStrings()
        {
        }

        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("OBVATO.Core.CoreStrings", typeof(CoreStrings).Assembly);
                }
                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        public static string AccountCategoryAsset
        {
            get { return ResourceManager.GetString("AccountCategoryAsset", resourceCulture); }
        }

        public static string AccountCategoryEquity
        {
            get { return ResourceManager.GetString("AccountCategoryEquity", resourceCulture); }
        }

        public static string AccountCategoryExpense
        {
            get { return ResourceManager.GetString("AccountCategoryExpense", resourceCulture); }
        }

        public static string AccountCategoryLiability
        {
            get { return ResourceManager.GetString("AccountCategoryLiability", resourceCulture); }
        }

        public static string AccountCategoryNotDefined
        {
            get { return ResourceManager.GetString("AccountCategoryNotDefined", resourceCulture); }
        }

        public static string AccountCategoryRevenue
        {
            get { return ResourceManager.GetString("AccountCategoryRevenue", resourceCulture); }
        }

        public static string AccountCategoryTrust
        {
            get { return ResourceManager.GetString("AccountCategoryTrust", resourceCulture); }
        }

        public static string AccountSubCategoryBank
        {
            get { return ResourceManager.GetString("AccountSubCategoryBank", resourceCulture); }
        }

        public static string AccountSubCategoryCreditCard
        {
            get { return ResourceManager.GetString("AccountSubCategoryCreditCard", resourceCulture); }
        }

        public static string AccountSubCategoryNotDefined
        {
            get { return ResourceManager.GetString("AccountSubCategoryNotDefined", resourceCulture); }
        }

        public static string AccountantClassTypeName
        {
            get { return ResourceManager.GetString("AccountantClassTypeName", resourceCulture); }
        }

        public static string AccountantFirmRelationTypeName
        {
            get { return ResourceManager.GetString("AccountantFirmRelationTypeName", resourceCulture); }
        }

        public static string AccountantFirmTag
        {
            get { return ResourceManager.GetString("AccountantFirmTag", resourceCulture); }
        }

        public static string AccountantRolesAccountant
        {
            get { return ResourceManager.GetString("AccountantRolesAccountant", resourceCulture); }
        }

        public static string AccountantRolesAuditor
        {
            get { return ResourceManager.GetString("AccountantRolesAuditor", resourceCulture); }
        }

        public static string ActivityAssigneeClassTypeName
        {
            get { return ResourceManager.GetString("ActivityAssigneeClassTypeName", resourceCulture); }
        }

        public static string ActivityAssignees
        {
            get { return ResourceManager.GetString("ActivityAssignees", resourceCulture); }
        }

        public static string ActivityChronometer
        {
            get { return ResourceManager.GetString("ActivityChronometer", resourceCulture); }
        }

        public static string ActivityClassTypeName
        {
            get { return ResourceManager.GetString("ActivityClassTypeName", resourceCulture); }
        }

        public static string ActivityCodeMappingTypeBUSINESSCONNECT
        {
            get { return ResourceManager.GetString("ActivityCodeMappingTypeBUSINESSCONNECT", resourceCulture); }
        }

        public static string ActivityCodeMappingTypeCMPA
        {
            get { return ResourceManager.GetString("ActivityCodeMappingTypeCMPA", resourceCulture); }
        }

        public static string ActivityCodeMappingTypeEXT_OUTLAYS
        {
            get { return ResourceManager.GetString("ActivityCodeMappingTypeEXT_OUTLAYS", resourceCulture); }
        }

        public static string ActivityCodeMappingTypeLEDES
        {
            get { return ResourceManager.GetString("ActivityCodeMappingTypeLEDES", resourceCulture); }
        }

        public static string ActivityCodeMappingTypeMAITRE
        {
            get { return ResourceManager.GetString("ActivityCodeMappingTypeMAITRE", resourceCulture); }
        }

        public static string ActivityDate
        {
            get { return ResourceManager.GetString("ActivityDate", resourceCulture); }
        }

        public static string ActivityDefinitionClassTypeName
        {
            get { return ResourceManager.GetString("ActivityDefinitionClassTypeName", resourceCulture); }
        }

        public static string ActivityDefinitionCodeEmpty
        {
            get { return ResourceManager.GetString("ActivityDefinitionCodeEmpty", resourceCulture); }
        }

        public static string ActivityDefinitionCodeExist
        {
            get { return ResourceManager.GetString("ActivityDefinitionCodeExist", resourceCulture); }
        }

        public static string ActivityDefinitionCodeType
        {
            get { return ResourceManager.GetString("ActivityDefinitionCodeType", resourceCulture); }
        }

        public static string ActivityDefinitionFilterGroup
        {
            get { return ResourceManager.GetString("ActivityDefinitionFilterGroup", resourceCulture); }
        }

        public static string ActivityDefinitionRelation
        {
            get { return ResourceManager.GetString("ActivityDefinitionRelation", resourceCulture); }
        }

        public static string ActivityExtrajudiciary
        {
            get { return ResourceManager.GetString("ActivityExtrajudiciary", resourceCulture); }
        }

        public static string ActivityFee
        {
            get { return ResourceManager.GetString("ActivityFee", resourceCulture); }
        }

        public static string ActivityFeeLevel
        {
            get { return ResourceManager.GetString("ActivityFeeLevel", resourceCulture); }
        }

        public static string ActivityFilterGroup
        {
            get { return ResourceManager.GetString("ActivityFilterGroup", resourceCulture); }
        }

        public static string ActivityInvoicable
        {
            get { return ResourceManager.GetString("ActivityInvoicable", resourceCulture); }
        }

        public static string ActivityInvoiced
        {
            get { return ResourceManager.GetString("ActivityInvoiced", resourceCulture); }
        }

        public static string ActivityInvoicedOn
        {
            get { return ResourceManager.GetString("ActivityInvoicedOn", resourceCulture); }
        }

        public static string ActivityJudiciary
        {
            get { return ResourceManager.GetString("ActivityJudiciary", resourceCulture); }
        }

        public static string ActivityJudiciaryOrExtrajudiciary
        {
            get { return ResourceManager.GetString("ActivityJudiciaryOrExtrajudiciary", resourceCulture); }
        }

        public static string ActivityOutlay
        {
            get { return ResourceManager.GetString("ActivityOutlay", resourceCulture); }
        }

        public static string ActivityOutlayOrFee
        {
            get { return ResourceManager.GetString("ActivityOutlayOrFee", resourceCulture); }
        }

        public static string ActivityState
        {
            get { return ResourceManager.GetString("ActivityState", resourceCulture); }
        }

        public static string ActivityTECLimitWarning
        {
            get { return ResourceManager.GetString("ActivityTECLimitWarning", resourceCulture); }
        }

        public static string ActivityTECLimitWithChildrenWarning
        {
            get { return ResourceManager.GetString("ActivityTECLimitWithChildrenWarning", resourceCulture); }
        }

        public static string ActivityTimeClassTypeName
        {
            get { return ResourceManager.GetString("ActivityTimeClassTypeName", resourceCulture); }
        }

        public static string ActorFilter
        {
            get { return ResourceManager.GetString("ActorFilter", resourceCulture); }
        }

        public static string ActorGenderFemale
        {
            get { return ResourceManager.GetString("ActorGenderFemale", resourceCulture); }
        }

        public static string ActorGenderFilterName
        {
            get { return ResourceManager.GetString("ActorGenderFilterName", resourceCulture); }
        }

        public static string ActorGenderMale
        {
            get { return ResourceManager.GetString("ActorGenderMale", resourceCulture); }
        }

        public static string ActorNotGendered
        {
            get { return ResourceManager.GetString("ActorNotGendered", resourceCulture); }
        }

        public static string ActorObject
        {
            get { return ResourceManager.GetString("ActorObject", resourceCulture); }
        }

        public static string ActorRelationCompany
        {
            get { return ResourceManager.GetString("ActorRelationCompany", resourceCulture); }
        }

        public static string ActorRelationContact
        {
            get { return ResourceManager.GetString("ActorRelationContact", resourceCulture); }
        }

        public static string ActorTypeFilterNane
        {
            get { return ResourceManager.GetString("ActorTypeFilterNane", resourceCulture); }
        }

        public static string ActorTypeGroup
        {
            get { return ResourceManager.GetString("ActorTypeGroup", resourceCulture); }
        }

        public static string ActorTypeMoral
        {
            get { return ResourceManager.GetString("ActorTypeMoral", resourceCulture); }
        }

        public static string ActorTypePhysical
        {
            get { return ResourceManager.GetString("ActorTypePhysical", resourceCulture); }
        }

        public static string AddressClassTypeName
        {
            get { return ResourceManager.GetString("AddressClassTypeName", resourceCulture); }
        }

        public static string AddressCollectionTitle
        {
            get { return ResourceManager.GetString("AddressCollectionTitle", resourceCulture); }
        }

        public static string AdminOfficerShTitle
        {
            get { return ResourceManager.GetString("AdminOfficerShTitle", resourceCulture); }
        }

        public static string AdministratorClassTypeName
        {
            get { return ResourceManager.GetString("AdministratorClassTypeName", resourceCulture); }
        }

        public static string AdministratorTitle
        {
            get { return ResourceManager.GetString("AdministratorTitle", resourceCulture); }
        }

        public static string AmountOverpaidUndistributedError
        {
            get { return ResourceManager.GetString("AmountOverpaidUndistributedError", resourceCulture); }
        }

        public static string AnswerTypesActivity
        {
            get { return ResourceManager.GetString("AnswerTypesActivity", resourceCulture); }
        }

        public static string AnswerTypesAppointment
        {
            get { return ResourceManager.GetString("AnswerTypesAppointment", resourceCulture); }
        }

        public static string AnswerTypesBoolean
        {
            get { return ResourceManager.GetString("AnswerTypesBoolean", resourceCulture); }
        }

        public static string AnswerTypesDate
        {
            get { return ResourceManager.GetString("AnswerTypesDate", resourceCulture); }
        }

        public static string AnswerTypesDateTime
        {
            get { return ResourceManager.GetString("AnswerTypesDateTime", resourceCulture); }
        }

        public static string AnswerTypesDecimal
        {
            get { return ResourceManager.GetString("AnswerTypesDecimal", resourceCulture); }
        }

        public static string AnswerTypesDocument
        {
            get { return ResourceManager.GetString("AnswerTypesDocument", resourceCulture); }
        }

        public static string AnswerTypesGuide
        {
            get { return ResourceManager.GetString("AnswerTypesGuide", resourceCulture); }
        }

        public static string AnswerTypesInteger
        {
            get { return ResourceManager.GetString("AnswerTypesInteger", resourceCulture); }
        }

        public static string AnswerTypesIntervenor
        {
            get { return ResourceManager.GetString("AnswerTypesIntervenor", resourceCulture); }
        }

        public static string AnswerTypesLabel
        {
            get { return ResourceManager.GetString("AnswerTypesLabel", resourceCulture); }
        }

        public static string AnswerTypesMultiChoice
        {
            get { return ResourceManager.GetString("AnswerTypesMultiChoice", resourceCulture); }
        }

        public static string AnswerTypesPlanning
        {
            get { return ResourceManager.GetString("AnswerTypesPlanning", resourceCulture); }
        }

        public static string AnswerTypesSection
        {
            get { return ResourceManager.GetString("AnswerTypesSection", resourceCulture); }
        }

        public static string AnswerTypesService
        {
            get { return ResourceManager.GetString("AnswerTypesService", resourceCulture); }
        }

        public static string AnswerTypesServiceDocument
        {
            get { return ResourceManager.GetString("AnswerTypesServiceDocument", resourceCulture); }
        }

        public static string AnswerTypesText
        {
            get { return ResourceManager.GetString("AnswerTypesText", resourceCulture); }
        }

        public static string AssembledPDFFormat
        {
            get { return ResourceManager.GetString("AssembledPDFFormat", resourceCulture); }
        }

        public static string AssigneeTypeCurrentUser
        {
            get { return ResourceManager.GetString("AssigneeTypeCurrentUser", resourceCulture); }
        }

        public static string AssigneeTypeERCCollegue
        {
            get { return ResourceManager.GetString("AssigneeTypeERCCollegue", resourceCulture); }
        }

        public static string AssigneeTypeERDCollegue
        {
            get { return ResourceManager.GetString("AssigneeTypeERDCollegue", resourceCulture); }
        }

        public static string AssigneeTypeIntervenor
        {
            get { return ResourceManager.GetString("AssigneeTypeIntervenor", resourceCulture); }
        }

        public static string AssigneeTypeNoAssignee
        {
            get { return ResourceManager.GetString("AssigneeTypeNoAssignee", resourceCulture); }
        }

        public static string AssigneeTypeSpecificActor
        {
            get { return ResourceManager.GetString("AssigneeTypeSpecificActor", resourceCulture); }
        }

        public static string AuthorizedActorClassTypeName
        {
            get { return ResourceManager.GetString("AuthorizedActorClassTypeName", resourceCulture); }
        }

        public static string AutoGeneratedSection
        {
            get { return ResourceManager.GetString("AutoGeneratedSection", resourceCulture); }
        }

        public static string AvailableForUse
        {
            get { return ResourceManager.GetString("AvailableForUse", resourceCulture); }
        }

        public static string BailiffOrder
        {
            get { return ResourceManager.GetString("BailiffOrder", resourceCulture); }
        }

        public static string BankTag
        {
            get { return ResourceManager.GetString("BankTag", resourceCulture); }
        }

        public static string Benchmark
        {
            get { return ResourceManager.GetString("Benchmark", resourceCulture); }
        }

        public static string Briefcase
        {
            get { return ResourceManager.GetString("Briefcase", resourceCulture); }
        }

        public static string BureauEmployeTitle
        {
            get { return ResourceManager.GetString("BureauEmployeTitle", resourceCulture); }
        }

        public static string BureauTitle
        {
            get { return ResourceManager.GetString("BureauTitle", resourceCulture); }
        }

        public static string BusinessConnectActionFilterTitle
        {
            get { return ResourceManager.GetString("BusinessConnectActionFilterTitle", resourceCulture); }
        }

        public static string BusinessConnectRecordingFilterTitle
        {
            get { return ResourceManager.GetString("BusinessConnectRecordingFilterTitle", resourceCulture); }
        }

        public static string BusinessConnectResultFilterTitle
        {
            get { return ResourceManager.GetString("BusinessConnectResultFilterTitle", resourceCulture); }
        }

        public static string CannotCloseMatterAP
        {
            get { return ResourceManager.GetString("CannotCloseMatterAP", resourceCulture); }
        }

        public static string CannotCloseMatterAR
        {
            get { return ResourceManager.GetString("CannotCloseMatterAR", resourceCulture); }
        }

        public static string CannotCloseMatterBadDeptProv
        {
            get { return ResourceManager.GetString("CannotCloseMatterBadDeptProv", resourceCulture); }
        }

        public static string CannotCloseMatterChildOpen
        {
            get { return ResourceManager.GetString("CannotCloseMatterChildOpen", resourceCulture); }
        }

        public static string CannotCloseMatterMain
        {
            get { return ResourceManager.GetString("CannotCloseMatterMain", resourceCulture); }
        }

        public static string CannotCloseMatterNotDone
        {
            get { return ResourceManager.GetString("CannotCloseMatterNotDone", resourceCulture); }
        }

        public static string CannotCloseMatterTrust
        {
            get { return ResourceManager.GetString("CannotCloseMatterTrust", resourceCulture); }
        }

        public static string CannotCloseMatterWithActivities
        {
            get { return ResourceManager.GetString("CannotCloseMatterWithActivities", resourceCulture); }
        }

        public static string CannotCloseMatterWithTec
        {
            get { return ResourceManager.GetString("CannotCloseMatterWithTec", resourceCulture); }
        }

        public static string CantDeleteActivityWithActiveChrono
        {
            get { return ResourceManager.GetString("CantDeleteActivityWithActiveChrono", resourceCulture); }
        }

        public static string CantDeleteExpenseAccountActivity
        {
            get { return ResourceManager.GetString("CantDeleteExpenseAccountActivity", resourceCulture); }
        }

        public static string ChangeMatterInstanceAlreadyInstanciated
        {
            get { return ResourceManager.GetString("ChangeMatterInstanceAlreadyInstanciated", resourceCulture); }
        }

        public static string ChangeMatterInstanceUnsupportedMatterType
        {
            get { return ResourceManager.GetString("ChangeMatterInstanceUnsupportedMatterType", resourceCulture); }
        }

        public static string ChatDate
        {
            get { return ResourceManager.GetString("ChatDate", resourceCulture); }
        }

        public static string ChatMessageClassTypeName
        {
            get { return ResourceManager.GetString("ChatMessageClassTypeName", resourceCulture); }
        }

        public static string ChildTile
        {
            get { return ResourceManager.GetString("ChildTile", resourceCulture); }
        }

        public static string CivicDaysName
        {
            get { return ResourceManager.GetString("CivicDaysName", resourceCulture); }
        }

        public static string CivilMatterAppealDate
        {
            get { return ResourceManager.GetString("CivilMatterAppealDate", resourceCulture); }
        }

        public static string CivilMatterPrescriptionDate
        {
            get { return ResourceManager.GetString("CivilMatterPrescriptionDate", resourceCulture); }
        }

        public static string CivilMatterReceptionDate
        {
            get { return ResourceManager.GetString("CivilMatterReceptionDate", resourceCulture); }
        }

        public static string CivilMatterSignificationDate
        {
            get { return ResourceManager.GetString("CivilMatterSignificationDate", resourceCulture); }
        }

        public static string ClassificationClassTypeName
        {
            get { return ResourceManager.GetString("ClassificationClassTypeName", resourceCulture); }
        }

        public static string ClassificationCollectionTitle
        {
            get { return ResourceManager.GetString("ClassificationCollectionTitle", resourceCulture); }
        }

        public static string ClassificationsFilterGroup
        {
            get { return ResourceManager.GetString("ClassificationsFilterGroup", resourceCulture); }
        }

        public static string ClientAssetRemissionOfPossesion
        {
            get { return ResourceManager.GetString("ClientAssetRemissionOfPossesion", resourceCulture); }
        }

        public static string ClientAssetTakingPossession
        {
            get { return ResourceManager.GetString("ClientAssetTakingPossession", resourceCulture); }
        }

        public static string ClientBOClassTypeName
        {
            get { return ResourceManager.GetString("ClientBOClassTypeName", resourceCulture); }
        }

        public static string ClientResponsible
        {
            get { return ResourceManager.GetString("ClientResponsible", resourceCulture); }
        }

        public static string ClosedAtFilter
        {
            get { return ResourceManager.GetString("ClosedAtFilter", resourceCulture); }
        }

        public static string ColleagueClassTypeName
        {
            get { return ResourceManager.GetString("ColleagueClassTypeName", resourceCulture); }
        }

        public static string ConflictInterestSourceClient
        {
            get { return ResourceManager.GetString("ConflictInterestSourceClient", resourceCulture); }
        }

        public static string ConflictInterestSourceIntervenor
        {
            get { return ResourceManager.GetString("ConflictInterestSourceIntervenor", resourceCulture); }
        }

        public static string ConflictInterestSourceMatterDesc
        {
            get { return ResourceManager.GetString("ConflictInterestSourceMatterDesc", resourceCulture); }
        }

        public static string ConflictInterestSourceOtherName
        {
            get { return ResourceManager.GetString("ConflictInterestSourceOtherName", resourceCulture); }
        }

        public static string ConflictStatusTxt
        {
            get { return ResourceManager.GetString("ConflictStatusTxt", resourceCulture); }
        }

        public static string ConflictStatusTypeAccepted
        {
            get { return ResourceManager.GetString("ConflictStatusTypeAccepted", resourceCulture); }
        }

        public static string ConflictStatusTypeDenied
        {
            get { return ResourceManager.GetString("ConflictStatusTypeDenied", resourceCulture); }
        }

        public static string ConflictStatusTypeDetected
        {
            get { return ResourceManager.GetString("ConflictStatusTypeDetected", resourceCulture); }
        }

        public static string ConflictStatusTypePending
        {
            get { return ResourceManager.GetString("ConflictStatusTypePending", resourceCulture); }
        }

        public static string ConflictStatusTypeUnknown
        {
            get { return ResourceManager.GetString("ConflictStatusTypeUnknown", resourceCulture); }
        }

        public static string ContactClassTypeName
        {
            get { return ResourceManager.GetString("ContactClassTypeName", resourceCulture); }
        }

        public static string ContactCollectionTitle
        {
            get { return ResourceManager.GetString("ContactCollectionTitle", resourceCulture); }
        }

        public static string ContainsFilesFilter
        {
            get { return ResourceManager.GetString("ContainsFilesFilter", resourceCulture); }
        }

        public static string CorpoActorObject
        {
            get { return ResourceManager.GetString("CorpoActorObject", resourceCulture); }
        }

        public static string CorporateAdministrator
        {
            get { return ResourceManager.GetString("CorporateAdministrator", resourceCulture); }
        }

        public static string CorporateBook
        {
            get { return ResourceManager.GetString("CorporateBook", resourceCulture); }
        }

        public static string CorporateDirector
        {
            get { return ResourceManager.GetString("CorporateDirector", resourceCulture); }
        }

        public static string CorporateIncorporator
        {
            get { return ResourceManager.GetString("CorporateIncorporator", resourceCulture); }
        }

        public static string CorporateShareholder
        {
            get { return ResourceManager.GetString("CorporateShareholder", resourceCulture); }
        }

        public static string CorporationInfoClassTypeName
        {
            get { return ResourceManager.GetString("CorporationInfoClassTypeName", resourceCulture); }
        }

        public static string CourthouseActorDesc
        {
            get { return ResourceManager.GetString("CourthouseActorDesc", resourceCulture); }
        }

        public static string CustomMatterMetadataTitle
        {
            get { return ResourceManager.GetString("CustomMatterMetadataTitle", resourceCulture); }
        }

        public static string DashboardItemIsMatterFilter
        {
            get { return ResourceManager.GetString("DashboardItemIsMatterFilter", resourceCulture); }
        }

        public static string DashboardItemObjectClassIdsFilter
        {
            get { return ResourceManager.GetString("DashboardItemObjectClassIdsFilter", resourceCulture); }
        }

        public static string DefaultIncoNumericName
        {
            get { return ResourceManager.GetString("DefaultIncoNumericName", resourceCulture); }
        }

        public static string Definitions
        {
            get { return ResourceManager.GetString("Definitions", resourceCulture); }
        }

        public static string DirectorClassTypeName
        {
            get { return ResourceManager.GetString("DirectorClassTypeName", resourceCulture); }
        }

        public static string DirectorTitle
        {
            get { return ResourceManager.GetString("DirectorTitle", resourceCulture); }
        }

        public static string Display
        {
            get { return ResourceManager.GetString("Display", resourceCulture); }
        }

        public static string DocumentClassTypeName
        {
            get { return ResourceManager.GetString("DocumentClassTypeName", resourceCulture); }
        }

        public static string Draft
        {
            get { return ResourceManager.GetString("Draft", resourceCulture); }
        }

        public static string EmailClassTypeName
        {
            get { return ResourceManager.GetString("EmailClassTypeName", resourceCulture); }
        }

        public static string EmailCollectionTitle
        {
            get { return ResourceManager.GetString("EmailCollectionTitle", resourceCulture); }
        }

        public static string EmployeConversionIsNotAllowed
        {
            get { return ResourceManager.GetString("EmployeConversionIsNotAllowed", resourceCulture); }
        }

        public static string EmployeeClassTypeName
        {
            get { return ResourceManager.GetString("EmployeeClassTypeName", resourceCulture); }
        }

        public static string EmployeeMatterTypeNotFound
        {
            get { return ResourceManager.GetString("EmployeeMatterTypeNotFound", resourceCulture); }
        }

        public static string EmployeeViewTypeAll
        {
            get { return ResourceManager.GetString("EmployeeViewTypeAll", resourceCulture); }
        }

        public static string EmployeeViewTypeCurrent
        {
            get { return ResourceManager.GetString("EmployeeViewTypeCurrent", resourceCulture); }
        }

        public static string EmployeeViewTypeInfoBureau
        {
            get { return ResourceManager.GetString("EmployeeViewTypeInfoBureau", resourceCulture); }
        }

        public static string EmployeeViewTypeSelection
        {
            get { return ResourceManager.GetString("EmployeeViewTypeSelection", resourceCulture); }
        }

        public static string EmployeeViewTypeTeam
        {
            get { return ResourceManager.GetString("EmployeeViewTypeTeam", resourceCulture); }
        }

        public static string EmptyDocSection
        {
            get { return ResourceManager.GetString("EmptyDocSection", resourceCulture); }
        }

        public static string EmptyFilterItemName
        {
            get { return ResourceManager.GetString("EmptyFilterItemName", resourceCulture); }
        }

        public static string EndDate
        {
            get { return ResourceManager.GetString("EndDate", resourceCulture); }
        }

        public static string EntityCreationFromTemplateError
        {
            get { return ResourceManager.GetString("EntityCreationFromTemplateError", resourceCulture); }
        }

        public static string EntityInviteDateRange
        {
            get { return ResourceManager.GetString("EntityInviteDateRange", resourceCulture); }
        }

        public static string EntityInviteFilterGroup
        {
            get { return ResourceManager.GetString("EntityInviteFilterGroup", resourceCulture); }
        }

        public static string EntityInviteStatus
        {
            get { return ResourceManager.GetString("EntityInviteStatus", resourceCulture); }
        }

        public static string EntityInviteStatusCompleted
        {
            get { return ResourceManager.GetString("EntityInviteStatusCompleted", resourceCulture); }
        }

        public static string EntityInviteStatusPending
        {
            get { return ResourceManager.GetString("EntityInviteStatusPending", resourceCulture); }
        }

        public static string EntityInviteStatusSent
        {
            get { return ResourceManager.GetString("EntityInviteStatusSent", resourceCulture); }
        }

        public static string ErrActivityAssigneeActorEmpty
        {
            get { return ResourceManager.GetString("ErrActivityAssigneeActorEmpty", resourceCulture); }
        }

        public static string ErrActivityCodeMappingNameEmpty
        {
            get { return ResourceManager.GetString("ErrActivityCodeMappingNameEmpty", resourceCulture); }
        }

        public static string ErrActivityDefinitionOutlayInUse
        {
            get { return ResourceManager.GetString("ErrActivityDefinitionOutlayInUse", resourceCulture); }
        }

        public static string ErrAlreadySubMatter
        {
            get { return ResourceManager.GetString("ErrAlreadySubMatter", resourceCulture); }
        }

        public static string ErrDirectDepositCantModified
        {
            get { return ResourceManager.GetString("ErrDirectDepositCantModified", resourceCulture); }
        }

        public static string ErrExternalJaltetroDocConvertion
        {
            get { return ResourceManager.GetString("ErrExternalJaltetroDocConvertion", resourceCulture); }
        }

        public static string ErrExternalJaltetroDocConvertionAlreadyGenerated
        {
            get { return ResourceManager.GetString("ErrExternalJaltetroDocConvertionAlreadyGenerated", resourceCulture); }
        }

        public static string ErrExternalJaltetroDocConvertionNoMatter
        {
            get { return ResourceManager.GetString("ErrExternalJaltetroDocConvertionNoMatter", resourceCulture); }
        }

        public static string ErrExternalOutlayAssignMatterExistingActivity
        {
            get { return ResourceManager.GetString("ErrExternalOutlayAssignMatterExistingActivity", resourceCulture); }
        }

        public static string ErrExternalOutlayConvertion
        {
            get { return ResourceManager.GetString("ErrExternalOutlayConvertion", resourceCulture); }
        }

        public static string ErrExternalOutlayConvertionAlreadyGenerated
        {
            get { return ResourceManager.GetString("ErrExternalOutlayConvertionAlreadyGenerated", resourceCulture); }
        }

        public static string ErrExternalOutlayConvertionCodeMapping
        {
            get { return ResourceManager.GetString("ErrExternalOutlayConvertionCodeMapping", resourceCulture); }
        }

        public static string ErrExternalOutlayConvertionMatterClosed
        {
            get { return ResourceManager.GetString("ErrExternalOutlayConvertionMatterClosed", resourceCulture); }
        }

        public static string ErrExternalOutlayConvertionMatterNumber
        {
            get { return ResourceManager.GetString("ErrExternalOutlayConvertionMatterNumber", resourceCulture); }
        }

        public static string ErrGLAccountCategoryEmpty
        {
            get { return ResourceManager.GetString("ErrGLAccountCategoryEmpty", resourceCulture); }
        }

        public static string ErrGLAccountInactiveBalance
        {
            get { return ResourceManager.GetString("ErrGLAccountInactiveBalance", resourceCulture); }
        }

        public static string ErrGLAccountNameEmpty
        {
            get { return ResourceManager.GetString("ErrGLAccountNameEmpty", resourceCulture); }
        }

        public static string ErrGLAccountNumberEmpty
        {
            get { return ResourceManager.GetString("ErrGLAccountNumberEmpty", resourceCulture); }
        }

        public static string ErrGLAccountNumberExist
        {
            get { return ResourceManager.GetString("ErrGLAccountNumberExist", resourceCulture); }
        }

        public static string ErrGLAccountSystemInactive
        {
            get { return ResourceManager.GetString("ErrGLAccountSystemInactive", resourceCulture); }
        }

        public static string ErrIntervenorRelationEmpty
        {
            get { return ResourceManager.GetString("ErrIntervenorRelationEmpty", resourceCulture); }
        }

        public static string ErrIntervenorRoleEmpty
        {
            get { return ResourceManager.GetString("ErrIntervenorRoleEmpty", resourceCulture); }
        }

        public static string ErrLedgerAlreadyCanceled
        {
            get { return ResourceManager.GetString("ErrLedgerAlreadyCanceled", resourceCulture); }
        }

        public static string ErrLedgerTransAmountInvalid
        {
            get { return ResourceManager.GetString("ErrLedgerTransAmountInvalid", resourceCulture); }
        }

        public static string ErrLedgerTransAmountTooBig
        {
            get { return ResourceManager.GetString("ErrLedgerTransAmountTooBig", resourceCulture); }
        }

        public static string ErrLedgerTransBalanceFee
        {
            get { return ResourceManager.GetString("ErrLedgerTransBalanceFee", resourceCulture); }
        }

        public static string ErrLedgerTransBalanceTax
        {
            get { return ResourceManager.GetString("ErrLedgerTransBalanceTax", resourceCulture); }
        }

        public static string ErrLedgerUnavailableTaxGroup
        {
            get { return ResourceManager.GetString("ErrLedgerUnavailableTaxGroup", resourceCulture); }
        }

        public static string ErrMerge1Actor
        {
            get { return ResourceManager.GetString("ErrMerge1Actor", resourceCulture); }
        }

        public static string ErrMergeActorType
        {
            get { return ResourceManager.GetString("ErrMergeActorType", resourceCulture); }
        }

        public static string ErrMergeClients
        {
            get { return ResourceManager.GetString("ErrMergeClients", resourceCulture); }
        }

        public static string ErrMergeCorpoMatter
        {
            get { return ResourceManager.GetString("ErrMergeCorpoMatter", resourceCulture); }
        }

        public static string ErrMergeEmployees
        {
            get { return ResourceManager.GetString("ErrMergeEmployees", resourceCulture); }
        }

        public static string ErrMergeIdNumber
        {
            get { return ResourceManager.GetString("ErrMergeIdNumber", resourceCulture); }
        }

        public static string ErrMergeLegals
        {
            get { return ResourceManager.GetString("ErrMergeLegals", resourceCulture); }
        }

        public static string ErrMergeRestrictedActors
        {
            get { return ResourceManager.GetString("ErrMergeRestrictedActors", resourceCulture); }
        }

        public static string ErrMergeSuppliers
        {
            get { return ResourceManager.GetString("ErrMergeSuppliers", resourceCulture); }
        }

        public static string ErrPaymentCanceledByNSF
        {
            get { return ResourceManager.GetString("ErrPaymentCanceledByNSF", resourceCulture); }
        }

        public static string ErrPostingAccountEmpty
        {
            get { return ResourceManager.GetString("ErrPostingAccountEmpty", resourceCulture); }
        }

        public static string ErrPostingAccountInactive
        {
            get { return ResourceManager.GetString("ErrPostingAccountInactive", resourceCulture); }
        }

        public static string ErrPostingAccountTransDateConcilied
        {
            get { return ResourceManager.GetString("ErrPostingAccountTransDateConcilied", resourceCulture); }
        }

        public static string ErrPostingDebitCredit
        {
            get { return ResourceManager.GetString("ErrPostingDebitCredit", resourceCulture); }
        }

        public static string ErrPostingTransactionEmpty
        {
            get { return ResourceManager.GetString("ErrPostingTransactionEmpty", resourceCulture); }
        }

        public static string ErrSaveStatus
        {
            get { return ResourceManager.GetString("ErrSaveStatus", resourceCulture); }
        }

        public static string ErrShareTransactionDateImpossible
        {
            get { return ResourceManager.GetString("ErrShareTransactionDateImpossible", resourceCulture); }
        }

        public static string ErrShareTransactionDateRange
        {
            get { return ResourceManager.GetString("ErrShareTransactionDateRange", resourceCulture); }
        }

        public static string ErrStenographyCodeDuplicate
        {
            get { return ResourceManager.GetString("ErrStenographyCodeDuplicate", resourceCulture); }
        }

        public static string ErrStenographyCodeEmpty
        {
            get { return ResourceManager.GetString("ErrStenographyCodeEmpty", resourceCulture); }
        }

        public static string ErrSubMatterBureau
        {
            get { return ResourceManager.GetString("ErrSubMatterBureau", resourceCulture); }
        }

        public static string ErrSubMatterNotAllowed
        {
            get { return ResourceManager.GetString("ErrSubMatterNotAllowed", resourceCulture); }
        }

        public static string ErrTransactionDateUnauthorized
        {
            get { return ResourceManager.GetString("ErrTransactionDateUnauthorized", resourceCulture); }
        }

        public static string ErrTransactionIsConcilied
        {
            get { return ResourceManager.GetString("ErrTransactionIsConcilied", resourceCulture); }
        }

        public static string ErrTransactionIsDeposited
        {
            get { return ResourceManager.GetString("ErrTransactionIsDeposited", resourceCulture); }
        }

        public static string ErrTransactionNoMainAccountRef
        {
            get { return ResourceManager.GetString("ErrTransactionNoMainAccountRef", resourceCulture); }
        }

        public static string ErrTransactionNoMainBankRef
        {
            get { return ResourceManager.GetString("ErrTransactionNoMainBankRef", resourceCulture); }
        }

        public static string ErrTransactionNumberEmpty
        {
            get { return ResourceManager.GetString("ErrTransactionNumberEmpty", resourceCulture); }
        }

        public static string ErrTransactionPostingsBalance
        {
            get { return ResourceManager.GetString("ErrTransactionPostingsBalance", resourceCulture); }
        }

        public static string ErrTrustTransfertCantModified
        {
            get { return ResourceManager.GetString("ErrTrustTransfertCantModified", resourceCulture); }
        }

        public static string ErrTypeTransactionCannotCanceled
        {
            get { return ResourceManager.GetString("ErrTypeTransactionCannotCanceled", resourceCulture); }
        }

        public static string ErrUserLoginUserNameEmpty
        {
            get { return ResourceManager.GetString("ErrUserLoginUserNameEmpty", resourceCulture); }
        }

        public static string ErrVoidLockedByTaxTrans
        {
            get { return ResourceManager.GetString("ErrVoidLockedByTaxTrans", resourceCulture); }
        }

        public static string ErrorActivityLinkedActivityAlreadyHasParent
        {
            get { return ResourceManager.GetString("ErrorActivityLinkedActivityAlreadyHasParent", resourceCulture); }
        }

        public static string ErrorActivityNoEditRights
        {
            get { return ResourceManager.GetString("ErrorActivityNoEditRights", resourceCulture); }
        }

        public static string ErrorActivityTecDateBeforeLimit
        {
            get { return ResourceManager.GetString("ErrorActivityTecDateBeforeLimit", resourceCulture); }
        }

        public static string ErrorActorAlreadyHaveMinuteBook
        {
            get { return ResourceManager.GetString("ErrorActorAlreadyHaveMinuteBook", resourceCulture); }
        }

        public static string ErrorActorCannotBeConverted
        {
            get { return ResourceManager.GetString("ErrorActorCannotBeConverted", resourceCulture); }
        }

        public static string ErrorAddressNotDefined
        {
            get { return ResourceManager.GetString("ErrorAddressNotDefined", resourceCulture); }
        }

        public static string ErrorCantEditChildActivity
        {
            get { return ResourceManager.GetString("ErrorCantEditChildActivity", resourceCulture); }
        }

        public static string ErrorCantEditInvoicedActivity
        {
            get { return ResourceManager.GetString("ErrorCantEditInvoicedActivity", resourceCulture); }
        }

        public static string ErrorCantEditMatter
        {
            get { return ResourceManager.GetString("ErrorCantEditMatter", resourceCulture); }
        }

        public static string ErrorChangeActivityMatterClosedMatter
        {
            get { return ResourceManager.GetString("ErrorChangeActivityMatterClosedMatter", resourceCulture); }
        }

        public static string ErrorChangeActivityMatterWithParent
        {
            get { return ResourceManager.GetString("ErrorChangeActivityMatterWithParent", resourceCulture); }
        }

        public static string ErrorChangeActivityMatterWithPlanning
        {
            get { return ResourceManager.GetString("ErrorChangeActivityMatterWithPlanning", resourceCulture); }
        }

        public static string ErrorClosedMatter
        {
            get { return ResourceManager.GetString("ErrorClosedMatter", resourceCulture); }
        }

        public static string ErrorCreditAccountNotDefined
        {
            get { return ResourceManager.GetString("ErrorCreditAccountNotDefined", resourceCulture); }
        }

        public static string ErrorDeletedMatter
        {
            get { return ResourceManager.GetString("ErrorDeletedMatter", resourceCulture); }
        }

        public static string ErrorEmailAddressFormat
        {
            get { return ResourceManager.GetString("ErrorEmailAddressFormat", resourceCulture); }
        }

        public static string ErrorEmailAddressNotDefined
        {
            get { return ResourceManager.GetString("ErrorEmailAddressNotDefined", resourceCulture); }
        }

        public static string ErrorEmailDuplicate
        {
            get { return ResourceManager.GetString("ErrorEmailDuplicate", resourceCulture); }
        }

        public static string ErrorEmailToAndCCNotSpecified
        {
            get { return ResourceManager.GetString("ErrorEmailToAndCCNotSpecified", resourceCulture); }
        }

        public static string ErrorEmployeeActorExists
        {
            get { return ResourceManager.GetString("ErrorEmployeeActorExists", resourceCulture); }
        }

        public static string ErrorEmployeeNoActor
        {
            get { return ResourceManager.GetString("ErrorEmployeeNoActor", resourceCulture); }
        }

        public static string ErrorEndDateGreaterThanNow
        {
            get { return ResourceManager.GetString("ErrorEndDateGreaterThanNow", resourceCulture); }
        }

        public static string ErrorEndNotDefined
        {
            get { return ResourceManager.GetString("ErrorEndNotDefined", resourceCulture); }
        }

        public static string ErrorExistClientNumber
        {
            get { return ResourceManager.GetString("ErrorExistClientNumber", resourceCulture); }
        }

        public static string ErrorExistMatterNumber
        {
            get { return ResourceManager.GetString("ErrorExistMatterNumber", resourceCulture); }
        }

        public static string ErrorFilePermissionEmailInUse
        {
            get { return ResourceManager.GetString("ErrorFilePermissionEmailInUse", resourceCulture); }
        }

        public static string ErrorFilePermissionNoActor
        {
            get { return ResourceManager.GetString("ErrorFilePermissionNoActor", resourceCulture); }
        }

        public static string ErrorFilePermissionNoEmail
        {
            get { return ResourceManager.GetString("ErrorFilePermissionNoEmail", resourceCulture); }
        }

        public static string ErrorFirstNameNotSpecified
        {
            get { return ResourceManager.GetString("ErrorFirstNameNotSpecified", resourceCulture); }
        }

        public static string ErrorFormDateRangeConflict
        {
            get { return ResourceManager.GetString("ErrorFormDateRangeConflict", resourceCulture); }
        }

        public static string ErrorFormInUse
        {
            get { return ResourceManager.GetString("ErrorFormInUse", resourceCulture); }
        }

        public static string ErrorFormItemInUse
        {
            get { return ResourceManager.GetString("ErrorFormItemInUse", resourceCulture); }
        }

        public static string ErrorGuideMoreThanOne
        {
            get { return ResourceManager.GetString("ErrorGuideMoreThanOne", resourceCulture); }
        }

        public static string ErrorInfoBureauActorEmpty
        {
            get { return ResourceManager.GetString("ErrorInfoBureauActorEmpty", resourceCulture); }
        }

        public static string ErrorInfoBureauCurrencyEmpty
        {
            get { return ResourceManager.GetString("ErrorInfoBureauCurrencyEmpty", resourceCulture); }
        }

        public static string ErrorJurisdictionCodeEmpty
        {
            get { return ResourceManager.GetString("ErrorJurisdictionCodeEmpty", resourceCulture); }
        }

        public static string ErrorJurisdictionNameEmpty
        {
            get { return ResourceManager.GetString("ErrorJurisdictionNameEmpty", resourceCulture); }
        }

        public static string ErrorInfoBureauIdentifiantEmpty
        {
            get { return ResourceManager.GetString("ErrorInfoBureauIdentifiantEmpty", resourceCulture); }
        }

        public static string ErrorInvoiceWithPayment
        {
            get { return ResourceManager.GetString("ErrorInvoiceWithPayment", resourceCulture); }
        }

        public static string ErrorJudicialDistrictCodeEmpty
        {
            get { return ResourceManager.GetString("ErrorJudicialDistrictCodeEmpty", resourceCulture); }
        }

        public static string ErrorJudicialDistrictNameEmpty
        {
            get { return ResourceManager.GetString("ErrorJudicialDistrictNameEmpty", resourceCulture); }
        }

        public static string ErrorLastNameNotSpecified
        {
            get { return ResourceManager.GetString("ErrorLastNameNotSpecified", resourceCulture); }
        }

        public static string ErrorLegalFormNotDefined
        {
            get { return ResourceManager.GetString("ErrorLegalFormNotDefined", resourceCulture); }
        }

        public static string ErrorLegalSystemNotDefined
        {
            get { return ResourceManager.GetString("ErrorLegalSystemNotDefined", resourceCulture); }
        }

        public static string ErrorMaxAccessTypeReached
        {
            get { return ResourceManager.GetString("ErrorMaxAccessTypeReached", resourceCulture); }
        }

        public static string ErrorMinuteBookVolumeDuplicateName
        {
            get { return ResourceManager.GetString("ErrorMinuteBookVolumeDuplicateName", resourceCulture); }
        }

        public static string ErrorMinuteBookVolumeEmptyName
        {
            get { return ResourceManager.GetString("ErrorMinuteBookVolumeEmptyName", resourceCulture); }
        }

        public static string ErrorNoCreditTypes
        {
            get { return ResourceManager.GetString("ErrorNoCreditTypes", resourceCulture); }
        }

        public static string ErrorNumberExpressionSequenceMissing
        {
            get { return ResourceManager.GetString("ErrorNumberExpressionSequenceMissing", resourceCulture); }
        }

        public static string ErrorPublishedFileNameEmpty
        {
            get { return ResourceManager.GetString("ErrorPublishedFileNameEmpty", resourceCulture); }
        }

        public static string ErrorShareTransactionDateAfterCategory
        {
            get { return ResourceManager.GetString("ErrorShareTransactionDateAfterCategory", resourceCulture); }
        }

        public static string ErrorShareTransactionDateBeforeCategory
        {
            get { return ResourceManager.GetString("ErrorShareTransactionDateBeforeCategory", resourceCulture); }
        }

        public static string ErrorShareTransactionDateNotDefined
        {
            get { return ResourceManager.GetString("ErrorShareTransactionDateNotDefined", resourceCulture); }
        }

        public static string ErrorShareTransactionNoShares
        {
            get { return ResourceManager.GetString("ErrorShareTransactionNoShares", resourceCulture); }
        }

        public static string ErrorShareTransactionTotalPaidAmountGreaterThan
        {
            get { return ResourceManager.GetString("ErrorShareTransactionTotalPaidAmountGreaterThan", resourceCulture); }
        }

        public static string ErrorStartDateGreaterThanEnd
        {
            get { return ResourceManager.GetString("ErrorStartDateGreaterThanEnd", resourceCulture); }
        }

        public static string ErrorStartDateGreaterThanNow
        {
            get { return ResourceManager.GetString("ErrorStartDateGreaterThanNow", resourceCulture); }
        }

        public static string ErrorStartNotDefined
        {
            get { return ResourceManager.GetString("ErrorStartNotDefined", resourceCulture); }
        }

        public static string ErrorStatusInvalidRight
        {
            get { return ResourceManager.GetString("ErrorStatusInvalidRight", resourceCulture); }
        }

        public static string ErrorStatusNotFound
        {
            get { return ResourceManager.GetString("ErrorStatusNotFound", resourceCulture); }
        }

        public static string ErrorStatusUnknownError
        {
            get { return ResourceManager.GetString("ErrorStatusUnknownError", resourceCulture); }
        }

        public static string ErrorTimeEntryFeeImposition
        {
            get { return ResourceManager.GetString("ErrorTimeEntryFeeImposition", resourceCulture); }
        }

        public static string ErrorTimeEntryRestrictedFeeImposition
        {
            get { return ResourceManager.GetString("ErrorTimeEntryRestrictedFeeImposition", resourceCulture); }
        }

        public static string ErrorToActorCorporateBook
        {
            get { return ResourceManager.GetString("ErrorToActorCorporateBook", resourceCulture); }
        }

        public static string ErrorTransferAssigneeActivitiesLimitReached
        {
            get { return ResourceManager.GetString("ErrorTransferAssigneeActivitiesLimitReached", resourceCulture); }
        }

        public static string ErrorTransferFeesFailed
        {
            get { return ResourceManager.GetString("ErrorTransferFeesFailed", resourceCulture); }
        }

        public static string ErrorUnkownUsername
        {
            get { return ResourceManager.GetString("ErrorUnkownUsername", resourceCulture); }
        }

        public static string EventTAssigneeCurrentEmployee
        {
            get { return ResourceManager.GetString("EventTAssigneeCurrentEmployee", resourceCulture); }
        }

        public static string EventTAssigneeFixedEmployee
        {
            get { return ResourceManager.GetString("EventTAssigneeFixedEmployee", resourceCulture); }
        }

        public static string EventTAssigneeMatterRelated
        {
            get { return ResourceManager.GetString("EventTAssigneeMatterRelated", resourceCulture); }
        }

        public static string EventTemplates
        {
            get { return ResourceManager.GetString("EventTemplates", resourceCulture); }
        }

        public static string EventTypeAgreement
        {
            get { return ResourceManager.GetString("EventTypeAgreement", resourceCulture); }
        }

        public static string EventTypeCollection
        {
            get { return ResourceManager.GetString("EventTypeCollection", resourceCulture); }
        }

        public static string EventTypeCourt
        {
            get { return ResourceManager.GetString("EventTypeCourt", resourceCulture); }
        }

        public static string EventTypeMeeting
        {
            get { return ResourceManager.GetString("EventTypeMeeting", resourceCulture); }
        }

        public static string EventTypePrescription
        {
            get { return ResourceManager.GetString("EventTypePrescription", resourceCulture); }
        }

        public static string EventTypeReminder
        {
            get { return ResourceManager.GetString("EventTypeReminder", resourceCulture); }
        }

        public static string EventTypeSettlement
        {
            get { return ResourceManager.GetString("EventTypeSettlement", resourceCulture); }
        }

        public static string ExcelTemplateClassTypeName
        {
            get { return ResourceManager.GetString("ExcelTemplateClassTypeName", resourceCulture); }
        }

        public static string ExpenseAccount
        {
            get { return ResourceManager.GetString("ExpenseAccount", resourceCulture); }
        }

        public static string ExpenseAccountDraft
        {
            get { return ResourceManager.GetString("ExpenseAccountDraft", resourceCulture); }
        }

        public static string ExpenseAccountPayment
        {
            get { return ResourceManager.GetString("ExpenseAccountPayment", resourceCulture); }
        }

        public static string ExternalMandateNoSupplierError
        {
            get { return ResourceManager.GetString("ExternalMandateNoSupplierError", resourceCulture); }
        }

        public static string Family
        {
            get { return ResourceManager.GetString("Family", resourceCulture); }
        }

        public static string FamilyMatterAdoption
        {
            get { return ResourceManager.GetString("FamilyMatterAdoption", resourceCulture); }
        }

        public static string FamilyMatterDivorce
        {
            get { return ResourceManager.GetString("FamilyMatterDivorce", resourceCulture); }
        }

        public static string FamilyMatterJudgementDate
        {
            get { return ResourceManager.GetString("FamilyMatterJudgementDate", resourceCulture); }
        }

        public static string FamilyMatterWeddingDate
        {
            get { return ResourceManager.GetString("FamilyMatterWeddingDate", resourceCulture); }
        }

        public static string FeeOperation
        {
            get { return ResourceManager.GetString("FeeOperation", resourceCulture); }
        }

        public static string FeeOperationAddition
        {
            get { return ResourceManager.GetString("FeeOperationAddition", resourceCulture); }
        }

        public static string FeeOperationFixed
        {
            get { return ResourceManager.GetString("FeeOperationFixed", resourceCulture); }
        }

        public static string FeeOperationMultiplication
        {
            get { return ResourceManager.GetString("FeeOperationMultiplication", resourceCulture); }
        }

        public static string FeeOperationPercent
        {
            get { return ResourceManager.GetString("FeeOperationPercent", resourceCulture); }
        }

        public static string FeeTypeName
        {
            get { return ResourceManager.GetString("FeeTypeName", resourceCulture); }
        }

        public static string FileTypeAudioExt
        {
            get { return ResourceManager.GetString("FileTypeAudioExt", resourceCulture); }
        }

        public static string FileTypeCSVExt
        {
            get { return ResourceManager.GetString("FileTypeCSVExt", resourceCulture); }
        }

        public static string FileTypeEmailExt
        {
            get { return ResourceManager.GetString("FileTypeEmailExt", resourceCulture); }
        }

        public static string FileTypeImageExt
        {
            get { return ResourceManager.GetString("FileTypeImageExt", resourceCulture); }
        }

        public static string FileTypePDFExt
        {
            get { return ResourceManager.GetString("FileTypePDFExt", resourceCulture); }
        }

        public static string FileTypePPTExt
        {
            get { return ResourceManager.GetString("FileTypePPTExt", resourceCulture); }
        }

        public static string FileTypeTextExt
        {
            get { return ResourceManager.GetString("FileTypeTextExt", resourceCulture); }
        }

        public static string FileTypeUrlExt
        {
            get { return ResourceManager.GetString("FileTypeUrlExt", resourceCulture); }
        }

        public static string FileTypeVideoExt
        {
            get { return ResourceManager.GetString("FileTypeVideoExt", resourceCulture); }
        }

        public static string FileTypeWebExt
        {
            get { return ResourceManager.GetString("FileTypeWebExt", resourceCulture); }
        }

        public static string FileTypeWordExt
        {
            get { return ResourceManager.GetString("FileTypeWordExt", resourceCulture); }
        }

        public static string FileTypeXLSExt
        {
            get { return ResourceManager.GetString("FileTypeXLSExt", resourceCulture); }
        }

        public static string FileTypeXMLExt
        {
            get { return ResourceManager.GetString("FileTypeXMLExt", resourceCulture); }
        }

        public static string FileTypeZipExt
        {
            get { return ResourceManager.GetString("FileTypeZipExt", resourceCulture); }
        }

        public static string FiledOn
        {
            get { return ResourceManager.GetString("FiledOn", resourceCulture); }
        }

        public static string FilterBillable
        {
            get { return ResourceManager.GetString("FilterBillable", resourceCulture); }
        }

        public static string FilterLocation
        {
            get { return ResourceManager.GetString("FilterLocation", resourceCulture); }
        }

        public static string FinancialTemplateTypeAccTransaction
        {
            get { return ResourceManager.GetString("FinancialTemplateTypeAccTransaction", resourceCulture); }
        }

        public static string FinancialTemplateTypeCheckPrint
        {
            get { return ResourceManager.GetString("FinancialTemplateTypeCheckPrint", resourceCulture); }
        }

        public static string FinancialTemplateTypeInvoice
        {
            get { return ResourceManager.GetString("FinancialTemplateTypeInvoice", resourceCulture); }
        }

        public static string FinancialTemplateTypeReceipt
        {
            get { return ResourceManager.GetString("FinancialTemplateTypeReceipt", resourceCulture); }
        }

        public static string FinancialTemplateTypeStatement
        {
            get { return ResourceManager.GetString("FinancialTemplateTypeStatement", resourceCulture); }
        }

        public static string FinancialTemplateTypeSupplierCredit
        {
            get { return ResourceManager.GetString("FinancialTemplateTypeSupplierCredit", resourceCulture); }
        }

        public static string FinancialTemplateTypeSupplierPurchase
        {
            get { return ResourceManager.GetString("FinancialTemplateTypeSupplierPurchase", resourceCulture); }
        }

        public static string FinancialYearEndFilter
        {
            get { return ResourceManager.GetString("FinancialYearEndFilter", resourceCulture); }
        }

        public static string FormClassTypeName
        {
            get { return ResourceManager.GetString("FormClassTypeName", resourceCulture); }
        }

        public static string FrequenciesBiweekly
        {
            get { return ResourceManager.GetString("FrequenciesBiweekly", resourceCulture); }
        }

        public static string FrequenciesDaily
        {
            get { return ResourceManager.GetString("FrequenciesDaily", resourceCulture); }
        }

        public static string FrequenciesMonthly
        {
            get { return ResourceManager.GetString("FrequenciesMonthly", resourceCulture); }
        }

        public static string FrequenciesQuarterly
        {
            get { return ResourceManager.GetString("FrequenciesQuarterly", resourceCulture); }
        }

        public static string FrequenciesSemiMonthly
        {
            get { return ResourceManager.GetString("FrequenciesSemiMonthly", resourceCulture); }
        }

        public static string FrequenciesSemiYearly
        {
            get { return ResourceManager.GetString("FrequenciesSemiYearly", resourceCulture); }
        }

        public static string FrequenciesYearly
        {
            get { return ResourceManager.GetString("FrequenciesYearly", resourceCulture); }
        }

        public static string FrequenciessWeekly
        {
            get { return ResourceManager.GetString("FrequenciessWeekly", resourceCulture); }
        }

        public static string FunctionsCollectionTitle
        {
            get { return ResourceManager.GetString("FunctionsCollectionTitle", resourceCulture); }
        }

        public static string GLConciliationClassTypeName
        {
            get { return ResourceManager.GetString("GLConciliationClassTypeName", resourceCulture); }
        }

        public static string GeneralLedgerClassTypeName
        {
            get { return ResourceManager.GetString("GeneralLedgerClassTypeName", resourceCulture); }
        }

        public static string GroupActorDesc
        {
            get { return ResourceManager.GetString("GroupActorDesc", resourceCulture); }
        }

        public static string GuideClassTypeName
        {
            get { return ResourceManager.GetString("GuideClassTypeName", resourceCulture); }
        }

        public static string HAGenericCreate
        {
            get { return ResourceManager.GetString("HAGenericCreate", resourceCulture); }
        }

        public static string HAGenericDelete
        {
            get { return ResourceManager.GetString("HAGenericDelete", resourceCulture); }
        }

        public static string HAGenericRead
        {
            get { return ResourceManager.GetString("HAGenericRead", resourceCulture); }
        }

        public static string HAGenericUpdate
        {
            get { return ResourceManager.GetString("HAGenericUpdate", resourceCulture); }
        }

        public static string HAJaltetroChangeFolder
        {
            get { return ResourceManager.GetString("HAJaltetroChangeFolder", resourceCulture); }
        }

        public static string HAJaltetroDocPermanentlyDeleted
        {
            get { return ResourceManager.GetString("HAJaltetroDocPermanentlyDeleted", resourceCulture); }
        }

        public static string HAJaltetroDocRecover
        {
            get { return ResourceManager.GetString("HAJaltetroDocRecover", resourceCulture); }
        }

        public static string HAJaltetroDocReplaced
        {
            get { return ResourceManager.GetString("HAJaltetroDocReplaced", resourceCulture); }
        }

        public static string HAJaltetroDocUploadNewVersion
        {
            get { return ResourceManager.GetString("HAJaltetroDocUploadNewVersion", resourceCulture); }
        }

        public static string HAJaltetroLock
        {
            get { return ResourceManager.GetString("HAJaltetroLock", resourceCulture); }
        }

        public static string HAJaltetroRename
        {
            get { return ResourceManager.GetString("HAJaltetroRename", resourceCulture); }
        }

        public static string HAJaltetroUnlock
        {
            get { return ResourceManager.GetString("HAJaltetroUnlock", resourceCulture); }
        }

        public static string HAUndifined
        {
            get { return ResourceManager.GetString("HAUndifined", resourceCulture); }
        }

        public static string HasConflictToValidateFilter
        {
            get { return ResourceManager.GetString("HasConflictToValidateFilter", resourceCulture); }
        }

        public static string HasGuideFilter
        {
            get { return ResourceManager.GetString("HasGuideFilter", resourceCulture); }
        }

        public static string IdCollectionTitle
        {
            get { return ResourceManager.GetString("IdCollectionTitle", resourceCulture); }
        }

        public static string IdNumberClassTypeName
        {
            get { return ResourceManager.GetString("IdNumberClassTypeName", resourceCulture); }
        }

        public static string IdNumberCollectionTitle
        {
            get { return ResourceManager.GetString("IdNumberCollectionTitle", resourceCulture); }
        }

        public static string IdentifierInUse
        {
            get { return ResourceManager.GetString("IdentifierInUse", resourceCulture); }
        }

        public static string IncorporatorClassTypeName
        {
            get { return ResourceManager.GetString("IncorporatorClassTypeName", resourceCulture); }
        }

        public static string InfoBureauClassTypeName
        {
            get { return ResourceManager.GetString("InfoBureauClassTypeName", resourceCulture); }
        }

        public static string InfoBureauObject
        {
            get { return ResourceManager.GetString("InfoBureauObject", resourceCulture); }
        }

        public static string InitEntityClientExpressionError
        {
            get { return ResourceManager.GetString("InitEntityClientExpressionError", resourceCulture); }
        }

        public static string InitEntityClientSequenceError
        {
            get { return ResourceManager.GetString("InitEntityClientSequenceError", resourceCulture); }
        }

        public static string InitEntityEmployeeActorError
        {
            get { return ResourceManager.GetString("InitEntityEmployeeActorError", resourceCulture); }
        }

        public static string InitEntityEmployeeError
        {
            get { return ResourceManager.GetString("InitEntityEmployeeError", resourceCulture); }
        }

        public static string InitEntityFinancialTemplatesError
        {
            get { return ResourceManager.GetString("InitEntityFinancialTemplatesError", resourceCulture); }
        }

        public static string InitEntityGLAccountsError
        {
            get { return ResourceManager.GetString("InitEntityGLAccountsError", resourceCulture); }
        }

        public static string InitEntityInvoiceExpressionError
        {
            get { return ResourceManager.GetString("InitEntityInvoiceExpressionError", resourceCulture); }
        }

        public static string InitEntityInvoiceSequenceError
        {
            get { return ResourceManager.GetString("InitEntityInvoiceSequenceError", resourceCulture); }
        }

        public static string InitEntityMatterExpressionError
        {
            get { return ResourceManager.GetString("InitEntityMatterExpressionError", resourceCulture); }
        }

        public static string InitEntityMatterSequenceError
        {
            get { return ResourceManager.GetString("InitEntityMatterSequenceError", resourceCulture); }
        }

        public static string InitEntityOfficeActorError
        {
            get { return ResourceManager.GetString("InitEntityOfficeActorError", resourceCulture); }
        }

        public static string InitEntityOfficeError
        {
            get { return ResourceManager.GetString("InitEntityOfficeError", resourceCulture); }
        }

        public static string InitEntitySystemAccountsError
        {
            get { return ResourceManager.GetString("InitEntitySystemAccountsError", resourceCulture); }
        }

        public static string InternationalAddressType
        {
            get { return ResourceManager.GetString("InternationalAddressType", resourceCulture); }
        }

        public static string IntervalsFilterTitle
        {
            get { return ResourceManager.GetString("IntervalsFilterTitle", resourceCulture); }
        }

        public static string IntervenorActorIsNotConfidentialWarning
        {
            get { return ResourceManager.GetString("IntervenorActorIsNotConfidentialWarning", resourceCulture); }
        }

        public static string IntervenorClassTypeName
        {
            get { return ResourceManager.GetString("IntervenorClassTypeName", resourceCulture); }
        }

        public static string IntervenorRelationClassTypeName
        {
            get { return ResourceManager.GetString("IntervenorRelationClassTypeName", resourceCulture); }
        }

        public static string IntervenorTypes
        {
            get { return ResourceManager.GetString("IntervenorTypes", resourceCulture); }
        }

        public static string InvalidLoginOrPassword
        {
            get { return ResourceManager.GetString("InvalidLoginOrPassword", resourceCulture); }
        }

        public static string InvoiceNumber
        {
            get { return ResourceManager.GetString("InvoiceNumber", resourceCulture); }
        }

        public static string JaltetroDocClassTypeName
        {
            get { return ResourceManager.GetString("JaltetroDocClassTypeName", resourceCulture); }
        }

        public static string JaltetroDocFilterGroup
        {
            get { return ResourceManager.GetString("JaltetroDocFilterGroup", resourceCulture); }
        }

        public static string JaltetroDocUploadStatus
        {
            get { return ResourceManager.GetString("JaltetroDocUploadStatus", resourceCulture); }
        }

        public static string JaltetroFolder
        {
            get { return ResourceManager.GetString("JaltetroFolder", resourceCulture); }
        }

        public static string JaltetroFolderClassTypeName
        {
            get { return ResourceManager.GetString("JaltetroFolderClassTypeName", resourceCulture); }
        }

        public static string JaltetroFolders
        {
            get { return ResourceManager.GetString("JaltetroFolders", resourceCulture); }
        }

        public static string LinkedGLAccountWrongType
        {
            get { return ResourceManager.GetString("LinkedGLAccountWrongType", resourceCulture); }
        }

        public static string LinkedToMatterFilter
        {
            get { return ResourceManager.GetString("LinkedToMatterFilter", resourceCulture); }
        }

        public static string LockedByTitle
        {
            get { return ResourceManager.GetString("LockedByTitle", resourceCulture); }
        }

        public static string MainTile
        {
            get { return ResourceManager.GetString("MainTile", resourceCulture); }
        }

        public static string MatterActiveDateRange
        {
            get { return ResourceManager.GetString("MatterActiveDateRange", resourceCulture); }
        }

        public static string MatterAssignee
        {
            get { return ResourceManager.GetString("MatterAssignee", resourceCulture); }
        }

        public static string MatterChinaWall
        {
            get { return ResourceManager.GetString("MatterChinaWall", resourceCulture); }
        }

        public static string MatterClassTypeName
        {
            get { return ResourceManager.GetString("MatterClassTypeName", resourceCulture); }
        }

        public static string MatterDeleteCannotDelete
        {
            get { return ResourceManager.GetString("MatterDeleteCannotDelete", resourceCulture); }
        }

        public static string MatterDeleteContainsActiveClientAssets
        {
            get { return ResourceManager.GetString("MatterDeleteContainsActiveClientAssets", resourceCulture); }
        }

        public static string MatterDeleteContainsActivities
        {
            get { return ResourceManager.GetString("MatterDeleteContainsActivities", resourceCulture); }
        }

        public static string MatterDeleteContainsAvailableDepositChecks
        {
            get { return ResourceManager.GetString("MatterDeleteContainsAvailableDepositChecks", resourceCulture); }
        }

        public static string MatterDeleteContainsChats
        {
            get { return ResourceManager.GetString("MatterDeleteContainsChats", resourceCulture); }
        }

        public static string MatterDeleteContainsClientAssets
        {
            get { return ResourceManager.GetString("MatterDeleteContainsClientAssets", resourceCulture); }
        }

        public static string MatterDeleteContainsDocuments
        {
            get { return ResourceManager.GetString("MatterDeleteContainsDocuments", resourceCulture); }
        }

        public static string MatterDeleteContainsExternalMandat
        {
            get { return ResourceManager.GetString("MatterDeleteContainsExternalMandat", resourceCulture); }
        }

        public static string MatterDeleteContainsFinancialData
        {
            get { return ResourceManager.GetString("MatterDeleteContainsFinancialData", resourceCulture); }
        }

        public static string MatterDeleteContainsOtherInstance
        {
            get { return ResourceManager.GetString("MatterDeleteContainsOtherInstance", resourceCulture); }
        }

        public static string MatterDeleteContainsPlanings
        {
            get { return ResourceManager.GetString("MatterDeleteContainsPlanings", resourceCulture); }
        }

        public static string MatterDeleteContainsPubllishedDocs
        {
            get { return ResourceManager.GetString("MatterDeleteContainsPubllishedDocs", resourceCulture); }
        }

        public static string MatterDeleteContainsRestorableDocuments
        {
            get { return ResourceManager.GetString("MatterDeleteContainsRestorableDocuments", resourceCulture); }
        }

        public static string MatterDeleteContainsSubMatter
        {
            get { return ResourceManager.GetString("MatterDeleteContainsSubMatter", resourceCulture); }
        }

        public static string MatterDeleteInvalidRights
        {
            get { return ResourceManager.GetString("MatterDeleteInvalidRights", resourceCulture); }
        }

        public static string MatterFilterGroup
        {
            get { return ResourceManager.GetString("MatterFilterGroup", resourceCulture); }
        }

        public static string MatterHardDeleteNotClosed
        {
            get { return ResourceManager.GetString("MatterHardDeleteNotClosed", resourceCulture); }
        }

        public static string MatterResponsible
        {
            get { return ResourceManager.GetString("MatterResponsible", resourceCulture); }
        }

        public static string MatterRoleAssistantClientResponsible
        {
            get { return ResourceManager.GetString("MatterRoleAssistantClientResponsible", resourceCulture); }
        }

        public static string MatterRoleAssistantMatterResponsible
        {
            get { return ResourceManager.GetString("MatterRoleAssistantMatterResponsible", resourceCulture); }
        }

        public static string MatterRoleClientResponsible
        {
            get { return ResourceManager.GetString("MatterRoleClientResponsible", resourceCulture); }
        }

        public static string MatterRoleMatterResponsible
        {
            get { return ResourceManager.GetString("MatterRoleMatterResponsible", resourceCulture); }
        }

        public static string MatterRoleSupplierResponsible
        {
            get { return ResourceManager.GetString("MatterRoleSupplierResponsible", resourceCulture); }
        }

        public static string MatterState
        {
            get { return ResourceManager.GetString("MatterState", resourceCulture); }
        }

        public static string MatterTypes
        {
            get { return ResourceManager.GetString("MatterTypes", resourceCulture); }
        }

        public static string MatterUnauthorisedAcces
        {
            get { return ResourceManager.GetString("MatterUnauthorisedAcces", resourceCulture); }
        }

        public static string MoralActorClassTypeName
        {
            get { return ResourceManager.GetString("MoralActorClassTypeName", resourceCulture); }
        }

        public static string MoralActorDesc
        {
            get { return ResourceManager.GetString("MoralActorDesc", resourceCulture); }
        }

        public static string MoralActorGroupClassTypeName
        {
            get { return ResourceManager.GetString("MoralActorGroupClassTypeName", resourceCulture); }
        }

        public static string MultiActivityEditError
        {
            get { return ResourceManager.GetString("MultiActivityEditError", resourceCulture); }
        }

        public static string MultiActivityEditTecWarning
        {
            get { return ResourceManager.GetString("MultiActivityEditTecWarning", resourceCulture); }
        }

        public static string MultiPaymentGLDescription
        {
            get { return ResourceManager.GetString("MultiPaymentGLDescription", resourceCulture); }
        }

        public static string MultiShareConversionEditorWarning
        {
            get { return ResourceManager.GetString("MultiShareConversionEditorWarning", resourceCulture); }
        }

        public static string MultiShareConversionTowardItemSectionName
        {
            get { return ResourceManager.GetString("MultiShareConversionTowardItemSectionName", resourceCulture); }
        }

        public static string MultiShareconversionCancellationDetailTxtFormat
        {
            get { return ResourceManager.GetString("MultiShareconversionCancellationDetailTxtFormat", resourceCulture); }
        }

        public static string NoAssetAccountToCashSystemAccountError
        {
            get { return ResourceManager.GetString("NoAssetAccountToCashSystemAccountError", resourceCulture); }
        }

        public static string NoCheck
        {
            get { return ResourceManager.GetString("NoCheck", resourceCulture); }
        }

        public static string NoLinkedGLAccountError
        {
            get { return ResourceManager.GetString("NoLinkedGLAccountError", resourceCulture); }
        }

        public static string NoPermissionToDoAction
        {
            get { return ResourceManager.GetString("NoPermissionToDoAction", resourceCulture); }
        }

        public static string NoReadAccessMsg
        {
            get { return ResourceManager.GetString("NoReadAccessMsg", resourceCulture); }
        }

        public static string NonJuridicalDaysName
        {
            get { return ResourceManager.GetString("NonJuridicalDaysName", resourceCulture); }
        }

        public static string NorthAmericanAddressType
        {
            get { return ResourceManager.GetString("NorthAmericanAddressType", resourceCulture); }
        }

        public static string NotPossibleAssociatePerson
        {
            get { return ResourceManager.GetString("NotPossibleAssociatePerson", resourceCulture); }
        }

        public static string NoteClassTypeName
        {
            get { return ResourceManager.GetString("NoteClassTypeName", resourceCulture); }
        }

        public static string NoteCollectionTitle
        {
            get { return ResourceManager.GetString("NoteCollectionTitle", resourceCulture); }
        }

        public static string NotificationErrorLevel
        {
            get { return ResourceManager.GetString("NotificationErrorLevel", resourceCulture); }
        }

        public static string NotificationInfoLevel
        {
            get { return ResourceManager.GetString("NotificationInfoLevel", resourceCulture); }
        }

        public static string NotificationWarningLevel
        {
            get { return ResourceManager.GetString("NotificationWarningLevel", resourceCulture); }
        }

        public static string Object
        {
            get { return ResourceManager.GetString("Object", resourceCulture); }
        }

        public static string OccurredOnFilter
        {
            get { return ResourceManager.GetString("OccurredOnFilter", resourceCulture); }
        }

        public static string OneOrManyEditablePartEmpty
        {
            get { return ResourceManager.GetString("OneOrManyEditablePartEmpty", resourceCulture); }
        }

        public static string OpenedAtFilter
        {
            get { return ResourceManager.GetString("OpenedAtFilter", resourceCulture); }
        }

        public static string OtherNameRelation
        {
            get { return ResourceManager.GetString("OtherNameRelation", resourceCulture); }
        }

        public static string PPA14daysError
        {
            get { return ResourceManager.GetString("PPA14daysError", resourceCulture); }
        }

        public static string PPAInvalidAmountConfig
        {
            get { return ResourceManager.GetString("PPAInvalidAmountConfig", resourceCulture); }
        }

        public static string PPAInvalidDateConfig
        {
            get { return ResourceManager.GetString("PPAInvalidDateConfig", resourceCulture); }
        }

        public static string PPAInvalidMatterConfig
        {
            get { return ResourceManager.GetString("PPAInvalidMatterConfig", resourceCulture); }
        }

        public static string Paid
        {
            get { return ResourceManager.GetString("Paid", resourceCulture); }
        }

        public static string PeriodicityClassTypeName
        {
            get { return ResourceManager.GetString("PeriodicityClassTypeName", resourceCulture); }
        }

        public static string PhoneClassTypeName
        {
            get { return ResourceManager.GetString("PhoneClassTypeName", resourceCulture); }
        }

        public static string PhoneCollectionTitle
        {
            get { return ResourceManager.GetString("PhoneCollectionTitle", resourceCulture); }
        }

        public static string PhysicalActorClassTypeName
        {
            get { return ResourceManager.GetString("PhysicalActorClassTypeName", resourceCulture); }
        }

        public static string PhysicalActorDesc
        {
            get { return ResourceManager.GetString("PhysicalActorDesc", resourceCulture); }
        }

        public static string ProfilesRequired
        {
            get { return ResourceManager.GetString("ProfilesRequired", resourceCulture); }
        }

        public static string PropertyCollectionTitle
        {
            get { return ResourceManager.GetString("PropertyCollectionTitle", resourceCulture); }
        }

        public static string QuebecStatutoryHolidays
        {
            get { return ResourceManager.GetString("QuebecStatutoryHolidays", resourceCulture); }
        }

        public static string RecognizedCaseworkersFilterText
        {
            get { return ResourceManager.GetString("RecognizedCaseworkersFilterText", resourceCulture); }
        }

        public static string ReferenceDescription
        {
            get { return ResourceManager.GetString("ReferenceDescription", resourceCulture); }
        }

        public static string ReferenceDescriptionDelimeter
        {
            get { return ResourceManager.GetString("ReferenceDescriptionDelimeter", resourceCulture); }
        }

        public static string ReferenceRolesFilterGroup
        {
            get { return ResourceManager.GetString("ReferenceRolesFilterGroup", resourceCulture); }
        }

        public static string RelationFoundInType
        {
            get { return ResourceManager.GetString("RelationFoundInType", resourceCulture); }
        }

        public static string ReportPersonalizedName
        {
            get { return ResourceManager.GetString("ReportPersonalizedName", resourceCulture); }
        }

        public static string ReportPersonalizedNameObligatory
        {
            get { return ResourceManager.GetString("ReportPersonalizedNameObligatory", resourceCulture); }
        }

        public static string ReportSystemName
        {
            get { return ResourceManager.GetString("ReportSystemName", resourceCulture); }
        }

        public static string Responsible
        {
            get { return ResourceManager.GetString("Responsible", resourceCulture); }
        }

        public static string SchemaUpdateNotAllowedExceptionMsg
        {
            get { return ResourceManager.GetString("SchemaUpdateNotAllowedExceptionMsg", resourceCulture); }
        }

        public static string SearchResultNoteActivity
        {
            get { return ResourceManager.GetString("SearchResultNoteActivity", resourceCulture); }
        }

        public static string SearchResultNoteMatter
        {
            get { return ResourceManager.GetString("SearchResultNoteMatter", resourceCulture); }
        }

        public static string SearchResultRefIntervenor
        {
            get { return ResourceManager.GetString("SearchResultRefIntervenor", resourceCulture); }
        }

        public static string SearchResultRefRelation
        {
            get { return ResourceManager.GetString("SearchResultRefRelation", resourceCulture); }
        }

        public static string SearchResultResultType
        {
            get { return ResourceManager.GetString("SearchResultResultType", resourceCulture); }
        }

        public static string ShareCategoryCanVote
        {
            get { return ResourceManager.GetString("ShareCategoryCanVote", resourceCulture); }
        }

        public static string ShareCategoryClassTypeName
        {
            get { return ResourceManager.GetString("ShareCategoryClassTypeName", resourceCulture); }
        }

        public static string ShareCategoryCompanyChargesSubjection
        {
            get { return ResourceManager.GetString("ShareCategoryCompanyChargesSubjection", resourceCulture); }
        }

        public static string ShareCategoryCompanyRedemptionRight
        {
            get { return ResourceManager.GetString("ShareCategoryCompanyRedemptionRight", resourceCulture); }
        }

        public static string ShareCategoryConversionRight
        {
            get { return ResourceManager.GetString("ShareCategoryConversionRight", resourceCulture); }
        }

        public static string ShareCategoryDiscretionary
        {
            get { return ResourceManager.GetString("ShareCategoryDiscretionary", resourceCulture); }
        }

        public static string ShareCategoryDividendDiscretionary
        {
            get { return ResourceManager.GetString("ShareCategoryDividendDiscretionary", resourceCulture); }
        }

        public static string ShareCategoryDividendRight
        {
            get { return ResourceManager.GetString("ShareCategoryDividendRight", resourceCulture); }
        }

        public static string ShareCategoryEndorsementSubjection
        {
            get { return ResourceManager.GetString("ShareCategoryEndorsementSubjection", resourceCulture); }
        }

        public static string ShareCategoryFixedRateAt
        {
            get { return ResourceManager.GetString("ShareCategoryFixedRateAt", resourceCulture); }
        }

        public static string ShareCategoryHasTransfertRestrictions
        {
            get { return ResourceManager.GetString("ShareCategoryHasTransfertRestrictions", resourceCulture); }
        }

        public static string ShareCategoryPreemptionRight
        {
            get { return ResourceManager.GetString("ShareCategoryPreemptionRight", resourceCulture); }
        }

        public static string ShareCategoryPurchaseRight
        {
            get { return ResourceManager.GetString("ShareCategoryPurchaseRight", resourceCulture); }
        }

        public static string ShareCategoryReimbursementRight
        {
            get { return ResourceManager.GetString("ShareCategoryReimbursementRight", resourceCulture); }
        }

        public static string ShareCategoryShareholderAgreementSubjection
        {
            get { return ResourceManager.GetString("ShareCategoryShareholderAgreementSubjection", resourceCulture); }
        }

        public static string ShareCategoryShareholderRedemptionRight
        {
            get { return ResourceManager.GetString("ShareCategoryShareholderRedemptionRight", resourceCulture); }
        }

        public static string ShareCategoryTypeOrdinary
        {
            get { return ResourceManager.GetString("ShareCategoryTypeOrdinary", resourceCulture); }
        }

        public static string ShareCategoryTypePrivileged
        {
            get { return ResourceManager.GetString("ShareCategoryTypePrivileged", resourceCulture); }
        }

        public static string ShareCategoryUnanimousShareholderAgreementSubjection
        {
            get { return ResourceManager.GetString("ShareCategoryUnanimousShareholderAgreementSubjection", resourceCulture); }
        }

        public static string ShareCategoryVariableRateAt
        {
            get { return ResourceManager.GetString("ShareCategoryVariableRateAt", resourceCulture); }
        }

        public static string ShareCategoryVetoRight
        {
            get { return ResourceManager.GetString("ShareCategoryVetoRight", resourceCulture); }
        }

        public static string ShareOperationsAllocation
        {
            get { return ResourceManager.GetString("ShareOperationsAllocation", resourceCulture); }
        }

        public static string ShareOperationsBalanceInitialization
        {
            get { return ResourceManager.GetString("ShareOperationsBalanceInitialization", resourceCulture); }
        }

        public static string ShareOperationsCallForPayment
        {
            get { return ResourceManager.GetString("ShareOperationsCallForPayment", resourceCulture); }
        }

        public static string ShareOperationsCancellation
        {
            get { return ResourceManager.GetString("ShareOperationsCancellation", resourceCulture); }
        }

        public static string ShareOperationsCapitalActionDecrease
        {
            get { return ResourceManager.GetString("ShareOperationsCapitalActionDecrease", resourceCulture); }
        }

        public static string ShareOperationsCapitalActionIncrease
        {
            get { return ResourceManager.GetString("ShareOperationsCapitalActionIncrease", resourceCulture); }
        }

        public static string ShareOperationsCertificateReplacement
        {
            get { return ResourceManager.GetString("ShareOperationsCertificateReplacement", resourceCulture); }
        }

        public static string ShareOperationsCertificateReplacementFromLoss
        {
            get { return ResourceManager.GetString("ShareOperationsCertificateReplacementFromLoss", resourceCulture); }
        }

        public static string ShareOperationsChangeRegisteredHolder
        {
            get { return ResourceManager.GetString("ShareOperationsChangeRegisteredHolder", resourceCulture); }
        }

        public static string ShareOperationsCompanyRedemption
        {
            get { return ResourceManager.GetString("ShareOperationsCompanyRedemption", resourceCulture); }
        }

        public static string ShareOperationsConsolidation
        {
            get { return ResourceManager.GetString("ShareOperationsConsolidation", resourceCulture); }
        }

        public static string ShareOperationsConversion
        {
            get { return ResourceManager.GetString("ShareOperationsConversion", resourceCulture); }
        }

        public static string ShareOperationsCrystallization
        {
            get { return ResourceManager.GetString("ShareOperationsCrystallization", resourceCulture); }
        }

        public static string ShareOperationsEmission
        {
            get { return ResourceManager.GetString("ShareOperationsEmission", resourceCulture); }
        }

        public static string ShareOperationsExchange
        {
            get { return ResourceManager.GetString("ShareOperationsExchange", resourceCulture); }
        }

        public static string ShareOperationsModification
        {
            get { return ResourceManager.GetString("ShareOperationsModification", resourceCulture); }
        }

        public static string ShareOperationsNote
        {
            get { return ResourceManager.GetString("ShareOperationsNote", resourceCulture); }
        }

        public static string ShareOperationsPurchase
        {
            get { return ResourceManager.GetString("ShareOperationsPurchase", resourceCulture); }
        }

        public static string ShareOperationsRedesignation
        {
            get { return ResourceManager.GetString("ShareOperationsRedesignation", resourceCulture); }
        }

        public static string ShareOperationsReverseSplit
        {
            get { return ResourceManager.GetString("ShareOperationsReverseSplit", resourceCulture); }
        }

        public static string ShareOperationsRolling
        {
            get { return ResourceManager.GetString("ShareOperationsRolling", resourceCulture); }
        }

        public static string ShareOperationsShareholderRedemption
        {
            get { return ResourceManager.GetString("ShareOperationsShareholderRedemption", resourceCulture); }
        }

        public static string ShareOperationsSplit
        {
            get { return ResourceManager.GetString("ShareOperationsSplit", resourceCulture); }
        }

        public static string ShareOperationsStockBalance
        {
            get { return ResourceManager.GetString("ShareOperationsStockBalance", resourceCulture); }
        }

        public static string ShareOperationsTransfert
        {
            get { return ResourceManager.GetString("ShareOperationsTransfert", resourceCulture); }
        }

        public static string ShareOperationsTransmission
        {
            get { return ResourceManager.GetString("ShareOperationsTransmission", resourceCulture); }
        }

        public static string ShareOperationsTreasuryBalance
        {
            get { return ResourceManager.GetString("ShareOperationsTreasuryBalance", resourceCulture); }
        }

        public static string ShareReportFrom
        {
            get { return ResourceManager.GetString("ShareReportFrom", resourceCulture); }
        }

        public static string ShareReportTo
        {
            get { return ResourceManager.GetString("ShareReportTo", resourceCulture); }
        }

        public static string ShareTransactionAssigneeMustBeSpecified
        {
            get { return ResourceManager.GetString("ShareTransactionAssigneeMustBeSpecified", resourceCulture); }
        }

        public static string ShareTransactionAssigneeMustNotBeSameAsTransferror
        {
            get { return ResourceManager.GetString("ShareTransactionAssigneeMustNotBeSameAsTransferror", resourceCulture); }
        }

        public static string ShareTransactionAssignees
        {
            get { return ResourceManager.GetString("ShareTransactionAssignees", resourceCulture); }
        }

        public static string ShareTransactionBalanceMustNotBeNegative
        {
            get { return ResourceManager.GetString("ShareTransactionBalanceMustNotBeNegative", resourceCulture); }
        }

        public static string ShareTransactionCurrentCertificates
        {
            get { return ResourceManager.GetString("ShareTransactionCurrentCertificates", resourceCulture); }
        }

        public static string ShareTransactionNewCertificateNumberWarning
        {
            get { return ResourceManager.GetString("ShareTransactionNewCertificateNumberWarning", resourceCulture); }
        }

        public static string ShareTransactionNewCertificates
        {
            get { return ResourceManager.GetString("ShareTransactionNewCertificates", resourceCulture); }
        }

        public static string ShareTransactionNewTransferNumberWarning
        {
            get { return ResourceManager.GetString("ShareTransactionNewTransferNumberWarning", resourceCulture); }
        }

        public static string ShareholderClassTypeName
        {
            get { return ResourceManager.GetString("ShareholderClassTypeName", resourceCulture); }
        }

        public static string ShareholderTitle
        {
            get { return ResourceManager.GetString("ShareholderTitle", resourceCulture); }
        }

        public static string SourceFilter
        {
            get { return ResourceManager.GetString("SourceFilter", resourceCulture); }
        }

        public static string StartDate
        {
            get { return ResourceManager.GetString("StartDate", resourceCulture); }
        }

        public static string StenographyClassTypeName
        {
            get { return ResourceManager.GetString("StenographyClassTypeName", resourceCulture); }
        }

        public static string StepAppOptimization
        {
            get { return ResourceManager.GetString("StepAppOptimization", resourceCulture); }
        }

        public static string Submitted
        {
            get { return ResourceManager.GetString("Submitted", resourceCulture); }
        }

        public static string SupplierBOClassTypeName
        {
            get { return ResourceManager.GetString("SupplierBOClassTypeName", resourceCulture); }
        }

        public static string SupplierObject
        {
            get { return ResourceManager.GetString("SupplierObject", resourceCulture); }
        }

        public static string SupplierTransactionClassTypeName
        {
            get { return ResourceManager.GetString("SupplierTransactionClassTypeName", resourceCulture); }
        }

        public static string System
        {
            get { return ResourceManager.GetString("System", resourceCulture); }
        }

        public static string Tarification
        {
            get { return ResourceManager.GetString("Tarification", resourceCulture); }
        }

        public static string TecDate
        {
            get { return ResourceManager.GetString("TecDate", resourceCulture); }
        }

        public static string TemplateValriRioClassTypeName
        {
            get { return ResourceManager.GetString("TemplateValriRioClassTypeName", resourceCulture); }
        }

        public static string ThirdPartyClassTypeName
        {
            get { return ResourceManager.GetString("ThirdPartyClassTypeName", resourceCulture); }
        }

        public static string TitleFilter
        {
            get { return ResourceManager.GetString("TitleFilter", resourceCulture); }
        }

        public static string TransFiscalYearEnd
        {
            get { return ResourceManager.GetString("TransFiscalYearEnd", resourceCulture); }
        }

        public static string TransactionFilterGroup
        {
            get { return ResourceManager.GetString("TransactionFilterGroup", resourceCulture); }
        }

        public static string TransactionModeCash
        {
            get { return ResourceManager.GetString("TransactionModeCash", resourceCulture); }
        }

        public static string TransactionModeCheck
        {
            get { return ResourceManager.GetString("TransactionModeCheck", resourceCulture); }
        }

        public static string TransactionModeCreditOther
        {
            get { return ResourceManager.GetString("TransactionModeCreditOther", resourceCulture); }
        }

        public static string TransactionModeDirectDeposit
        {
            get { return ResourceManager.GetString("TransactionModeDirectDeposit", resourceCulture); }
        }

        public static string TransactionModeInteract
        {
            get { return ResourceManager.GetString("TransactionModeInteract", resourceCulture); }
        }

        public static string TransactionModeLater
        {
            get { return ResourceManager.GetString("TransactionModeLater", resourceCulture); }
        }

        public static string TransactionModeMastercard
        {
            get { return ResourceManager.GetString("TransactionModeMastercard", resourceCulture); }
        }

        public static string TransactionModeTransfert
        {
            get { return ResourceManager.GetString("TransactionModeTransfert", resourceCulture); }
        }

        public static string TransactionModeTransfertTrust
        {
            get { return ResourceManager.GetString("TransactionModeTransfertTrust", resourceCulture); }
        }

        public static string TransactionModeVisa
        {
            get { return ResourceManager.GetString("TransactionModeVisa", resourceCulture); }
        }

        public static string TransactionTypeAPCredit
        {
            get { return ResourceManager.GetString("TransactionTypeAPCredit", resourceCulture); }
        }

        public static string TransactionTypeAPInterest
        {
            get { return ResourceManager.GetString("TransactionTypeAPInterest", resourceCulture); }
        }

        public static string TransactionTypeAPInvoice
        {
            get { return ResourceManager.GetString("TransactionTypeAPInvoice", resourceCulture); }
        }

        public static string TransactionTypeAPPPA
        {
            get { return ResourceManager.GetString("TransactionTypeAPPPA", resourceCulture); }
        }

        public static string TransactionTypeAPPayment
        {
            get { return ResourceManager.GetString("TransactionTypeAPPayment", resourceCulture); }
        }

        public static string TransactionTypeAPRefund
        {
            get { return ResourceManager.GetString("TransactionTypeAPRefund", resourceCulture); }
        }

        public static string TransactionTypeARCredit
        {
            get { return ResourceManager.GetString("TransactionTypeARCredit", resourceCulture); }
        }

        public static string TransactionTypeARExternalPayment
        {
            get { return ResourceManager.GetString("TransactionTypeARExternalPayment", resourceCulture); }
        }

        public static string TransactionTypeARInterest
        {
            get { return ResourceManager.GetString("TransactionTypeARInterest", resourceCulture); }
        }

        public static string TransactionTypeARInvoice
        {
            get { return ResourceManager.GetString("TransactionTypeARInvoice", resourceCulture); }
        }

        public static string TransactionTypeARInvoiceAccounting
        {
            get { return ResourceManager.GetString("TransactionTypeARInvoiceAccounting", resourceCulture); }
        }

        public static string TransactionTypeARPPA
        {
            get { return ResourceManager.GetString("TransactionTypeARPPA", resourceCulture); }
        }

        public static string TransactionTypeARPayment
        {
            get { return ResourceManager.GetString("TransactionTypeARPayment", resourceCulture); }
        }

        public static string TransactionTypeARProvision
        {
            get { return ResourceManager.GetString("TransactionTypeARProvision", resourceCulture); }
        }

        public static string TransactionTypeARRadiation
        {
            get { return ResourceManager.GetString("TransactionTypeARRadiation", resourceCulture); }
        }

        public static string TransactionTypeARRefund
        {
            get { return ResourceManager.GetString("TransactionTypeARRefund", resourceCulture); }
        }

        public static string TransactionTypeAdjustment
        {
            get { return ResourceManager.GetString("TransactionTypeAdjustment", resourceCulture); }
        }

        public static string TransactionTypeCancelWIP
        {
            get { return ResourceManager.GetString("TransactionTypeCancelWIP", resourceCulture); }
        }

        public static string TransactionTypeCheck
        {
            get { return ResourceManager.GetString("TransactionTypeCheck", resourceCulture); }
        }

        public static string TransactionTypeCredit
        {
            get { return ResourceManager.GetString("TransactionTypeCredit", resourceCulture); }
        }

        public static string TransactionTypeCreditAccounting
        {
            get { return ResourceManager.GetString("TransactionTypeCreditAccounting", resourceCulture); }
        }

        public static string TransactionTypeDeposit
        {
            get { return ResourceManager.GetString("TransactionTypeDeposit", resourceCulture); }
        }

        public static string TransactionTypeFakePayment
        {
            get { return ResourceManager.GetString("TransactionTypeFakePayment", resourceCulture); }
        }

        public static string TransactionTypeInterest
        {
            get { return ResourceManager.GetString("TransactionTypeInterest", resourceCulture); }
        }

        public static string TransactionTypeInvoice
        {
            get { return ResourceManager.GetString("TransactionTypeInvoice", resourceCulture); }
        }

        public static string TransactionTypeInvoiceAccounting
        {
            get { return ResourceManager.GetString("TransactionTypeInvoiceAccounting", resourceCulture); }
        }

        public static string TransactionTypeJournal
        {
            get { return ResourceManager.GetString("TransactionTypeJournal", resourceCulture); }
        }

        public static string TransactionTypeMultiPayment
        {
            get { return ResourceManager.GetString("TransactionTypeMultiPayment", resourceCulture); }
        }

        public static string TransactionTypeNSF
        {
            get { return ResourceManager.GetString("TransactionTypeNSF", resourceCulture); }
        }

        public static string TransactionTypeOpeningBalance
        {
            get { return ResourceManager.GetString("TransactionTypeOpeningBalance", resourceCulture); }
        }

        public static string TransactionTypePayment
        {
            get { return ResourceManager.GetString("TransactionTypePayment", resourceCulture); }
        }

        public static string TransactionTypeProvisionalInvoice
        {
            get { return ResourceManager.GetString("TransactionTypeProvisionalInvoice", resourceCulture); }
        }

        public static string TransactionTypeRefund
        {
            get { return ResourceManager.GetString("TransactionTypeRefund", resourceCulture); }
        }

        public static string TransactionTypeSupplierPurchase
        {
            get { return ResourceManager.GetString("TransactionTypeSupplierPurchase", resourceCulture); }
        }

        public static string TransactionTypeTaxRebate
        {
            get { return ResourceManager.GetString("TransactionTypeTaxRebate", resourceCulture); }
        }

        public static string TransactionTypeTrustAdvance
        {
            get { return ResourceManager.GetString("TransactionTypeTrustAdvance", resourceCulture); }
        }

        public static string TransactionTypeTrustDeposit
        {
            get { return ResourceManager.GetString("TransactionTypeTrustDeposit", resourceCulture); }
        }

        public static string TransactionTypeTrustWithdrawal
        {
            get { return ResourceManager.GetString("TransactionTypeTrustWithdrawal", resourceCulture); }
        }

        public static string TransactionTypeUndefined
        {
            get { return ResourceManager.GetString("TransactionTypeUndefined", resourceCulture); }
        }

        public static string TrustAccountTypeGeneral
        {
            get { return ResourceManager.GetString("TrustAccountTypeGeneral", resourceCulture); }
        }

        public static string TrustAccountTypeParticular
        {
            get { return ResourceManager.GetString("TrustAccountTypeParticular", resourceCulture); }
        }

        public static string TxtActive
        {
            get { return ResourceManager.GetString("TxtActive", resourceCulture); }
        }

        public static string TxtAdoptionDate
        {
            get { return ResourceManager.GetString("TxtAdoptionDate", resourceCulture); }
        }

        public static string TxtAgingMore_X
        {
            get { return ResourceManager.GetString("TxtAgingMore_X", resourceCulture); }
        }

        public static string TxtAging_X_to_Y
        {
            get { return ResourceManager.GetString("TxtAging_X_to_Y", resourceCulture); }
        }

        public static string TxtAnnual
        {
            get { return ResourceManager.GetString("TxtAnnual", resourceCulture); }
        }

        public static string TxtAppealAmount
        {
            get { return ResourceManager.GetString("TxtAppealAmount", resourceCulture); }
        }

        public static string TxtAppealDate
        {
            get { return ResourceManager.GetString("TxtAppealDate", resourceCulture); }
        }

        public static string TxtAttentionOf
        {
            get { return ResourceManager.GetString("TxtAttentionOf", resourceCulture); }
        }

        public static string TxtCancelled
        {
            get { return ResourceManager.GetString("TxtCancelled", resourceCulture); }
        }

        public static string TxtConfidential
        {
            get { return ResourceManager.GetString("TxtConfidential", resourceCulture); }
        }

        public static string TxtConfidentialActor
        {
            get { return ResourceManager.GetString("TxtConfidentialActor", resourceCulture); }
        }

        public static string TxtConfidentialAddress
        {
            get { return ResourceManager.GetString("TxtConfidentialAddress", resourceCulture); }
        }

        public static string TxtConfidentialEmail
        {
            get { return ResourceManager.GetString("TxtConfidentialEmail", resourceCulture); }
        }

        public static string TxtConfidentialPhone
        {
            get { return ResourceManager.GetString("TxtConfidentialPhone", resourceCulture); }
        }

        public static string TxtCourtNumber
        {
            get { return ResourceManager.GetString("TxtCourtNumber", resourceCulture); }
        }

        public static string TxtCreditLimitBlocked
        {
            get { return ResourceManager.GetString("TxtCreditLimitBlocked", resourceCulture); }
        }

        public static string TxtCreditLimitWarning
        {
            get { return ResourceManager.GetString("TxtCreditLimitWarning", resourceCulture); }
        }

        public static string TxtDaily
        {
            get { return ResourceManager.GetString("TxtDaily", resourceCulture); }
        }

        public static string TxtDeleteTransactionConfirm
        {
            get { return ResourceManager.GetString("TxtDeleteTransactionConfirm", resourceCulture); }
        }

        public static string TxtDeleted
        {
            get { return ResourceManager.GetString("TxtDeleted", resourceCulture); }
        }

        public static string TxtDepositCanceledPrefixe
        {
            get { return ResourceManager.GetString("TxtDepositCanceledPrefixe", resourceCulture); }
        }

        public static string TxtDepositedPrefixe
        {
            get { return ResourceManager.GetString("TxtDepositedPrefixe", resourceCulture); }
        }

        public static string TxtDivorceDate
        {
            get { return ResourceManager.GetString("TxtDivorceDate", resourceCulture); }
        }

        public static string TxtEventDate
        {
            get { return ResourceManager.GetString("TxtEventDate", resourceCulture); }
        }

        public static string TxtEventLocation
        {
            get { return ResourceManager.GetString("TxtEventLocation", resourceCulture); }
        }

        public static string TxtExternalPayment
        {
            get { return ResourceManager.GetString("TxtExternalPayment", resourceCulture); }
        }

        public static string TxtFailLock1
        {
            get { return ResourceManager.GetString("TxtFailLock1", resourceCulture); }
        }

        public static string TxtFailUnLock1
        {
            get { return ResourceManager.GetString("TxtFailUnLock1", resourceCulture); }
        }

        public static string TxtFirst
        {
            get { return ResourceManager.GetString("TxtFirst", resourceCulture); }
        }

        public static string TxtFourth
        {
            get { return ResourceManager.GetString("TxtFourth", resourceCulture); }
        }

        public static string TxtFromTo
        {
            get { return ResourceManager.GetString("TxtFromTo", resourceCulture); }
        }

        public static string TxtGLDescChargeNSF
        {
            get { return ResourceManager.GetString("TxtGLDescChargeNSF", resourceCulture); }
        }

        public static string TxtGLDescClientBadDept
        {
            get { return ResourceManager.GetString("TxtGLDescClientBadDept", resourceCulture); }
        }

        public static string TxtGLDescClientCredit
        {
            get { return ResourceManager.GetString("TxtGLDescClientCredit", resourceCulture); }
        }

        public static string TxtGLDescClientInterest
        {
            get { return ResourceManager.GetString("TxtGLDescClientInterest", resourceCulture); }
        }

        public static string TxtGLDescClientInvoice
        {
            get { return ResourceManager.GetString("TxtGLDescClientInvoice", resourceCulture); }
        }

        public static string TxtGLDescClientPay
        {
            get { return ResourceManager.GetString("TxtGLDescClientPay", resourceCulture); }
        }

        public static string TxtGLDescClientProvInvoice
        {
            get { return ResourceManager.GetString("TxtGLDescClientProvInvoice", resourceCulture); }
        }

        public static string TxtGLDescClientRadiation
        {
            get { return ResourceManager.GetString("TxtGLDescClientRadiation", resourceCulture); }
        }

        public static string TxtGLDescClientRefund
        {
            get { return ResourceManager.GetString("TxtGLDescClientRefund", resourceCulture); }
        }

        public static string TxtGLDescClientReverseBadDept
        {
            get { return ResourceManager.GetString("TxtGLDescClientReverseBadDept", resourceCulture); }
        }

        public static string TxtGLDescConcilCharge
        {
            get { return ResourceManager.GetString("TxtGLDescConcilCharge", resourceCulture); }
        }

        public static string TxtGLDescConcilInterest
        {
            get { return ResourceManager.GetString("TxtGLDescConcilInterest", resourceCulture); }
        }

        public static string TxtGLDescDeposit
        {
            get { return ResourceManager.GetString("TxtGLDescDeposit", resourceCulture); }
        }

        public static string TxtGLDescExpenseAccountPayment
        {
            get { return ResourceManager.GetString("TxtGLDescExpenseAccountPayment", resourceCulture); }
        }

        public static string TxtGLDescInvoiceAccounting
        {
            get { return ResourceManager.GetString("TxtGLDescInvoiceAccounting", resourceCulture); }
        }

        public static string TxtGLDescNSF
        {
            get { return ResourceManager.GetString("TxtGLDescNSF", resourceCulture); }
        }

        public static string TxtGLDescSupplierBuy
        {
            get { return ResourceManager.GetString("TxtGLDescSupplierBuy", resourceCulture); }
        }

        public static string TxtGLDescSupplierBuyPay
        {
            get { return ResourceManager.GetString("TxtGLDescSupplierBuyPay", resourceCulture); }
        }

        public static string TxtGLDescSupplierCredit
        {
            get { return ResourceManager.GetString("TxtGLDescSupplierCredit", resourceCulture); }
        }

        public static string TxtGLDescSupplierCreditRefund
        {
            get { return ResourceManager.GetString("TxtGLDescSupplierCreditRefund", resourceCulture); }
        }

        public static string TxtGLDescSupplierPay
        {
            get { return ResourceManager.GetString("TxtGLDescSupplierPay", resourceCulture); }
        }

        public static string TxtGLDescSupplierRefund
        {
            get { return ResourceManager.GetString("TxtGLDescSupplierRefund", resourceCulture); }
        }

        public static string TxtGLDescTrustWithdraw
        {
            get { return ResourceManager.GetString("TxtGLDescTrustWithdraw", resourceCulture); }
        }

        public static string TxtIdNumberDescriptor
        {
            get { return ResourceManager.GetString("TxtIdNumberDescriptor", resourceCulture); }
        }

        public static string TxtInactive
        {
            get { return ResourceManager.GetString("TxtInactive", resourceCulture); }
        }

        public static string TxtInvoiceTempNo
        {
            get { return ResourceManager.GetString("TxtInvoiceTempNo", resourceCulture); }
        }

        public static string TxtIsInvestigated
        {
            get { return ResourceManager.GetString("TxtIsInvestigated", resourceCulture); }
        }

        public static string TxtJudgmentChildSupportDate
        {
            get { return ResourceManager.GetString("TxtJudgmentChildSupportDate", resourceCulture); }
        }

        public static string TxtJuridiction
        {
            get { return ResourceManager.GetString("TxtJuridiction", resourceCulture); }
        }

        public static string TxtJuridiction2
        {
            get { return ResourceManager.GetString("TxtJuridiction2", resourceCulture); }
        }

        public static string TxtModified
        {
            get { return ResourceManager.GetString("TxtModified", resourceCulture); }
        }

        public static string TxtMonthly
        {
            get { return ResourceManager.GetString("TxtMonthly", resourceCulture); }
        }

        public static string TxtMsgFrom
        {
            get { return ResourceManager.GetString("TxtMsgFrom", resourceCulture); }
        }

        public static string TxtMsgTo
        {
            get { return ResourceManager.GetString("TxtMsgTo", resourceCulture); }
        }

        public static string TxtNo
        {
            get { return ResourceManager.GetString("TxtNo", resourceCulture); }
        }

        public static string TxtNoMatter
        {
            get { return ResourceManager.GetString("TxtNoMatter", resourceCulture); }
        }

        public static string TxtOther
        {
            get { return ResourceManager.GetString("TxtOther", resourceCulture); }
        }

        public static string TxtPJ
        {
            get { return ResourceManager.GetString("TxtPJ", resourceCulture); }
        }

        public static string TxtPPABatch
        {
            get { return ResourceManager.GetString("TxtPPABatch", resourceCulture); }
        }

        public static string TxtPPAGLDescription
        {
            get { return ResourceManager.GetString("TxtPPAGLDescription", resourceCulture); }
        }

        public static string TxtPPAGLNote
        {
            get { return ResourceManager.GetString("TxtPPAGLNote", resourceCulture); }
        }

        public static string TxtPPASubLedgerDescription
        {
            get { return ResourceManager.GetString("TxtPPASubLedgerDescription", resourceCulture); }
        }

        public static string TxtPrescriptionDate
        {
            get { return ResourceManager.GetString("TxtPrescriptionDate", resourceCulture); }
        }

        public static string TxtProfiles
        {
            get { return ResourceManager.GetString("TxtProfiles", resourceCulture); }
        }

        public static string TxtProvision
        {
            get { return ResourceManager.GetString("TxtProvision", resourceCulture); }
        }

        public static string TxtReceptionDate
        {
            get { return ResourceManager.GetString("TxtReceptionDate", resourceCulture); }
        }

        public static string TxtReverseOn
        {
            get { return ResourceManager.GetString("TxtReverseOn", resourceCulture); }
        }

        public static string TxtReverseTransactionConfirm
        {
            get { return ResourceManager.GetString("TxtReverseTransactionConfirm", resourceCulture); }
        }

        public static string TxtRiskOfLoss
        {
            get { return ResourceManager.GetString("TxtRiskOfLoss", resourceCulture); }
        }

        public static string TxtSPAGLDescription
        {
            get { return ResourceManager.GetString("TxtSPAGLDescription", resourceCulture); }
        }

        public static string TxtSPASubLedgerDescription
        {
            get { return ResourceManager.GetString("TxtSPASubLedgerDescription", resourceCulture); }
        }

        public static string TxtSecond
        {
            get { return ResourceManager.GetString("TxtSecond", resourceCulture); }
        }

        public static string TxtSettlementAmount
        {
            get { return ResourceManager.GetString("TxtSettlementAmount", resourceCulture); }
        }

        public static string TxtSignificationDate
        {
            get { return ResourceManager.GetString("TxtSignificationDate", resourceCulture); }
        }

        public static string TxtStatus
        {
            get { return ResourceManager.GetString("TxtStatus", resourceCulture); }
        }

        public static string TxtThird
        {
            get { return ResourceManager.GetString("TxtThird", resourceCulture); }
        }

        public static string TxtToMatter
        {
            get { return ResourceManager.GetString("TxtToMatter", resourceCulture); }
        }

        public static string TxtToMatters
        {
            get { return ResourceManager.GetString("TxtToMatters", resourceCulture); }
        }

        public static string TxtTransactionTypeFilter
        {
            get { return ResourceManager.GetString("TxtTransactionTypeFilter", resourceCulture); }
        }

        public static string TxtVoidInvoiceTrustUsed
        {
            get { return ResourceManager.GetString("TxtVoidInvoiceTrustUsed", resourceCulture); }
        }

        public static string TxtVoidInvoiceTrustWithdrawal
        {
            get { return ResourceManager.GetString("TxtVoidInvoiceTrustWithdrawal", resourceCulture); }
        }

        public static string TxtVoidJZConfirm
        {
            get { return ResourceManager.GetString("TxtVoidJZConfirm", resourceCulture); }
        }

        public static string TxtVoidLockedTaxTrans
        {
            get { return ResourceManager.GetString("TxtVoidLockedTaxTrans", resourceCulture); }
        }

        public static string TxtVoidPPAConfirm
        {
            get { return ResourceManager.GetString("TxtVoidPPAConfirm", resourceCulture); }
        }

        public static string TxtVoidSupplierDirectDeposit
        {
            get { return ResourceManager.GetString("TxtVoidSupplierDirectDeposit", resourceCulture); }
        }

        public static string TxtVoidTransactionConfirm
        {
            get { return ResourceManager.GetString("TxtVoidTransactionConfirm", resourceCulture); }
        }

        public static string TxtVoidTransactionWithActivitiesConfirm
        {
            get { return ResourceManager.GetString("TxtVoidTransactionWithActivitiesConfirm", resourceCulture); }
        }

        public static string TxtVoidWithdrawal
        {
            get { return ResourceManager.GetString("TxtVoidWithdrawal", resourceCulture); }
        }

        public static string TxtWeddingDate
        {
            get { return ResourceManager.GetString("TxtWeddingDate", resourceCulture); }
        }

        public static string TxtWeekly
        {
            get { return ResourceManager.GetString("TxtWeekly", resourceCulture); }
        }

        public static string TxtYes
        {
            get { return ResourceManager.GetString("TxtYes", resourceCulture); }
        }

        public static string TxtYesWithoutView
        {
            get { return ResourceManager.GetString("TxtYesWithoutView", resourceCulture); }
        }

        public static string Txt_BirthDate
        {
            get { return ResourceManager.GetString("Txt_BirthDate", resourceCulture); }
        }

        public static string Txt_CorpoConstLegalSystem
        {
            get { return ResourceManager.GetString("Txt_CorpoConstLegalSystem", resourceCulture); }
        }

        public static string Txt_CorpoConstitutionEnd
        {
            get { return ResourceManager.GetString("Txt_CorpoConstitutionEnd", resourceCulture); }
        }

        public static string Txt_CorpoConstitutionStart
        {
            get { return ResourceManager.GetString("Txt_CorpoConstitutionStart", resourceCulture); }
        }

        public static string Txt_CorpoCurrentLegalSystem
        {
            get { return ResourceManager.GetString("Txt_CorpoCurrentLegalSystem", resourceCulture); }
        }

        public static string Txt_CorpoFiscalYear
        {
            get { return ResourceManager.GetString("Txt_CorpoFiscalYear", resourceCulture); }
        }

        public static string Txt_CorpoLegalForm
        {
            get { return ResourceManager.GetString("Txt_CorpoLegalForm", resourceCulture); }
        }

        public static string Txt_CorpoNomberOfEmployees
        {
            get { return ResourceManager.GetString("Txt_CorpoNomberOfEmployees", resourceCulture); }
        }

        public static string Txt_CorpoPlaceOfIssue
        {
            get { return ResourceManager.GetString("Txt_CorpoPlaceOfIssue", resourceCulture); }
        }

        public static string Txt_DeceasedDate
        {
            get { return ResourceManager.GetString("Txt_DeceasedDate", resourceCulture); }
        }

        public static string UnLinkActorError
        {
            get { return ResourceManager.GetString("UnLinkActorError", resourceCulture); }
        }

        public static string UnableToSendAppointmentMail
        {
            get { return ResourceManager.GetString("UnableToSendAppointmentMail", resourceCulture); }
        }

        public static string UnkownUserToMakeAppointment
        {
            get { return ResourceManager.GetString("UnkownUserToMakeAppointment", resourceCulture); }
        }

        public static string UpdateNotificationMessageBody
        {
            get { return ResourceManager.GetString("UpdateNotificationMessageBody", resourceCulture); }
        }

        public static string UpdateNotificationMessageTitle
        {
            get { return ResourceManager.GetString("UpdateNotificationMessageTitle", resourceCulture); }
        }

        public static string UserLoginChangeAttemptsError
        {
            get { return ResourceManager.GetString("UserLoginChangeAttemptsError", resourceCulture); }
        }

        public static string UserLoginChangeAttemptsWarning
        {
            get { return ResourceManager.GetString("UserLoginChangeAttemptsWarning", resourceCulture); }
        }

        public static string UserLoginClassTypeName
        {
            get { return ResourceManager.GetString("UserLoginClassTypeName", resourceCulture); }
        }

        public static string UserLoginUserNameAlreadyUsed
        {
            get { return ResourceManager.GetString("UserLoginUserNameAlreadyUsed", resourceCulture); }
        }

        public static string UserName
        {
            get { return ResourceManager.GetString("UserName", resourceCulture); }
        }

        public static string UserNotMatched
        {
            get { return ResourceManager.GetString("UserNotMatched", resourceCulture); }
        }

        public static string UserUnauthorisedAcces
        {
            get { return ResourceManager.GetString("UserUnauthorisedAcces", resourceCulture); }
        }

        public static string VDRFormat
        {
            get { return ResourceManager.GetString("VDRFormat", resourceCulture); }
        }

        public static string ViewTypeCode
        {
            get { return ResourceManager.GetString("ViewTypeCode", resourceCulture); }
        }

        public static string ViewTypeDetail
        {
            get { return ResourceManager.GetString("ViewTypeDetail", resourceCulture); }
        }

        public static string ViewTypeEmploye
        {
            get { return ResourceManager.GetString("ViewTypeEmploye", resourceCulture); }
        }

        public static string ViewTypeEmployeCode
        {
            get { return ResourceManager.GetString("ViewTypeEmployeCode", resourceCulture); }
        }

        public static string ViewTypeEmployeMatter
        {
            get { return ResourceManager.GetString("ViewTypeEmployeMatter", resourceCulture); }
        }

        public static string VirtualMinuteBook
        {
            get { return ResourceManager.GetString("VirtualMinuteBook", resourceCulture); }
        }

        public static string WarnGeneralInvoiceSubMatter
        {
            get { return ResourceManager.GetString("WarnGeneralInvoiceSubMatter", resourceCulture); }
        }

        public static string WarnTimesheetFeeImpositionConflict
        {
            get { return ResourceManager.GetString("WarnTimesheetFeeImpositionConflict", resourceCulture); }
        }

        public static string WarningDeleteMultiPayment
        {
            get { return ResourceManager.GetString("WarningDeleteMultiPayment", resourceCulture); }
        }

        public static string WarningExternalMatterLinked
        {
            get { return ResourceManager.GetString("WarningExternalMatterLinked", resourceCulture); }
        }

        public static string WarningTransClosedPeriod
        {
            get { return ResourceManager.GetString("WarningTransClosedPeriod", resourceCulture); }
        }

        public static string YouMustSelectAnAppointment
        {
            get { return ResourceManager.GetString("YouMustSelectAnAppointment", resourceCulture); }
        }

        public static string ZippingFilesTxt
        {
            get { return ResourceManager.GetString("ZippingFilesTxt", resourceCulture); }
        }

        public static string txtBy_On_
        {
            get { return ResourceManager.GetString("txtBy_On_", resourceCulture); }
        }
    }
}
