namespace OBVATO.Core
{
    using OBVATO.Utilities;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    
    
    public enum AssigneeType
    {
        [LocalizableDescription("AssigneeTypeNoAssignee", typeof(CoreStrings))]
        NoAssignee = 0,
        
        [LocalizableDescription("AssigneeTypeCurrentUser", typeof(CoreStrings))]
        CurrentUser = 1,
        
        [LocalizableDescription("AssigneeTypeIntervenor", typeof(CoreStrings))]
        Intervenor = 2,
        
        [LocalizableDescription("AssigneeTypeSpecificActor", typeof(CoreStrings))]
        SpecificActor = 3,
        
        [LocalizableDescription("AssigneeTypeERDCollegue", typeof(CoreStrings))]
        ERDCollegue = 4,
        
        [LocalizableDescription("AssigneeTypeERCCollegue", typeof(CoreStrings))]
        ERCCollegue = 5,
    }
    
    public enum MultiChoiceType
    {
        Gender = 0,
        
        Title = 1,
        
        Language = 2,
        
        Text = 3,
        
        Classification = 4,
    }
    
    public enum ConflictStatusAttributes
    {
        ActorId = 0,
        MatterId = 1,
        State = 2,
    }
    
    public enum OpenMode
    {
        New = 0,
        ReadOnly = 1,
        ReadWrite = 2,
    }
    
    public enum ConflictOfInterestSource
    {
        [LocalizableDescription("ConflictInterestSourceIntervenor", typeof(CoreStrings))]
        MatterActor = 0,
        
        [LocalizableDescription("ConflictInterestSourceClient", typeof(CoreStrings))]
        Client = 1,
        
        [LocalizableDescription("ConflictInterestSourceMatterDesc", typeof(CoreStrings))]
        MatterDescription = 2,
        
        [LocalizableDescription("ConflictInterestSourceOtherName", typeof(CoreStrings))]
        CorpoOtherName = 3,
        
        // Other names callers give the same values.
        [LocalizableDescription("ConflictInterestSourceIntervenor", typeof(CoreStrings))]
        MatterOrActorContactRelated = MatterActor,
        
        [LocalizableDescription("ConflictInterestSourceClient", typeof(CoreStrings))]
        ClientRelated = Client,
    }
    
    public interface ICustomModule
    {
        bool Initialize(string storageKey, string multientityConfig, OBVATO.Core.DataObjects.Context context);
        
        void Deinitialize();
        
        void Refresh(OBVATO.Core.DataObjects.Context context);
    }
    
    public interface IGenericFilteredForm
    {
        string FiltersKey { get; set; }
        
        System.Collections.Generic.IList<OBVATO.Core.GenericFilterForm> Filters { get; set; }
        
        System.Collections.Generic.IList<OBVATO.Core.GenericFilterForm> DefaultFilters { get; set; }
        
        string GetFilterValue(string key);
        
        string[] GetKeywords();
    }
    
    public interface IExternalService
    {
        System.Tuple<bool, object> Execute(object caller, OBVATO.Core.DataObjects.Context context, params object[] parameters);
    }
    
    public interface IEventSubscription
    {
        EventSubscriptionToken Token { get; }
        
        bool ShouldPublish(IEvent ev);
        
        void Publish(IEvent ev);
    }
    
    public enum JaltetroDocVersionReportAttributes
    {
        FileTimestamp = 0,
        
        Comments = 1,
        
        UserLoginActorName = 2,
        
        FileName = 3,
        
        CreatedOn = 4,
    }
    
    public interface IRelationFinder<T>
    {
        System.Collections.Generic.IEnumerable<DataRelation> FindRelations(T source);
    }
    
    public interface IWebHookManager
    {
        void SendWebHook(string Url, object data, string secretKey, string entityKey);
    }
    
    public interface IBackgroundTaskQueue
    {
        void QueueBackgroundWorkItem(Action<System.Threading.CancellationToken> workItem);
    }

    public interface IApiKeyStore
    {
        string Get(string apiKeyName);
        void Add(string apiKeyName, string appKey);
        void Update(string apiKeyName, string appKey);
        void Delete(string apiKeyName);
        string StoreType { get; }
    }
    
    public enum StimulsoftRenderMethod
    {
        Default = 0,
        
        WPF = 1,
        
        CompiledReport = 2,
        
        Wpf = WPF,
    }
}

namespace OBVATO.Core.BusinessTools
{
    using OBVATO.Utilities;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    
    
    public interface ILedesFileCreator
    {
        OBVATO.Core.MetaData.LEDESParamsMetaData MatterTracker { get; set; }
        
        OBVATO.Core.MetaData.LEDESBureauMetaData OfficeTracker { get; set; }
        
        OBVATO.Core.DataObjects.ActivityCodeMapping Mapping { get; set; }
        
        System.IO.Stream ExportInvoice(System.IO.Stream stream, OBVATO.Core.DataObjects.ClientTransaction invoice);
        
        string GetFileExtension();
    }
    
    public enum EmployeeViewType
    {
        [LocalizableDescription("EmployeeViewTypeCurrent", typeof(CoreStrings))]
        CurrentUser = 0,
        
        [LocalizableDescription("EmployeeViewTypeTeam", typeof(CoreStrings))]
        Team = 1,
        
        [LocalizableDescription("EmployeeViewTypeInfoBureau", typeof(CoreStrings))]
        InfoBureau = 2,
        
        [LocalizableDescription("EmployeeViewTypeAll", typeof(CoreStrings))]
        All = 3,
        
        // Other names callers give the same values.
        [LocalizableDescription("EmployeeViewTypeTeam", typeof(CoreStrings))]
        MyGroup = Team,
        
        [LocalizableDescription("EmployeeViewTypeInfoBureau", typeof(CoreStrings))]
        Section = InfoBureau,
        
        [LocalizableDescription("EmployeeViewTypeAll", typeof(CoreStrings))]
        Office = All,
    }
    
    public enum UserLoginChangeAction
    {
        Password = 0,
        
        Username = 1,
    }
    
    public enum JaltetroDocViewType
    {
        Matter = 0,
        
        Activity = 1,
        
        Chat = 2,
        
        All = 3,
        
        Msg = 4,
        
        Person = 5,
    }
    
    public enum JaltetroDocSavingMethod
    {
        Undefined = 0,
        
        Replace = 1,
        
        Rename = 2,
        
        NewVersion = 3,
        
        LocalCopy = 4,
        
        Temporary = 5,

        // Methods the callers name that have no member above (values follow Temporary). Auto is the
        // default of an upload to the document service, which picks the method itself; with
        // AllowToExist (create) and AllowToRecover (recover) a document of the same name may stand
        // beside the new one: no conflict handling applies.
        Auto = 6,
        AllowToExist = 7,
        AllowToRecover = 8,

        // Other names that the Office add-ins give the saving methods: a new version of an
        // existing document (created when there is none), a copy beside it, an e-mail's content.
        CreateNewDocumentOrVersion = NewVersion,
        CreateNewVersion = NewVersion,
        CreateVersion = NewVersion,
        Checkin = NewVersion,
        ArchiveBeforeUpdate = NewVersion,
        ArchiveAndCopy = Rename,
        JaltetroContent = Rename,
    }
}

namespace OBVATO.Core.Corporate.DataObjects
{
    using OBVATO.Utilities;
    using System.ComponentModel;
    
    
    public enum AccountantRoles
    {
        [LocalizableDescription("AccountantRolesAccountant", typeof(CoreStrings))]
        Accountant = 0,
        
        [LocalizableDescription("AccountantRolesAuditor", typeof(CoreStrings))]
        Auditor = 1,
    }
    
    public enum DividendFixedRateTypes
    {
        [Description("%")]
        Percentage = 0,
        
        [Description("$")]
        Dollar = 1,
    }
    
    public enum ShareCategoryTypes
    {
        [LocalizableDescription("ShareCategoryTypeOrdinary", typeof(CoreStrings))]
        Ordinary = 0,
        
        [LocalizableDescription("ShareCategoryTypePrivileged", typeof(CoreStrings))]
        Privileged = 1,
    }
    
    public enum ShareOperations
    {
        [LocalizableDescription("ShareOperationsTreasuryBalance", typeof(CoreStrings))]
        TreasuryBalance = -1,
        
        [LocalizableDescription("ShareOperationsEmission", typeof(CoreStrings))]
        Emission = 0,
        
        [LocalizableDescription("ShareOperationsAllocation", typeof(CoreStrings))]
        Allocation = 1,
        
        [LocalizableDescription("ShareOperationsBalanceInitialization", typeof(CoreStrings))]
        BalanceInitialization = 2,
        
        [LocalizableDescription("ShareOperationsRolling", typeof(CoreStrings))]
        Rolling = 3,
        
        [LocalizableDescription("ShareOperationsCrystallization", typeof(CoreStrings))]
        Crystallization = 4,
        
        [LocalizableDescription("ShareOperationsTransfert", typeof(CoreStrings))]
        Transfert = 5,
        
        [LocalizableDescription("ShareOperationsTransmission", typeof(CoreStrings))]
        Transmission = 6,
        
        [LocalizableDescription("ShareOperationsChangeRegisteredHolder", typeof(CoreStrings))]
        ChangeRegisteredHolder = 7,
        
        [LocalizableDescription("ShareOperationsConversion", typeof(CoreStrings))]
        Conversion = 8,
        
        [LocalizableDescription("ShareOperationsExchange", typeof(CoreStrings))]
        Exchange = 9,
        
        [LocalizableDescription("ShareOperationsSplit", typeof(CoreStrings))]
        Split = 10,
        
        [LocalizableDescription("ShareOperationsReverseSplit", typeof(CoreStrings))]
        ReverseSplit = 11,
        
        [LocalizableDescription("ShareOperationsModification", typeof(CoreStrings))]
        Modification = 12,
        
        [LocalizableDescription("ShareOperationsRedesignation", typeof(CoreStrings))]
        Redesignation = 13,
        
        [LocalizableDescription("ShareOperationsPurchase", typeof(CoreStrings))]
        Purchase = 14,
        
        [LocalizableDescription("ShareOperationsShareholderRedemption", typeof(CoreStrings))]
        ShareholderRedemption = 15,
        
        [LocalizableDescription("ShareOperationsCompanyRedemption", typeof(CoreStrings))]
        CompanyRedemption = 16,
        
        [LocalizableDescription("ShareOperationsCancellation", typeof(CoreStrings))]
        Cancellation = 17,
        
        [LocalizableDescription("ShareOperationsStockBalance", typeof(CoreStrings))]
        StockBalance = 18,
        
        [LocalizableDescription("ShareOperationsConsolidation", typeof(CoreStrings))]
        Consolidation = 19,
        
        [LocalizableDescription("ShareOperationsNote", typeof(CoreStrings))]
        Note = 20,
        
        [LocalizableDescription("ShareOperationsCapitalActionIncrease", typeof(CoreStrings))]
        CapitalActionIncrease = 21,
        
        [LocalizableDescription("ShareOperationsCapitalActionDecrease", typeof(CoreStrings))]
        CapitalActionDecrease = 22,
        
        [LocalizableDescription("ShareOperationsCertificateReplacement", typeof(CoreStrings))]
        CertificateReplacement = 23,
        
        [LocalizableDescription("ShareOperationsCertificateReplacementFromLoss", typeof(CoreStrings))]
        CertificateReplacementFromLoss = 24,
        
        [LocalizableDescription("ShareOperationsCallForPayment", typeof(CoreStrings))]
        CallForPayment = 25,
        
        MultiConversionOperation = 26,
        
        CapitalRedesignation = 27,
        
        ChangeNominalValueOfSeries = 28,

        // Other names callers give the same operations (with the same label, whichever name ToString gives).
        [LocalizableDescription("ShareOperationsTransfert", typeof(CoreStrings))]
        Cession = Transfert,
        [LocalizableDescription("ShareOperationsCancellation", typeof(CoreStrings))]
        Annulation = Cancellation,
        [LocalizableDescription("ShareOperationsCertificateReplacement", typeof(CoreStrings))]
        Merging = CertificateReplacement,
    }
}

namespace OBVATO.Core.DataAccess
{
    using OBVATO.Core;
    using OBVATO.Core.DataObjects;
    using OBVATO.Core.Storage;
    using OBVATO.Utilities;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using Npgsql;
    using NpgsqlTypes;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data.Common;
    using System.IO;
    
    
    public interface IDataAccess
    {
        DbStorage Storage { get; }
        
        object ToAttribute(Enum attribute, object value);
        
        object FromAttribute(Enum attribute, object value);
    }
}

namespace OBVATO.Core.DataObjects
{
    using Ionic.Zip;
    using OBVATO.Core;
    using OBVATO.Core.DataAccess;
    using OBVATO.Core.Storage;
    using OBVATO.Utilities;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.IO;
    using System.Security.Cryptography;
    using System.Text.RegularExpressions;
    using System.Threading;
    
    
    public enum AccessTypeAttributes
    {
        Code = 0,
        
        Definition = 1,
        
        Description = 2,
        
        IsEnabled = 3,
        
        LimitAccessCreation = 4,
        
        LicensingId = 5,
    }
    
    public enum AccountAgingReportAttributes
    {
        ClientId = 0,
        
        ClientName = 1,
        
        ClientNumber = 2,
        
        ERCId = 3,
        
        ERCName = 4,
        
        ERDId = 5,
        
        ERDName = 6,
        
        MatterId = 7,
        
        MatterType = 8,
        
        MatterNumber = 9,
        
        MatterDescription = 10,
        
        MatterClassificationItemIds = 11,
        
        MatterClassificationDefIds = 12,
        
        ClientClassificationItemIds = 13,
        
        ClientClassificationDefIds = 14,
        
        ActorClassificationItemIds = 15,
        
        ActorClassificationDefIds = 16,
        
        Facturation = 17,
        
        ProvBadDebt = 18,
        
        Aging_0 = 19,
        
        Aging_1 = 20,
        
        Aging_2 = 21,
        
        Aging_3 = 22,
        
        Aging_4 = 23,
        
        Aging_5 = 24,
        
        Aging_6 = 25,
        
        Aging_7 = 26,
        
        Aging_8 = 27,
        
        Aging_9 = 28,
        
        AgingTotal = 29,
        
        LastInvoice = 30,
        
        LastPayment = 31,
        
        BalanceCount = 32,
        
        HasOpenCollection = 33,
        
        InfoBureauId = 34,
        
        InfoBureauIdentifiant = 35,
        
        TransactionId = 36,
        
        PayerId = 37,
        
        PayerName = 38,
    }
    
    public enum AccountAgingReportType
    {
        Matter = 0,
        
        Client = 1,
        
        ERC = 2,
        
        ERD = 3,
        
        Payer = 4,
        
        PayerMatter = 5,
        
        Report = 6,
        
        Detail = 7,
        
        PayerDetail = 8,
        
        // Another name callers give the same value.
        ERS = ERC,
    }
    
    public enum ActivityDefinitionAttributes
    {
        Code = 0,
        
        Description = 1,
        
        SystemId = 2,
        
        IsFacturable = 3,
        
        CanBeSynchWithOutlook = 4,
        
        CanBeSyncWithClientMail = 5,
        
        CanHaveLocation = 6,
        
        IsActive = 7,
        
        IsTaxable = 8,
        
        IsOutlay = 9,
        
        IsLegalFees = 10,
        
        ParentId = 11,
        
        Price = 12,
        
        FeeLevelId = 13,
        
        IsFlateRate = 14,
        
        Aggregate = 15,
        
        GLAccountId = 16,
        
        TaxGroupTypeId = 17,
        
        DefaultMinimumTime = 18,
        
        AppearOnFilterList = 19,
        
        CodeType = 20,
        
        Color = 21,
        
        NotifyByEmail = 22,
        
        IsExpense = 23,
        
        ExpenseGLAccountId = 24,
        
        // Column is_leaf (event 1.35): no other definition has it as its parent; the database keeps it.
        IsLeaf = 25,
    }
    
    public enum ActivityDefinitionReportAttributes
    {
        Code = 0,
        
        Description = 1,
        
        IsSystem = 2,
        
        IsActive = 3,
        
        IsFacturable = 4,
        
        Location = 5,
        
        IsOutlay = 6,
        
        CodeType = 7,
        
        IsLegalFees = 8,
        
        Syncable = 9,
        
        GLAccountNumber = 10,
        
        TaxName = 11,
        
        IsExpense = 12,
        
        ClassificationDefIds = 13,
        
        ClassificationItemIds = 14,
    }
    
    public enum ActivityAssigneeAttributes
    {
        ActivityId = 0,
        
        ActorId = 1,
    }
    
    public static class ActivityDefTypeSystemIds
    {
        
        public const int Agreement = 1;
        
        public const int Collection = 2;
        
        public const int Formation = 3;
        
        public const int Holiday = 4;
        
        public const int Illness = 5;
        
        public const int Office = 6;
        
        public const int Vacation = 7;
        
        public const int Adjustement = 8;
        
        public const int Court = 9;
        
        public const int Prescription = 10;
    }
    
    public enum ActivityReportAttributes
    {
        Description = 0,
        
        PlanningId = 1,
        
        MatterId = 2,
        
        TimeTableTemplateId = 3,
        
        DefinitionId = 4,
        
        DefinitionCode = 5,
        
        MatterNumber = 6,
        
        StartTime = 7,
        
        EndTime = 8,
        
        AllDay = 9,
        
        AssigneeActorIds = 10,
        
        ClassificationDefIds = 11,
        
        ClassificationItemIds = 12,
        
        IsCompleted = 13,
        
        IsImmutable = 14,
        
        IsOutlay = 15,
        
        IsLegalFee = 16,
        
        IsFacturable = 17,
        
        InvoiceId = 18,
        
        State = 19,
        
        PricingMode = 20,
        
        CodeColor = 21,
        
        InfoBureauId = 22,
        
        InfoBureauIdentifiant = 23,
        
        Note = 24,
        
        CodeType = 25,
        
        PlanningName = 26,
        
        MatterDescription = 27,
        
        MatterClientName = 28,
        
        MatterResponsibleName = 29,
        
        MatterClientResponsibleName = 30,
        
        MatterResponsibleId = 31,
        
        MatterClientResponsibleId = 32,
        
        AddressTxt = 33,
        
        AddressActorName = 34,
        
        IsSystem = 35,
        
        Debours = 36,
    }
    
    public enum ActivityTimeAttributes
    {
        ActivityId = 0,
        
        ActorId = 1,
        
        ElapsedTime = 2,
        
        OccurredOn = 3,
        
        FeeId = 4,
        
        FeeRate = 5,
        
        // Other names callers give the same values: the fee of a time entry, and the date its
        // time is billed for.
        Fee = FeeId,
        BillingDate = OccurredOn,
    }
    
    public enum ActorAttributes
    {
        Type = 0,
        
        Language = 1,
        
        FullName = 2,
        
        Tags = 3,

        // Other names callers give the same values.
        Name = FullName,
        ActorTypeId = Type,
        TypeId = Type,
        // In a list of attributes to load: the actor row's basic column is its name; its e-mail
        // addresses are not a column of the row (they load with the actor's emails), so the name
        // is read in their place.
        Basic = FullName,
        Email = FullName,
    }
    
    public enum ActorMatterReportAttributes
    {
        ActorId = 0,
        
        ActorName = 1,
        
        MatterId = 2,
        
        MatterNumber = 3,
        
        MatterIsRestricted = 4,
        
        RelationsIds = 5,
        
        RelationsClassItemIds = 6,
        
        RelationsClassDefIds = 7,
        
        RelationsType = 8,
        
        MatterStart = 9,
        
        MatterTypeRestrictionIds = 10,
        
        MatterState = 11,
        
        LastActivityDate = 12,
        
        ParentMatterId = 13,
        
        ParentMatterNumber = 14,
        
        InfoBureauId = 15,
        
        MatterEnd = 16,
    }
    
    public enum ActorReportAttributes
    {
        Name = 0,
    }
    
    public enum ActorType
    {
        [LocalizableDescription("PhysicalActorDesc", typeof(CoreStrings))]
        Physical = 0,
        
        [LocalizableDescription("MoralActorDesc", typeof(CoreStrings))]
        Moral = 1,
        
        [LocalizableDescription("GroupActorDesc", typeof(CoreStrings))]
        Group = 2,
        
        [LocalizableDescription("CourthouseActorDesc", typeof(CoreStrings))]
        Courthouse = 3,

        // An actor kept for an employee: hidden from the actor searches (BTActor.GetHiddenActorType).
        Employee = 4,
    }
    
    public enum AddressAttributes
    {
        CountryId = 0,
        
        ActorId = 1,
        
        Type = 2,
        
        Format = 3,
        
        AdditionalDeliveryInformation = 4,
        
        ParentId = 5,
        
        IsConfidential = 6,
    }
    
    public enum AddressChangeReportAttributes
    {
        Name = 0,
        
        From = 1,
        
        To = 2,
        
        Date = 3,
    }
    
    public enum AddressFormat
    {
        NorthAmerica = 0,
        
        International = 1,
    }
    
    public enum AddressReportAttributes
    {
        ActorId = 0,
        
        TypeId = 1,
        
        TypeName = 2,
        
        Address = 3,
        
        City = 4,
        
        Division = 5,
        
        Country = 6,
        
        PostalCode = 7,
        
        AdditionalDeliveryInformation = 8,
        
        StartDate = 9,
        
        EndDate = 10,
        
        Rank = 11,
        
        IsConfidential = 12,
        
        Format = 13,
    }
    
    public enum AdministratorReportAttributes
    {
        ActorId = 0,
        
        Name = 1,
        
        Address = 2,
        
        StartDate = 3,
        
        EndDate = 4,
        
        Position = 5,
    }
    
    public enum AggregateFunctions
    {
        Average = 0,
        
        Max = 1,
        
        Min = 2,
        
        Sum = 3,
        
        Count = 4,
    }
    
    public enum ARSummaryReportAttributes
    {
        MatterId = 0,
        
        Invoiced = 1,
        
        Payment = 2,
        
        Credit = 3,
        
        Other = 4,
        
        Radiation = 5,
        
        BadDeptProv = 6,
        
        TrustFee = 7,
        
        TrustSettlement = 8,
        
        LastInvoice = 9,
        
        LastPayment = 10,
    }
    
    public enum AccountAgingAggregateAttributes
    {
        Aging_0 = 0,
        
        Aging_1 = 1,
        
        Aging_2 = 2,
        
        Aging_3 = 3,
        
        Aging_4 = 4,
        
        Aging_5 = 5,
        
        Aging_6 = 6,
        
        Aging_7 = 7,
        
        Aging_8 = 8,
        
        Aging_9 = 9,
        
        AgingTotal = 10,
        
        ProvBadDebt = 11,
    }
    
    public enum AccountantAttributes
    {
        CorporationId = 0,
        
        AccountantFirmId = 1,
        
        Role = 2,
        
        ContactId = 3,
        
        AddressRefId = 4,
    }
    
    public enum ActivityAttributes
    {
        DefinitionId = 0,
        
        MatterId = 1,
        
        StartTime = 2,
        
        EndTime = 3,
        
        AllDay = 4,
        
        Location = 5,
        
        Description = 6,
        
        PlanningId = 7,
        
        PeriodicityId = 8,
        
        Amount = 9,
        
        Quantity = 10,
        
        UnitPrice = 11,
        
        CompletionStateId = 12,
        
        IsCompleted = 13,
        
        CompletedOn = 14,
        
        CompletedBy = 15,
        
        IsImmutable = 16,
        
        EventTemplateId = 17,
        
        InvoiceId = 18,
        
        SrcTransId = 19,
        
        ActivityStateId = 20,
        
        FixedFee = 21,
        
        TecDate = 22,
        
        ParentId = 23,
        
        AddressId = 24,
        
        AmountBeforeInvoice = 25,
        
        PricingModeSystemId = 26,
        
        ExpenseId = 27,
        
        ExpenseTotal = 28,

        // Other names callers give the same values.
        ActivityDefinitionId = DefinitionId,
        
        // Whether the activity is active (the activity screen toggles it); value after ExpenseTotal.
        IsActive = 29,
        
        // Left out of the copy when activities are imported; no column stores them.
        IsBilled = 30,
        IsExpense = 31,
        RealTime = 32,
        
        // Other names callers give the same values: the courthouse of an activity is its address,
        // the transaction it comes from its source transaction, its billing invoice its invoice,
        // and an activity with no time is an all-day one.
        CourtHouseId = AddressId,
        ClassIdTransaction = SrcTransId,
        // An activity made by an entry (a ledger transaction) is the one with a source
        // transaction: a copy of activities leaves it out, a copy of the work in progress only
        // keeps those without it.
        IsEntry = SrcTransId,
        BillingInvoiceID = InvoiceId,
        NoTime = AllDay,
    }
    
    public enum ActivityChronoAttributes
    {
        TimeEntryId = 0,
        
        Active = 1,
        
        TimeOffset = 2,
        
        LastActivation = 3,
        
        ActivityId = 4,

        // The names the appointment forms give: an open chrono is an active one, started at its last activation.
        IsOpened = Active,

        StartDate = LastActivation,
    }
    
    public enum ActivityCodeAttributes
    {
        Code = 0,
        
        Description = 1,
    }
    
    public enum ActivityCodeMappingAttributes
    {
        Name = 0,
        
        SystemId = 1,
        
        RelationType = 2,
    }
    
    public enum ActivityCodeMappingType
    {
        [LocalizableDescription("ActivityCodeMappingTypeMAITRE", typeof(CoreStrings))]
        MAITRE = 0,
        
        [LocalizableDescription("ActivityCodeMappingTypeLEDES", typeof(CoreStrings))]
        LEDES = 1,
        
        [LocalizableDescription("ActivityCodeMappingTypeCMPA", typeof(CoreStrings))]
        CMPA = 2,
        
        [LocalizableDescription("ActivityCodeMappingTypeEXT_OUTLAYS", typeof(CoreStrings))]
        EXT_OUTLAYS = 3,
        
        [LocalizableDescription("ActivityCodeMappingTypeBUSINESSCONNECT", typeof(CoreStrings))]
        BUSINESSCONNECT = 4,
        
        // Relation types the mapping screens name (values follow the last member).
        TimeEntry = 5,
        
        Invoice = 6,
        
        ActivityAdministration = 7,
        
        Statistics = 8,
        
        ActivityAnnualReport = 9,
        
        MultiToMulti = 10,
        
        Reverse = 11,
        
        ActivityTypeToActivityCode = 12,
    }
    
    public enum ActivityCodeMappingItemAttributes
    {
        ActivityCodeMappingId = 0,
        
        ActivityDefId = 1,
        
        TargetCode = 2,
        
        UseDefinitionDescription = 3,
    }
    
    public enum AdministratorAttributes
    {
        CorporationId = 0,
        
        ActorId = 1,
        
        PositionId = 2,
    }
    
    public enum AdministratorPositionAttributes
    {
        SystemId = 0,
    }
    
    public enum AgentAttributes
    {
        CorporationId = 0,
        
        AgentFirmId = 1,
        
        ContactId = 2,
        
        AddressRefId = 3,
    }
    
    public enum AlertAttributes
    {
        SystemId = 0,
        
        Title = 1,
        
        State = 2,
        
        Parameters = 3,
        
        // The name BTAlert gives the kind of alert (AlertType, AlertSystemId).
        Type = SystemId,
    }
    
    public enum AlertState
    {
        Queued = 0,
        
        OkNotificationSent = 1,
        
        ErrorNotificationSent = 2,
        
        // The names BTAlert gives the same states.
        UNKNOWN = Queued,
        OK = OkNotificationSent,
        ALERTED = ErrorNotificationSent,
    }
    
    public enum AlertSystemId
    {
        GED = 0,
    }
    
    public enum AllMatterRole
    {
        [LocalizableDescription("MatterRoleMatterResponsible", typeof(CoreStrings))]
        MatterResponsible = 0,
        
        [LocalizableDescription("MatterRoleAssistantMatterResponsible", typeof(CoreStrings))]
        AssistantMatterResponsible = 1,
        
        [LocalizableDescription("MatterRoleClientResponsible", typeof(CoreStrings))]
        ClientResponsible = 2,
        
        [LocalizableDescription("MatterRoleAssistantClientResponsible", typeof(CoreStrings))]
        AssistantClientResponsible = 3,
        
        [LocalizableDescription("EventTAssigneeCurrentEmployee", typeof(CoreStrings))]
        CurrentEmployee = 4,
        
        // Other names callers give the same values: the ERC is the client responsible, and the two
        // assignees of the credit limit activities are the ERC (Authorized) and, by default, the ERD.
        [LocalizableDescription("MatterRoleClientResponsible", typeof(CoreStrings))]
        ERC = ClientResponsible,
        
        [LocalizableDescription("MatterRoleClientResponsible", typeof(CoreStrings))]
        Authorized = ClientResponsible,
        
        [LocalizableDescription("MatterRoleMatterResponsible", typeof(CoreStrings))]
        NoRole = MatterResponsible,
    }
    
    public enum AppliedDetailAttributes
    {
        SourceId = 0,
        
        AppliedToId = 1,
        
        Amount = 2,
        
        Immutable = 3,
        
        SourceTransDate = 4,
        
        FeeAmount = 5,
        
        OutlayAmount = 6,
        
        Tax1Amount = 7,
        
        Tax2Amount = 8,
    }
    
    public enum AppliedDetailPayorAttributes
    {
        AppliedDetailId = 0,
        
        TransactionId = 1,
        
        ActorId = 2,
        
        Amount = 3,
    }
    
    public enum AssigneeActorReportAttributes
    {
        FullName = 0,
        
        NumberOfOccurences = 1,
        
        EmployeeId = 2,
    }
    
    public enum AttributionLogAttributes
    {
        MatterId = 0,
        
        ActorId = 1,
        
        AssignedOn = 2,
        
        AcceptedRefusedOn = 3,
        
        HasAccepted = 4,
        
        ClassificationItemTextIds = 5,
    }
    
    public enum AuditEntity
    {
        BusinessObjectHistory = 0,
        
        BusinessObjectLogging = 1,
        
        BusinessObjectLoggingDetail = 2,
    }
    
    public enum AuthorizedActorAttributes
    {
        TargetActorId = 0,
        
        LoginActorId = 1,
        
        IsExclusion = 2,
    }
    
    public enum AuthorizedMatterUserAttributes
    {
        MatterId = 0,
        
        ActorId = 1,
        
        IsExclusion = 2,
        
        IsUserDefined = 3,
    }
    
    public enum BankInfoAttributes
    {
        CorporationId = 0,
        
        BankId = 1,
        
        SucursalId = 2,
        
        ContactId = 3,
    }
    
    public enum BaseActorReportAttributes
    {
        Type = 0,
        
        Phones = 1,
        
        Addresses = 2,
        
        Ids = 3,
        
        Emails = 4,
    }
    
    public enum BaseEntity
    {
        Module = 0,
        
        Setting = 1,
        
        SchemaVersion = 2,
        
        UserSettings = 3,
        
        KeyValue = 4,
        
        SequenceDef = 5,
        
        Sequence = 6,
        
        NumberExpression = 7,
        
        EventHookDef = 8,
        
        // Another name callers give the same value.
        EventHook = EventHookDef,
    }
    
    public enum BaseReportAttributes
    {
        Keywords = 0,
        
        Properties = 1,
    }
    
    public enum BusinessEntity
    {
        Address = 0,
        
        NorthAmericaAddress = 1,
        
        InternationalAddress = 2,
        
        Country = 3,
        
        Division = 4,
        
        Phone = 5,
        
        Email = 6,
        
        Actor = 7,
        
        PhysicalActor = 8,
        
        MoralActor = 9,
        
        Contact = 10,
        
        Employee = 11,
        
        Note = 12,
        
        Currency = 13,
        
        IdNumberDescriptor = 14,
        
        IdNumber = 15,
        
        BusinessObjectPropertyDef = 16,
        
        BusinessObjectProperty = 17,
        
        Notification = 18,
        
        WebLinkStatus = 19,
        
        MetaData = 20,
        
        InfoBureau = 21,
        
        Colleague = 22,
        
        Stenography = 23,
        
        Fee = 24,
        
        FormItem = 25,
        
        Form = 26,
        
        FormItemLink = 27,
        
        FormDependency = 28,
        
        Chat = 29,
        
        ChatMessage = 30,
        
        ChatParticipant = 31,
        
        ChatRecipient = 32,
        
        RoleObjectLink = 33,
        
        DashboardItem = 34,
        
        DashboardItemLink = 35,
        
        ChatUserSetting = 36,
        
        Citizenship = 37,
        
        Guide = 38,
        
        FormGroup = 39,
        
        AuthorizedActor = 40,
        
        ExternalActor = 41,
        
        MatterForm = 42,
        
        MatterFormItemLink = 43,
        
        FormItemCondition = 44,
        
        // Another name callers give the same value.
        ACTOR = Actor,
    }
    
    public enum BusinessEntity2
    {
        IdNumberDescriptor = 0,
        
        ConflictStatus = 1,
        
        Form = 2,
    }
    
    public enum BusinessEntity3
    {
        PhysicalActorAttributes = 0,
    }
    
    public enum BusinessObjectHistoryAttributes
    {
        ObjectClassId = 0,
        
        ObjectId = 1,
        
        ActionId = 2,
        
        ActionTimestamp = 3,
        
        UserName = 4,
        
        Details = 5,
    }
    
    public enum BusinessObjectLoggingAttributes
    {
        ObjectClassId = 0,
        
        ObjectClassLabel = 1,
        
        ObjectId = 2,
        
        ObjectLabel = 3,
        
        ActionId = 4,
        
        ActionLabel = 5,
        
        ActionTimestamp = 6,
        
        UserName = 7,
        
        ParentObjectClassId = 8,
        
        ParentObjectClassLabel = 9,
        
        ParentObjectId = 10,
        
        ParentObjectLabel = 11,
    }
    
    public enum BusinessObjectLoggingDetailAttributes
    {
        BusinessObjectLoggingId = 0,
        
        ObjectClassId = 1,
        
        ObjectClassLabel = 2,
        
        ObjectId = 3,
        
        PropertyId = 4,
        
        PropertyName = 5,
        
        ActionId = 6,
        
        ActionLabel = 7,
        
        OldValue = 8,
        
        NewValue = 9,
    }
    
    public enum BusinessObjectPropertyAttributes
    {
        DefinitionId = 0,
        
        ObjectClassId = 1,
        
        ObjectId = 2,
        
        BoolValue = 3,
        
        IntegerValue = 4,
        
        DecimalValue = 5,
        
        TimestampValue = 6,
        
        TextValue = 7,
    }
    
    public enum BusinessObjectPropertyDefAttributes
    {
        SystemId = 0,
        
        ObjectClassId = 1,
        
        DescriptionId = 2,
        
        DataType = 3,
        
        CategoryId = 4,
        
        CanBeFiltered = 5,
    }
    
    public enum CalculatorEntities
    {
        InterestRate = 0,
    }
    
    public enum CertificateOperationAttributes
    {
        TransactionId = 0,
        
        CertificateId = 1,
        
        Quantity = 2,
    }
    
    public enum CertificateReportAttributes
    {
        EmissionDate = 0,
        
        EmissionDateLetter = 1,
        
        Operation = 2,
        
        ConsiderationPerShare = 3,
        
        TransfertNumber = 4,
        
        CorpoName = 5,
        
        AdminName = 6,
        
        CreditCategorie = 7,
        
        CreditName = 8,
        
        CreditCertificate = 9,
        
        CreditQte = 10,
        
        CreditSerie = 11,
        
        DebitName = 12,
        
        DebitCategorie = 13,
        
        OptTransfert = 14,
        
        OptConventionUnanime = 15,
        
        OptDroits = 16,
        
        OptSansValeur = 17,
        
        OptAvecValeur = 18,
        
        OptMntValeur = 19,
        
        OptLibere = 20,
        
        OptPasLibere = 21,
        
        Canceled = 22,
        
        TransfertNb = 23,
        
        TransfertTo = 24,
        
        TransfertCert = 25,
        
        TransfertCertSolde = 26,
        
        TransfertDate = 27,
        
        CancelDate = 28,
        
        CancelCause = 29,
        
        CancelCert = 30,
        
        NotFullyPaid = 31,
        
        OptEndorsement = 32,
        
        FirstSignerName = 33,
        
        SecondSignerName = 34,
    }
    
    public enum ChatAggregateAttributes
    {
        UnreadCountTotal = 0,
    }
    
    public enum ChatAttributes
    {
        MatterId = 0,
        
        StartedById = 1,
        
        ActivityId = 2,
        
        End = 3,
        
        TitleObject = 4,
    }
    
    public enum ChatMessageAttributes
    {
        ChatId = 0,
        
        FromId = 1,
        
        Content = 2,
    }
    
    public enum ChatParticipantAttributes
    {
        ChatId = 0,
        
        ActorId = 1,
    }
}

namespace OBVATO.Core.CourthouseSchedulesWebAccess
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://namespace.vendor.example/CourthouseSchedulesWebAccess/1/0", ConfigurationName="CourthouseSchedulesWebAccess.ICourthouseSchedulesWebAccess_1_0")]
    public interface ICourthouseSchedulesWebAccess_1_0
    {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.vendor.example/CourthouseSchedulesWebAccess/1/0/ICourthouseSchedulesWe" +
            "bAccess_1_0/GetSchedules", ReplyAction="http://namespace.vendor.example/CourthouseSchedulesWebAccess/1/0/ICourthouseSchedulesWe" +
            "bAccess_1_0/GetSchedulesResponse")]
        ScheduleList GetSchedules(string applicationID, System.Nullable<int> districtNumber, System.Nullable<int> courtNumber);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.vendor.example/CourthouseSchedulesWebAccess/1/0/ICourthouseSchedulesWe" +
            "bAccess_1_0/GetSchedules", ReplyAction="http://namespace.vendor.example/CourthouseSchedulesWebAccess/1/0/ICourthouseSchedulesWe" +
            "bAccess_1_0/GetSchedulesResponse")]
        System.Threading.Tasks.Task<ScheduleList> GetSchedulesAsync(string applicationID, System.Nullable<int> districtNumber, System.Nullable<int> courtNumber);
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="Status", Namespace="http://schemas.datacontract.org/2004/07/JCCourthouseSchedulesWebAccess")]
    public enum Status : int
    {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Success = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        AccessDenied = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Error = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        UnableToConnect = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        UNKNOWN = 4,
    }
}

namespace OBVATO.Core.CustomModule
{
    using OBVATO.Core.DataObjects;
    using System.ComponentModel;
    
    
    public enum CustomModuleEnvironment
    {
        All = 0,
        
        WebApi = 1,
        
        JobProcessor = 2,
    }
}
