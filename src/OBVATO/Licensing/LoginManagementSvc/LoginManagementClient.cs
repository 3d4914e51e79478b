#pragma warning disable 1591

namespace OBVATO.Licensing.LoginManagementSvc {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class LoginManagementClient : System.ServiceModel.ClientBase<ILoginManagement>, ILoginManagement {
        
        public LoginManagementClient() {
        }
        
        public LoginManagementClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public LoginManagementClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public LoginManagementClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public LoginManagementClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public bool ChangePassword(OBVATO.Licensing.LicensingSvc.DCAuthentification authentification, string newPassword) {
            return base.Channel.ChangePassword(authentification, newPassword);
        }
        
        public System.Threading.Tasks.Task<bool> ChangePasswordAsync(OBVATO.Licensing.LicensingSvc.DCAuthentification authentification, string newPassword) {
            return base.Channel.ChangePasswordAsync(authentification, newPassword);
        }
        
        public string RequestPassword(OBVATO.Licensing.LicensingSvc.DCAuthentification authentification) {
            return base.Channel.RequestPassword(authentification);
        }
        
        public System.Threading.Tasks.Task<string> RequestPasswordAsync(OBVATO.Licensing.LicensingSvc.DCAuthentification authentification) {
            return base.Channel.RequestPasswordAsync(authentification);
        }
        
        public bool AddLogin(OBVATO.Licensing.LicensingSvc.DCAuthentification authentification, OBVATO.Licensing.LicensingSvc.DCAuthentification newLogin) {
            return base.Channel.AddLogin(authentification, newLogin);
        }
        
        public System.Threading.Tasks.Task<bool> AddLoginAsync(OBVATO.Licensing.LicensingSvc.DCAuthentification authentification, OBVATO.Licensing.LicensingSvc.DCAuthentification newLogin) {
            return base.Channel.AddLoginAsync(authentification, newLogin);
        }
        
        public OBVATO.Licensing.LicensingSvc.DCAuthentification AddAccount(OBVATO.Licensing.LicensingSvc.DCAuthentification authentification, string email, string password) {
            return base.Channel.AddAccount(authentification, email, password);
        }
        
        public System.Threading.Tasks.Task<OBVATO.Licensing.LicensingSvc.DCAuthentification> AddAccountAsync(OBVATO.Licensing.LicensingSvc.DCAuthentification authentification, string email, string password) {
            return base.Channel.AddAccountAsync(authentification, email, password);
        }
    }
}
#pragma warning restore 1591
