namespace OBVATO.Licensing.LoginManagementSvc {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://namespace.fenmero.ca/LoginManagement/1/0", ConfigurationName="LoginManagementSvc.ILoginManagement")]
    public interface ILoginManagement {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.fenmero.ca/LoginManagement/1/0/ILoginManagement/ChangePassword", ReplyAction="http://namespace.fenmero.ca/LoginManagement/1/0/ILoginManagement/ChangePasswordResponse")]
        bool ChangePassword(OBVATO.Licensing.LicensingSvc.DCAuthentification authentification, string newPassword);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.fenmero.ca/LoginManagement/1/0/ILoginManagement/ChangePassword", ReplyAction="http://namespace.fenmero.ca/LoginManagement/1/0/ILoginManagement/ChangePasswordResponse")]
        System.Threading.Tasks.Task<bool> ChangePasswordAsync(OBVATO.Licensing.LicensingSvc.DCAuthentification authentification, string newPassword);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.fenmero.ca/LoginManagement/1/0/ILoginManagement/RequestPassword", ReplyAction="http://namespace.fenmero.ca/LoginManagement/1/0/ILoginManagement/RequestPasswordResponse")]
        string RequestPassword(OBVATO.Licensing.LicensingSvc.DCAuthentification authentification);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.fenmero.ca/LoginManagement/1/0/ILoginManagement/RequestPassword", ReplyAction="http://namespace.fenmero.ca/LoginManagement/1/0/ILoginManagement/RequestPasswordResponse")]
        System.Threading.Tasks.Task<string> RequestPasswordAsync(OBVATO.Licensing.LicensingSvc.DCAuthentification authentification);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.fenmero.ca/LoginManagement/1/0/ILoginManagement/AddLogin", ReplyAction="http://namespace.fenmero.ca/LoginManagement/1/0/ILoginManagement/AddLoginResponse")]
        bool AddLogin(OBVATO.Licensing.LicensingSvc.DCAuthentification authentification, OBVATO.Licensing.LicensingSvc.DCAuthentification newLogin);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.fenmero.ca/LoginManagement/1/0/ILoginManagement/AddLogin", ReplyAction="http://namespace.fenmero.ca/LoginManagement/1/0/ILoginManagement/AddLoginResponse")]
        System.Threading.Tasks.Task<bool> AddLoginAsync(OBVATO.Licensing.LicensingSvc.DCAuthentification authentification, OBVATO.Licensing.LicensingSvc.DCAuthentification newLogin);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.fenmero.ca/LoginManagement/1/0/ILoginManagement/AddAccount", ReplyAction="http://namespace.fenmero.ca/LoginManagement/1/0/ILoginManagement/AddAccountResponse")]
        OBVATO.Licensing.LicensingSvc.DCAuthentification AddAccount(OBVATO.Licensing.LicensingSvc.DCAuthentification authentification, string email, string password);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.fenmero.ca/LoginManagement/1/0/ILoginManagement/AddAccount", ReplyAction="http://namespace.fenmero.ca/LoginManagement/1/0/ILoginManagement/AddAccountResponse")]
        System.Threading.Tasks.Task<OBVATO.Licensing.LicensingSvc.DCAuthentification> AddAccountAsync(OBVATO.Licensing.LicensingSvc.DCAuthentification authentification, string email, string password);
    }
}
