using System;
using System.Threading.Tasks;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.BusinessTools;

namespace OBVATO.RENBEDOR
{
    public enum OntarioNameSearchTypes
    {
        [OBVATO.Utilities.LocalizableDescription("NUANSWithSummary", typeof(RENBEDORStrings))]
        NUANSWithSummary = 0,
        [OBVATO.Utilities.LocalizableDescription("NUANSWithoutSummary", typeof(RENBEDORStrings))]
        NUANSWithoutSummary = 1,
        [OBVATO.Utilities.LocalizableDescription("StaffAssisted", typeof(RENBEDORStrings))]
        StaffAssisted = 2,
        NUANS = NUANSWithoutSummary,
        NewNUANS = NUANSWithSummary
    }

    public enum ESCCRACPreSearchType
    {
        [OBVATO.Utilities.LocalizableDescription("PreSearchName", typeof(RENBEDORStrings))]
        Name = 0,
        [OBVATO.Utilities.LocalizableDescription("PreSearchNoCorpo", typeof(RENBEDORStrings))]
        CorpoNum = 1,
        [OBVATO.Utilities.LocalizableDescription("PreSearchStaffAssisted", typeof(RENBEDORStrings))]
        StaffAssisted = 2
    }

    public enum ESCIRMailingChoice
    {
        SameAsRegisteredOffice = 0,
        NotApplicable = 1,
        AddressAsSpecified = 2
    }

    public enum RENBEDOROrderStatus
    {
        Requested = 1,
        InProgress = 2,
        Invoiced = 4,
        Failed = 3,
        ListResult = 5,
        Deleted = 6,
        // Names of the service's states as the request refresh reads them.
        PENDING = Requested,
        COMPLETED = Invoiced,
        NOT_COMPLETE = Failed
    }
}

namespace OBVATO.RENBEDOR.RENBEDORSoap
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace = "urn:soap.eservicecorp.ca", ConfigurationName = "RENBEDORSoap.RENBEDOROrderManagement")]
    public interface RENBEDOROrderManagement
    {
        [System.ServiceModel.OperationContractAttribute(Action = "", ReplyAction = "*")]
        [System.ServiceModel.XmlSerializerFormat(Style = System.ServiceModel.OperationFormatStyle.Rpc, SupportFaults = true, Use = System.ServiceModel.OperationFormatUse.Encoded)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RENBEDORFile))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RENBEDORError))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RENBEDORValue))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RENBEDORGroup))]
        [return: System.ServiceModel.MessageParameterAttribute(Name = "processSearchOrderReturn")]
        RENBEDORResponse processSearchOrder(string username, string password, string family, string product, string subProduct, string jurisdiction, string subJurisdiction, string additionalInfo, RENBEDORSearchCriteria criteria, RENBEDORPreSearch psData, RENBEDORData parameters);

        [System.ServiceModel.OperationContractAttribute(Action = "", ReplyAction = "*")]
        [return: System.ServiceModel.MessageParameterAttribute(Name = "processSearchOrderReturn")]
        System.Threading.Tasks.Task<RENBEDORResponse> processSearchOrderAsync(string username, string password, string family, string product, string subProduct, string jurisdiction, string subJurisdiction, string additionalInfo, RENBEDORSearchCriteria criteria, RENBEDORPreSearch psData, RENBEDORData parameters);

        [System.ServiceModel.OperationContractAttribute(Action = "", ReplyAction = "*")]
        [System.ServiceModel.XmlSerializerFormat(Style = System.ServiceModel.OperationFormatStyle.Rpc, SupportFaults = true, Use = System.ServiceModel.OperationFormatUse.Encoded)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RENBEDORFile))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RENBEDORError))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RENBEDORValue))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RENBEDORGroup))]
        [return: System.ServiceModel.MessageParameterAttribute(Name = "processSearchOrderSelectionReturn")]
        RENBEDORResponse processSearchOrderSelection(string username, string password, string orderNumber, int index);

        [System.ServiceModel.OperationContractAttribute(Action = "", ReplyAction = "*")]
        [return: System.ServiceModel.MessageParameterAttribute(Name = "processSearchOrderSelectionReturn")]
        System.Threading.Tasks.Task<RENBEDORResponse> processSearchOrderSelectionAsync(string username, string password, string orderNumber, int index);

        [System.ServiceModel.OperationContractAttribute(Action = "", ReplyAction = "*")]
        [System.ServiceModel.XmlSerializerFormat(Style = System.ServiceModel.OperationFormatStyle.Rpc, SupportFaults = true, Use = System.ServiceModel.OperationFormatUse.Encoded)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RENBEDORFile))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RENBEDORError))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RENBEDORValue))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RENBEDORGroup))]
        [return: System.ServiceModel.MessageParameterAttribute(Name = "processPreSearchOrderReturn")]
        ESCPSResponse processPreSearchOrder(string username, string password, int presearchType, RENBEDORSearchCriteria criteria, RENBEDORData parameters);

        [System.ServiceModel.OperationContractAttribute(Action = "", ReplyAction = "*")]
        [return: System.ServiceModel.MessageParameterAttribute(Name = "processPreSearchOrderReturn")]
        System.Threading.Tasks.Task<ESCPSResponse> processPreSearchOrderAsync(string username, string password, int presearchType, RENBEDORSearchCriteria criteria, RENBEDORData parameters);

        [System.ServiceModel.OperationContractAttribute(Action = "", ReplyAction = "*")]
        [System.ServiceModel.XmlSerializerFormat(Style = System.ServiceModel.OperationFormatStyle.Rpc, SupportFaults = true, Use = System.ServiceModel.OperationFormatUse.Encoded)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RENBEDORFile))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RENBEDORError))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RENBEDORValue))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RENBEDORGroup))]
        [return: System.ServiceModel.MessageParameterAttribute(Name = "processAutoPreSearchOrderReturn")]
        ESCPSResponse processAutoPreSearchOrder(string username, string password, int presearchType, RENBEDORSearchCriteria criteria, RENBEDORData parameters, RENBEDORProduct renbedorProduct);

        [System.ServiceModel.OperationContractAttribute(Action = "", ReplyAction = "*")]
        [return: System.ServiceModel.MessageParameterAttribute(Name = "processAutoPreSearchOrderReturn")]
        System.Threading.Tasks.Task<ESCPSResponse> processAutoPreSearchOrderAsync(string username, string password, int presearchType, RENBEDORSearchCriteria criteria, RENBEDORData parameters, RENBEDORProduct renbedorProduct);

        [System.ServiceModel.OperationContractAttribute(Action = "", ReplyAction = "*")]
        [System.ServiceModel.XmlSerializerFormat(Style = System.ServiceModel.OperationFormatStyle.Rpc, SupportFaults = true, Use = System.ServiceModel.OperationFormatUse.Encoded)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RENBEDORFile))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RENBEDORError))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RENBEDORValue))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RENBEDORGroup))]
        [return: System.ServiceModel.MessageParameterAttribute(Name = "processRegistrationOrderReturn")]
        RENBEDORResponse processRegistrationOrder(string username, string password, string family, string product, string jurisdiction, RENBEDORPreSearch psData, RENBEDORData parameters);

        [System.ServiceModel.OperationContractAttribute(Action = "", ReplyAction = "*")]
        [return: System.ServiceModel.MessageParameterAttribute(Name = "processRegistrationOrderReturn")]
        System.Threading.Tasks.Task<RENBEDORResponse> processRegistrationOrderAsync(string username, string password, string family, string product, string jurisdiction, RENBEDORPreSearch psData, RENBEDORData parameters);

        [System.ServiceModel.OperationContractAttribute(Action = "", ReplyAction = "*")]
        [System.ServiceModel.XmlSerializerFormat(Style = System.ServiceModel.OperationFormatStyle.Rpc, SupportFaults = true, Use = System.ServiceModel.OperationFormatUse.Encoded)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RENBEDORFile))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RENBEDORError))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RENBEDORValue))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RENBEDORGroup))]
        [return: System.ServiceModel.MessageParameterAttribute(Name = "checkStatusAndGetResultReturn")]
        RENBEDORResponse checkStatusAndGetResult(string username, string password, string orderNumber, RENBEDORData parameters);

        [System.ServiceModel.OperationContractAttribute(Action = "", ReplyAction = "*")]
        [return: System.ServiceModel.MessageParameterAttribute(Name = "checkStatusAndGetResultReturn")]
        System.Threading.Tasks.Task<RENBEDORResponse> checkStatusAndGetResultAsync(string username, string password, string orderNumber, RENBEDORData parameters);

        [System.ServiceModel.OperationContractAttribute(Action = "", ReplyAction = "*")]
        [System.ServiceModel.XmlSerializerFormat(Style = System.ServiceModel.OperationFormatStyle.Rpc, SupportFaults = true, Use = System.ServiceModel.OperationFormatUse.Encoded)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RENBEDORFile))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RENBEDORError))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RENBEDORValue))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RENBEDORGroup))]
        [return: System.ServiceModel.MessageParameterAttribute(Name = "orderSearchReturn")]
        RENBEDORResponse orderSearch(string username, string password, string family, string product, string subProduct, string jurisdiction, string subJurisdiction, string additionalInfo, RENBEDORSearchCriteria criteria, RENBEDORData parameters);

        [System.ServiceModel.OperationContractAttribute(Action = "", ReplyAction = "*")]
        [return: System.ServiceModel.MessageParameterAttribute(Name = "orderSearchReturn")]
        System.Threading.Tasks.Task<RENBEDORResponse> orderSearchAsync(string username, string password, string family, string product, string subProduct, string jurisdiction, string subJurisdiction, string additionalInfo, RENBEDORSearchCriteria criteria, RENBEDORData parameters);

        [System.ServiceModel.OperationContractAttribute(Action = "", ReplyAction = "*")]
        [System.ServiceModel.XmlSerializerFormat(Style = System.ServiceModel.OperationFormatStyle.Rpc, SupportFaults = true, Use = System.ServiceModel.OperationFormatUse.Encoded)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RENBEDORFile))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RENBEDORError))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RENBEDORValue))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RENBEDORGroup))]
        [return: System.ServiceModel.MessageParameterAttribute(Name = "getResultsReturn")]
        RENBEDORResponse getResults(string username, string password, string orderNumber);

        [System.ServiceModel.OperationContractAttribute(Action = "", ReplyAction = "*")]
        [return: System.ServiceModel.MessageParameterAttribute(Name = "getResultsReturn")]
        System.Threading.Tasks.Task<RENBEDORResponse> getResultsAsync(string username, string password, string orderNumber);

        [System.ServiceModel.OperationContractAttribute(Action = "", ReplyAction = "*")]
        [System.ServiceModel.XmlSerializerFormat(Style = System.ServiceModel.OperationFormatStyle.Rpc, SupportFaults = true, Use = System.ServiceModel.OperationFormatUse.Encoded)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RENBEDORFile))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RENBEDORError))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RENBEDORValue))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RENBEDORGroup))]
        [return: System.ServiceModel.MessageParameterAttribute(Name = "getResultFilesReturn")]
        RENBEDORFile[] getResultFiles(string username, string password, string orderNumber);

        [System.ServiceModel.OperationContractAttribute(Action = "", ReplyAction = "*")]
        [return: System.ServiceModel.MessageParameterAttribute(Name = "getResultFilesReturn")]
        System.Threading.Tasks.Task<RENBEDORFile[]> getResultFilesAsync(string username, string password, string orderNumber);

        [System.ServiceModel.OperationContractAttribute(Action = "", ReplyAction = "*")]
        [System.ServiceModel.XmlSerializerFormat(Style = System.ServiceModel.OperationFormatStyle.Rpc, SupportFaults = true, Use = System.ServiceModel.OperationFormatUse.Encoded)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RENBEDORFile))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RENBEDORError))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RENBEDORValue))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RENBEDORGroup))]
        [return: System.ServiceModel.MessageParameterAttribute(Name = "validateUserReturn")]
        RENBEDORSimpleResponse validateUser(string username, string password, RENBEDORData parameters);

        [System.ServiceModel.OperationContractAttribute(Action = "", ReplyAction = "*")]
        [return: System.ServiceModel.MessageParameterAttribute(Name = "validateUserReturn")]
        System.Threading.Tasks.Task<RENBEDORSimpleResponse> validateUserAsync(string username, string password, RENBEDORData parameters);
    }
}
