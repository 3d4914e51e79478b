namespace OBVATO.Core.SOQUIJ.Plumitif
{

    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class ServiceProvClient : System.ServiceModel.ClientBase<IServiceProv>, IServiceProv
    {

        public ServiceProvClient()
        {
        }

        public ServiceProvClient(string endpointConfigurationName) :
            base(endpointConfigurationName)
        {
        }

        public ServiceProvClient(string endpointConfigurationName, string remoteAddress) :
            base(endpointConfigurationName, remoteAddress)
        {
        }

        public ServiceProvClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) :
            base(endpointConfigurationName, remoteAddress)
        {
        }

        public ServiceProvClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) :
            base(binding, remoteAddress)
        {
        }

        public Reponse_Index_Recherche_Provinciaux Op_Index_Recherche_Provinciaux(AuthentificationSoquij authentification, Critere_Index_Recherche_Provinciaux critere)
        {
            return this.Channel.Op_Index_Recherche_Provinciaux(authentification, critere);
        }

        public System.Threading.Tasks.Task<Reponse_Index_Recherche_Provinciaux> Op_Index_Recherche_ProvinciauxAsync(AuthentificationSoquij authentification, Critere_Index_Recherche_Provinciaux critere)
        {
            return this.Channel.Op_Index_Recherche_ProvinciauxAsync(authentification, critere);
        }

        public Reponse_Index_Statut_Provinciaux Op_Index_Statut_Provinciaux(AuthentificationSoquij authentification, Critere_Index_Statut_Provinciaux critere)
        {
            return this.Channel.Op_Index_Statut_Provinciaux(authentification, critere);
        }

        public System.Threading.Tasks.Task<Reponse_Index_Statut_Provinciaux> Op_Index_Statut_ProvinciauxAsync(AuthentificationSoquij authentification, Critere_Index_Statut_Provinciaux critere)
        {
            return this.Channel.Op_Index_Statut_ProvinciauxAsync(authentification, critere);
        }

        public Reponse_Index_Resultats_Provinciaux[] Op_Index_Resultats_Provinciaux(AuthentificationSoquij authentification, Critere_Index_Resultats_Provinciaux critere)
        {
            return this.Channel.Op_Index_Resultats_Provinciaux(authentification, critere);
        }

        public System.Threading.Tasks.Task<Reponse_Index_Resultats_Provinciaux[]> Op_Index_Resultats_ProvinciauxAsync(AuthentificationSoquij authentification, Critere_Index_Resultats_Provinciaux critere)
        {
            return this.Channel.Op_Index_Resultats_ProvinciauxAsync(authentification, critere);
        }

        public Reponse_Dossier_Provinciaux Op_Dossier_Provinciaux(AuthentificationSoquij authentification, Critere_Dossier_Provinciaux critere)
        {
            return this.Channel.Op_Dossier_Provinciaux(authentification, critere);
        }

        public System.Threading.Tasks.Task<Reponse_Dossier_Provinciaux> Op_Dossier_ProvinciauxAsync(AuthentificationSoquij authentification, Critere_Dossier_Provinciaux critere)
        {
            return this.Channel.Op_Dossier_ProvinciauxAsync(authentification, critere);
        }

        public Reponse_DateMaj_Recherche_Provinciaux Op_DateMaj_Recherche_Provinciaux(AuthentificationSoquij authentification, Critere_DateMaj_Recherche_Provinciaux critere)
        {
            return this.Channel.Op_DateMaj_Recherche_Provinciaux(authentification, critere);
        }

        public System.Threading.Tasks.Task<Reponse_DateMaj_Recherche_Provinciaux> Op_DateMaj_Recherche_ProvinciauxAsync(AuthentificationSoquij authentification, Critere_DateMaj_Recherche_Provinciaux critere)
        {
            return this.Channel.Op_DateMaj_Recherche_ProvinciauxAsync(authentification, critere);
        }

        public Reponse_DateMaj_Statut_Provinciaux Op_DateMaj_Statut_Provinciaux(AuthentificationSoquij authentification, Critere_DateMaj_Statut_Provinciaux critere)
        {
            return this.Channel.Op_DateMaj_Statut_Provinciaux(authentification, critere);
        }

        public System.Threading.Tasks.Task<Reponse_DateMaj_Statut_Provinciaux> Op_DateMaj_Statut_ProvinciauxAsync(AuthentificationSoquij authentification, Critere_DateMaj_Statut_Provinciaux critere)
        {
            return this.Channel.Op_DateMaj_Statut_ProvinciauxAsync(authentification, critere);
        }

        public Reponse_DateMaj_Resultats_Provinciaux[] Op_DateMaj_Resultats_Provinciaux(AuthentificationSoquij authentification, Critere_DateMaj_Resultats_Provinciaux critere)
        {
            return this.Channel.Op_DateMaj_Resultats_Provinciaux(authentification, critere);
        }

        public System.Threading.Tasks.Task<Reponse_DateMaj_Resultats_Provinciaux[]> Op_DateMaj_Resultats_ProvinciauxAsync(AuthentificationSoquij authentification, Critere_DateMaj_Resultats_Provinciaux critere)
        {
            return this.Channel.Op_DateMaj_Resultats_ProvinciauxAsync(authentification, critere);
        }
    }

    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class IswPlumitifsClient : System.ServiceModel.ClientBase<IswPlumitifs>, IswPlumitifs
    {

        public IswPlumitifsClient()
        {
        }

        public IswPlumitifsClient(string endpointConfigurationName) :
            base(endpointConfigurationName)
        {
        }

        public IswPlumitifsClient(string endpointConfigurationName, string remoteAddress) :
            base(endpointConfigurationName, remoteAddress)
        {
        }

        public IswPlumitifsClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) :
            base(endpointConfigurationName, remoteAddress)
        {
        }

        public IswPlumitifsClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) :
            base(binding, remoteAddress)
        {
        }

        public string Op_Ping()
        {
            return this.Channel.Op_Ping();
        }

        public System.Threading.Tasks.Task<string> Op_PingAsync()
        {
            return this.Channel.Op_PingAsync();
        }
    }

    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class ServiceMunClient : System.ServiceModel.ClientBase<IServiceMun>, IServiceMun
    {

        public ServiceMunClient()
        {
        }

        public ServiceMunClient(string endpointConfigurationName) :
            base(endpointConfigurationName)
        {
        }

        public ServiceMunClient(string endpointConfigurationName, string remoteAddress) :
            base(endpointConfigurationName, remoteAddress)
        {
        }

        public ServiceMunClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) :
            base(endpointConfigurationName, remoteAddress)
        {
        }

        public ServiceMunClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) :
            base(binding, remoteAddress)
        {
        }

        public Reponse_Index_Recherche_Municipaux Op_Index_Recherche_Municipaux(AuthentificationSoquij authentification, Critiere_Index_Recherche_Municipaux critere)
        {
            return this.Channel.Op_Index_Recherche_Municipaux(authentification, critere);
        }

        public System.Threading.Tasks.Task<Reponse_Index_Recherche_Municipaux> Op_Index_Recherche_MunicipauxAsync(AuthentificationSoquij authentification, Critiere_Index_Recherche_Municipaux critere)
        {
            return this.Channel.Op_Index_Recherche_MunicipauxAsync(authentification, critere);
        }

        public Reponse_Index_Resultats_Municipaux[] Op_Index_Resultats_Municipaux(AuthentificationSoquij authentification, Critere_Index_Resultats_Municipaux critere)
        {
            return this.Channel.Op_Index_Resultats_Municipaux(authentification, critere);
        }

        public System.Threading.Tasks.Task<Reponse_Index_Resultats_Municipaux[]> Op_Index_Resultats_MunicipauxAsync(AuthentificationSoquij authentification, Critere_Index_Resultats_Municipaux critere)
        {
            return this.Channel.Op_Index_Resultats_MunicipauxAsync(authentification, critere);
        }

        public Reponse_Dossier_Municipaux Op_Dossier_Municipaux(AuthentificationSoquij authentification, Critere_Dossier_Municipaux critere)
        {
            return this.Channel.Op_Dossier_Municipaux(authentification, critere);
        }

        public System.Threading.Tasks.Task<Reponse_Dossier_Municipaux> Op_Dossier_MunicipauxAsync(AuthentificationSoquij authentification, Critere_Dossier_Municipaux critere)
        {
            return this.Channel.Op_Dossier_MunicipauxAsync(authentification, critere);
        }
    }
}
namespace OBVATO.Core.SOQUIJ.LoginService {
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://soquij.qc.ca/servicespubliques")]
    public class LoginClientRequestBody
    {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string pAcces;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string pMotPasse;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string pOrganismeID;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public string pDossier;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=4)]
        public string pUtilisateur;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=5)]
        public string PTypeAction;
        
        public LoginClientRequestBody()
        {
        }
        
        public LoginClientRequestBody(string pAcces, string pMotPasse, string pOrganismeID, string pDossier, string pUtilisateur, string PTypeAction)
        {
            this.pAcces = pAcces;
            this.pMotPasse = pMotPasse;
            this.pOrganismeID = pOrganismeID;
            this.pDossier = pDossier;
            this.pUtilisateur = pUtilisateur;
            this.PTypeAction = PTypeAction;
        }
    }
}
