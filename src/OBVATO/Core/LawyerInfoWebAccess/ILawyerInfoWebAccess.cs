#pragma warning disable 1591

namespace OBVATO.Core.LawyerInfoWebAccess {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://namespace.fenmero.ca/LawyerInfoWebAccess/1/0", ConfigurationName="LawyerInfoWebAccess.ILawyerInfoWebAccess")]
    public interface ILawyerInfoWebAccess {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.fenmero.ca/LawyerInfoWebAccess/1/0/ILawyerInfoWebAccess/G" +
            "etLawyers", ReplyAction="http://namespace.fenmero.ca/LawyerInfoWebAccess/1/0/ILawyerInfoWebAccess/GetLawy" +
            "ersResponse")]
        LawyerList GetLawyers(
                    string applicationID, 
                    string searchString, 
                    System.Nullable<int> maxCount, 
                    bool supportAllGenders);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.fenmero.ca/LawyerInfoWebAccess/1/0/ILawyerInfoWebAccess/G" +
            "etLawyers", ReplyAction="http://namespace.fenmero.ca/LawyerInfoWebAccess/1/0/ILawyerInfoWebAccess/GetLawy" +
            "ersResponse")]
        System.Threading.Tasks.Task<LawyerList> GetLawyersAsync(
                    string applicationID, 
                    string searchString, 
                    System.Nullable<int> maxCount, 
                    bool supportAllGenders);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.fenmero.ca/LawyerInfoWebAccess/1/0/ILawyerInfoWebAccess/G" +
            "etLawyersByName", ReplyAction="http://namespace.fenmero.ca/LawyerInfoWebAccess/1/0/ILawyerInfoWebAccess/" +
            "GetLawyersByNameResponse")]
        LawyerList GetLawyersByName(string applicationID, string firstName, System.Nullable<int> section, System.Nullable<int> maxCount, bool supportAllGenders);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.fenmero.ca/LawyerInfoWebAccess/1/0/ILawyerInfoWebAccess/G" +
            "etLawyersByName", ReplyAction="http://namespace.fenmero.ca/LawyerInfoWebAccess/1/0/ILawyerInfoWebAccess/" +
            "GetLawyersByNameResponse")]
        System.Threading.Tasks.Task<LawyerList> GetLawyersByNameAsync(string applicationID, string firstName, System.Nullable<int> section, System.Nullable<int> maxCount, bool supportAllGenders);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.fenmero.ca/LawyerInfoWebAccess/1/0/ILawyerInfoWebAccess/G" +
            "etLawyersByEmail", ReplyAction="http://namespace.fenmero.ca/LawyerInfoWebAccess/1/0/ILawyerInfoWebAccess/" +
            "GetLawyersByEmailResponse")]
        LawyerList GetLawyersByEmail(string applicationID, string email, System.Nullable<int> maxCount, bool supportAllGenders);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.fenmero.ca/LawyerInfoWebAccess/1/0/ILawyerInfoWebAccess/G" +
            "etLawyersByEmail", ReplyAction="http://namespace.fenmero.ca/LawyerInfoWebAccess/1/0/ILawyerInfoWebAccess/" +
            "GetLawyersByEmailResponse")]
        System.Threading.Tasks.Task<LawyerList> GetLawyersByEmailAsync(string applicationID, string email, System.Nullable<int> maxCount, bool supportAllGenders);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.fenmero.ca/LawyerInfoWebAccess/1/0/ILawyerInfoWebAccess/G" +
            "etLawyersByID", ReplyAction="http://namespace.fenmero.ca/LawyerInfoWebAccess/1/0/ILawyerInfoWebAccess/Ge" +
            "tLawyersByIDResponse")]
        LawyerList GetLawyersByID(string applicationID, int id, System.Nullable<int> maxCount, bool supportAllGenders);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.fenmero.ca/LawyerInfoWebAccess/1/0/ILawyerInfoWebAccess/G" +
            "etLawyersByID", ReplyAction="http://namespace.fenmero.ca/LawyerInfoWebAccess/1/0/ILawyerInfoWebAccess/Ge" +
            "tLawyersByIDResponse")]
        System.Threading.Tasks.Task<LawyerList> GetLawyersByIDAsync(string applicationID, int id, System.Nullable<int> maxCount, bool supportAllGenders);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.fenmero.ca/LawyerInfoWebAccess/1/0/ILawyerInfoWebAccess/G" +
            "etLawyersBySequencialID", ReplyAction="http://namespace.fenmero.ca/LawyerInfoWebAccess/1/0/ILawyerInfoWebAcc" +
            "ess/GetLawyersBySequencialIDResponse")]
        LawyerList GetLawyersBySequencialID(string applicationID, int id, bool supportAllGenders);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.fenmero.ca/LawyerInfoWebAccess/1/0/ILawyerInfoWebAccess/G" +
            "etLawyersBySequencialID", ReplyAction="http://namespace.fenmero.ca/LawyerInfoWebAccess/1/0/ILawyerInfoWebAcc" +
            "ess/GetLawyersBySequencialIDResponse")]
        System.Threading.Tasks.Task<LawyerList> GetLawyersBySequencialIDAsync(string applicationID, int id, bool supportAllGenders);
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="Status", Namespace="http://schemas.datacontract.org/2004/07/LawyerInfoWebAccess")]
    public enum Status : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Success = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        MoreObjectAvailable = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        AccessDenied = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Error = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        UnableToConnect = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        UNKNOWN = 5,
    }
}
#pragma warning restore 1591
