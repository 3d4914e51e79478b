namespace OBVATO.Core.SOQUIJ.Plumitif {
    /// <summary>
    ///Les types de plumitifs provinciaux
    ///</summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="Dossier_Provinciaux_Type_Enum", Namespace="http://schemas.datacontract.org/2004/07/swPlumitifs.Provinciaux")]
    public enum Dossier_Provinciaux_Type_Enum {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Civil_Plumitif = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Civil_Pratique = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Civil_Implique = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Civil_Role = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Penal_Plumitif = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Penal_Implique = 5,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Statutaire_Detaille = 6,
    }
    
    /// <summary>
    ///Interface IServiceMun
    ///</summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="soquij.qc.ca/swPlumitifs/Municipaux", ConfigurationName="Plumitif.IServiceMun")]
    public interface IServiceMun {
        
        [System.ServiceModel.OperationContractAttribute(Action="soquij.qc.ca/swPlumitifs/Municipaux/IServiceMun/Op_Index_Recherche_Municipaux", ReplyAction="soquij.qc.ca/swPlumitifs/Municipaux/IServiceMun/Op_Index_Recherche_MunicipauxResponse" +
            "")]
        Reponse_Index_Recherche_Municipaux Op_Index_Recherche_Municipaux(AuthentificationSoquij authentification, Critiere_Index_Recherche_Municipaux critere);
        
        [System.ServiceModel.OperationContractAttribute(Action="soquij.qc.ca/swPlumitifs/Municipaux/IServiceMun/Op_Index_Recherche_Municipaux", ReplyAction="soquij.qc.ca/swPlumitifs/Municipaux/IServiceMun/Op_Index_Recherche_MunicipauxResponse" +
            "")]
        System.Threading.Tasks.Task<Reponse_Index_Recherche_Municipaux> Op_Index_Recherche_MunicipauxAsync(AuthentificationSoquij authentification, Critiere_Index_Recherche_Municipaux critere);
        
        [System.ServiceModel.OperationContractAttribute(Action="soquij.qc.ca/swPlumitifs/Municipaux/IServiceMun/Op_Index_Resultats_Municipaux", ReplyAction="soquij.qc.ca/swPlumitifs/Municipaux/IServiceMun/Op_Index_Resultats_MunicipauxResponse" +
            "")]
        Reponse_Index_Resultats_Municipaux[] Op_Index_Resultats_Municipaux(AuthentificationSoquij authentification, Critere_Index_Resultats_Municipaux critere);
        
        [System.ServiceModel.OperationContractAttribute(Action="soquij.qc.ca/swPlumitifs/Municipaux/IServiceMun/Op_Index_Resultats_Municipaux", ReplyAction="soquij.qc.ca/swPlumitifs/Municipaux/IServiceMun/Op_Index_Resultats_MunicipauxResponse" +
            "")]
        System.Threading.Tasks.Task<Reponse_Index_Resultats_Municipaux[]> Op_Index_Resultats_MunicipauxAsync(AuthentificationSoquij authentification, Critere_Index_Resultats_Municipaux critere);
        
        [System.ServiceModel.OperationContractAttribute(Action="soquij.qc.ca/swPlumitifs/Municipaux/IServiceMun/Op_Dossier_Municipaux", ReplyAction="soquij.qc.ca/swPlumitifs/Municipaux/IServiceMun/Op_Dossier_MunicipauxResponse")]
        Reponse_Dossier_Municipaux Op_Dossier_Municipaux(AuthentificationSoquij authentification, Critere_Dossier_Municipaux critere);
        
        [System.ServiceModel.OperationContractAttribute(Action="soquij.qc.ca/swPlumitifs/Municipaux/IServiceMun/Op_Dossier_Municipaux", ReplyAction="soquij.qc.ca/swPlumitifs/Municipaux/IServiceMun/Op_Dossier_MunicipauxResponse")]
        System.Threading.Tasks.Task<Reponse_Dossier_Municipaux> Op_Dossier_MunicipauxAsync(AuthentificationSoquij authentification, Critere_Dossier_Municipaux critere);
    }
    
    /// <summary>
    ///Interface IServiceProv
    ///</summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="soquij.qc.ca/swPlumitifs/Provinciaux", ConfigurationName="Plumitif.IServiceProv")]
    public interface IServiceProv {
        
        [System.ServiceModel.OperationContractAttribute(Action="soquij.qc.ca/swPlumitifs/Provinciaux/IServiceProv/Op_Index_Recherche_Provincia" +
            "ux", ReplyAction="soquij.qc.ca/swPlumitifs/Provinciaux/IServiceProv/Op_Index_Recherche_ProvinciauxRespon" +
            "se")]
        Reponse_Index_Recherche_Provinciaux Op_Index_Recherche_Provinciaux(AuthentificationSoquij authentification, Critere_Index_Recherche_Provinciaux critere);
        
        [System.ServiceModel.OperationContractAttribute(Action="soquij.qc.ca/swPlumitifs/Provinciaux/IServiceProv/Op_Index_Recherche_Provincia" +
            "ux", ReplyAction="soquij.qc.ca/swPlumitifs/Provinciaux/IServiceProv/Op_Index_Recherche_ProvinciauxRespon" +
            "se")]
        System.Threading.Tasks.Task<Reponse_Index_Recherche_Provinciaux> Op_Index_Recherche_ProvinciauxAsync(AuthentificationSoquij authentification, Critere_Index_Recherche_Provinciaux critere);
        
        [System.ServiceModel.OperationContractAttribute(Action="soquij.qc.ca/swPlumitifs/Provinciaux/IServiceProv/Op_Index_Statut_Provinciaux" +
            "", ReplyAction="soquij.qc.ca/swPlumitifs/Provinciaux/IServiceProv/Op_Index_Statut_ProvinciauxResponse" +
            "")]
        Reponse_Index_Statut_Provinciaux Op_Index_Statut_Provinciaux(AuthentificationSoquij authentification, Critere_Index_Statut_Provinciaux critere);
        
        [System.ServiceModel.OperationContractAttribute(Action="soquij.qc.ca/swPlumitifs/Provinciaux/IServiceProv/Op_Index_Statut_Provinciaux" +
            "", ReplyAction="soquij.qc.ca/swPlumitifs/Provinciaux/IServiceProv/Op_Index_Statut_ProvinciauxResponse" +
            "")]
        System.Threading.Tasks.Task<Reponse_Index_Statut_Provinciaux> Op_Index_Statut_ProvinciauxAsync(AuthentificationSoquij authentification, Critere_Index_Statut_Provinciaux critere);
        
        [System.ServiceModel.OperationContractAttribute(Action="soquij.qc.ca/swPlumitifs/Provinciaux/IServiceProv/Op_Index_Resultats_Provincia" +
            "ux", ReplyAction="soquij.qc.ca/swPlumitifs/Provinciaux/IServiceProv/Op_Index_Resultats_ProvinciauxRespo" +
            "nse")]
        Reponse_Index_Resultats_Provinciaux[] Op_Index_Resultats_Provinciaux(AuthentificationSoquij authentification, Critere_Index_Resultats_Provinciaux critere);
        
        [System.ServiceModel.OperationContractAttribute(Action="soquij.qc.ca/swPlumitifs/Provinciaux/IServiceProv/Op_Index_Resultats_Provincia" +
            "ux", ReplyAction="soquij.qc.ca/swPlumitifs/Provinciaux/IServiceProv/Op_Index_Resultats_ProvinciauxRespo" +
            "nse")]
        System.Threading.Tasks.Task<Reponse_Index_Resultats_Provinciaux[]> Op_Index_Resultats_ProvinciauxAsync(AuthentificationSoquij authentification, Critere_Index_Resultats_Provinciaux critere);
        
        [System.ServiceModel.OperationContractAttribute(Action="soquij.qc.ca/swPlumitifs/Provinciaux/IServiceProv/Op_Dossier_Provinciaux", ReplyAction="soquij.qc.ca/swPlumitifs/Provinciaux/IServiceProv/Op_Dossier_ProvinciauxResponse")]
        Reponse_Dossier_Provinciaux Op_Dossier_Provinciaux(AuthentificationSoquij authentification, Critere_Dossier_Provinciaux critere);
        
        [System.ServiceModel.OperationContractAttribute(Action="soquij.qc.ca/swPlumitifs/Provinciaux/IServiceProv/Op_Dossier_Provinciaux", ReplyAction="soquij.qc.ca/swPlumitifs/Provinciaux/IServiceProv/Op_Dossier_ProvinciauxResponse")]
        System.Threading.Tasks.Task<Reponse_Dossier_Provinciaux> Op_Dossier_ProvinciauxAsync(AuthentificationSoquij authentification, Critere_Dossier_Provinciaux critere);
        
        [System.ServiceModel.OperationContractAttribute(Action="soquij.qc.ca/swPlumitifs/Provinciaux/IServiceProv/Op_DateMaj_Recherche_Provin" +
            "ciaux", ReplyAction="soquij.qc.ca/swPlumitifs/Provinciaux/IServiceProv/Op_DateMaj_Recherche_Provincia" +
            "uxResponse")]
        Reponse_DateMaj_Recherche_Provinciaux Op_DateMaj_Recherche_Provinciaux(AuthentificationSoquij authentification, Critere_DateMaj_Recherche_Provinciaux critere);
        
        [System.ServiceModel.OperationContractAttribute(Action="soquij.qc.ca/swPlumitifs/Provinciaux/IServiceProv/Op_DateMaj_Recherche_Provin" +
            "ciaux", ReplyAction="soquij.qc.ca/swPlumitifs/Provinciaux/IServiceProv/Op_DateMaj_Recherche_Provincia" +
            "uxResponse")]
        System.Threading.Tasks.Task<Reponse_DateMaj_Recherche_Provinciaux> Op_DateMaj_Recherche_ProvinciauxAsync(AuthentificationSoquij authentification, Critere_DateMaj_Recherche_Provinciaux critere);
        
        [System.ServiceModel.OperationContractAttribute(Action="soquij.qc.ca/swPlumitifs/Provinciaux/IServiceProv/Op_DateMaj_Statut_Provinciau" +
            "x", ReplyAction="soquij.qc.ca/swPlumitifs/Provinciaux/IServiceProv/Op_DateMaj_Statut_ProvinciauxResp" +
            "onse")]
        Reponse_DateMaj_Statut_Provinciaux Op_DateMaj_Statut_Provinciaux(AuthentificationSoquij authentification, Critere_DateMaj_Statut_Provinciaux critere);
        
        [System.ServiceModel.OperationContractAttribute(Action="soquij.qc.ca/swPlumitifs/Provinciaux/IServiceProv/Op_DateMaj_Statut_Provinciau" +
            "x", ReplyAction="soquij.qc.ca/swPlumitifs/Provinciaux/IServiceProv/Op_DateMaj_Statut_ProvinciauxResp" +
            "onse")]
        System.Threading.Tasks.Task<Reponse_DateMaj_Statut_Provinciaux> Op_DateMaj_Statut_ProvinciauxAsync(AuthentificationSoquij authentification, Critere_DateMaj_Statut_Provinciaux critere);
        
        [System.ServiceModel.OperationContractAttribute(Action="soquij.qc.ca/swPlumitifs/Provinciaux/IServiceProv/Op_DateMaj_Resultats_Provin" +
            "ciaux", ReplyAction="soquij.qc.ca/swPlumitifs/Provinciaux/IServiceProv/Op_DateMaj_Resultats_Provincia" +
            "uxResponse")]
        Reponse_DateMaj_Resultats_Provinciaux[] Op_DateMaj_Resultats_Provinciaux(AuthentificationSoquij authentification, Critere_DateMaj_Resultats_Provinciaux critere);
        
        [System.ServiceModel.OperationContractAttribute(Action="soquij.qc.ca/swPlumitifs/Provinciaux/IServiceProv/Op_DateMaj_Resultats_Provin" +
            "ciaux", ReplyAction="soquij.qc.ca/swPlumitifs/Provinciaux/IServiceProv/Op_DateMaj_Resultats_Provincia" +
            "uxResponse")]
        System.Threading.Tasks.Task<Reponse_DateMaj_Resultats_Provinciaux[]> Op_DateMaj_Resultats_ProvinciauxAsync(AuthentificationSoquij authentification, Critere_DateMaj_Resultats_Provinciaux critere);
    }
    
    /// <summary>
    ///Les types provinciaux disponibles
    ///</summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="Index_Provinciaux_Type_Enum", Namespace="http://schemas.datacontract.org/2004/07/swPlumitifs.Provinciaux")]
    public enum Index_Provinciaux_Type_Enum {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Civil_Index = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Penal_Index = 1,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Statutaire_Index = 2,
    }
    
    /// <summary>
    ///Interface IswPlumitifs
    ///</summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="soquij.qc.ca/swPlumitifs", ConfigurationName="Plumitif.IswPlumitifs")]
    public interface IswPlumitifs {
        
        [System.ServiceModel.OperationContractAttribute(Action="soquij.qc.ca/swPlumitifs/IswPlumitifs/Op_Ping", ReplyAction="soquij.qc.ca/swPlumitifs/IswPlumitifs/Op_PingResponse")]
        string Op_Ping();
        
        [System.ServiceModel.OperationContractAttribute(Action="soquij.qc.ca/swPlumitifs/IswPlumitifs/Op_Ping", ReplyAction="soquij.qc.ca/swPlumitifs/IswPlumitifs/Op_PingResponse")]
        System.Threading.Tasks.Task<string> Op_PingAsync();
    }
}
