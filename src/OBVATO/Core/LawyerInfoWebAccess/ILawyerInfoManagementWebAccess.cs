#pragma warning disable 1591

namespace OBVATO.Core.LawyerInfoWebAccess {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://namespace.fenmero.ca/JCLawyerInfoWebAccess", ConfigurationName="LawyerInfoWebAccess.ILawyerInfoManagementWebAccess")]
    public interface ILawyerInfoManagementWebAccess {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.fenmero.ca/JCLawyerInfoWebAccess/ILawyerInfoManagementWebAc" +
            "cess/GetAllLawyers", ReplyAction="http://namespace.fenmero.ca/JCLawyerInfoWebAccess/ILawyerInfoManagementWebA" +
            "ccess/GetAllLawyersResponse")]
        LawyerList GetAllLawyers(string applicationID, int offset, int limit, bool supportAllGenders);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.fenmero.ca/JCLawyerInfoWebAccess/ILawyerInfoManagementWebAc" +
            "cess/GetAllLawyers", ReplyAction="http://namespace.fenmero.ca/JCLawyerInfoWebAccess/ILawyerInfoManagementWebA" +
            "ccess/GetAllLawyersResponse")]
        System.Threading.Tasks.Task<LawyerList> GetAllLawyersAsync(string applicationID, int offset, int limit, bool supportAllGenders);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.fenmero.ca/JCLawyerInfoWebAccess/ILawyerInfoManagementWebAc" +
            "cess/SaveLawyers", ReplyAction="http://namespace.fenmero.ca/JCLawyerInfoWebAccess/ILawyerInfoManagementWebA" +
            "ccess/SaveLawyersResponse")]
        Status SaveLawyers(string applicationID, System.Collections.Generic.List<Lawyer> _lawyers);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.fenmero.ca/JCLawyerInfoWebAccess/ILawyerInfoManagementWebAc" +
            "cess/SaveLawyers", ReplyAction="http://namespace.fenmero.ca/JCLawyerInfoWebAccess/ILawyerInfoManagementWebA" +
            "ccess/SaveLawyersResponse")]
        System.Threading.Tasks.Task<Status> SaveLawyersAsync(string applicationID, System.Collections.Generic.List<Lawyer> _lawyers);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.fenmero.ca/JCLawyerInfoWebAccess/ILawyerInfoManagementWebAc" +
            "cess/DeleteLawyers", ReplyAction="http://namespace.fenmero.ca/JCLawyerInfoWebAccess/ILawyerInfoManagementWebA" +
            "ccess/DeleteLawyersResponse")]
        Status DeleteLawyers(string applicationID, System.Collections.Generic.List<int> deletedLawyerIds);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.fenmero.ca/JCLawyerInfoWebAccess/ILawyerInfoManagementWebAc" +
            "cess/DeleteLawyers", ReplyAction="http://namespace.fenmero.ca/JCLawyerInfoWebAccess/ILawyerInfoManagementWebA" +
            "ccess/DeleteLawyersResponse")]
        System.Threading.Tasks.Task<Status> DeleteLawyersAsync(string applicationID, System.Collections.Generic.List<int> deletedLawyerIds);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.fenmero.ca/JCLawyerInfoWebAccess/ILawyerInfoManagementWebAc" +
            "cess/StartUpdate", ReplyAction="http://namespace.fenmero.ca/JCLawyerInfoWebAccess/ILawyerInfoManagementWebA" +
            "ccess/StartUpdateResponse")]
        string StartUpdate(string applicationID, string localFileName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.fenmero.ca/JCLawyerInfoWebAccess/ILawyerInfoManagementWebAc" +
            "cess/StartUpdate", ReplyAction="http://namespace.fenmero.ca/JCLawyerInfoWebAccess/ILawyerInfoManagementWebA" +
            "ccess/StartUpdateResponse")]
        System.Threading.Tasks.Task<string> StartUpdateAsync(string applicationID, string localFileName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.fenmero.ca/JCLawyerInfoWebAccess/ILawyerInfoManagementWebAc" +
            "cess/FinishUpdate", ReplyAction="http://namespace.fenmero.ca/JCLawyerInfoWebAccess/ILawyerInfoManagementWebA" +
            "ccess/FinishUpdateResponse")]
        UpdateResult FinishUpdate(string applicationID, string url);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.fenmero.ca/JCLawyerInfoWebAccess/ILawyerInfoManagementWebAc" +
            "cess/FinishUpdate", ReplyAction="http://namespace.fenmero.ca/JCLawyerInfoWebAccess/ILawyerInfoManagementWebA" +
            "ccess/FinishUpdateResponse")]
        System.Threading.Tasks.Task<UpdateResult> FinishUpdateAsync(string applicationID, string url);
    }
}
#pragma warning restore 1591
