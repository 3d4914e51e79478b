/*
 * Data contracts that Newtonsoft.Json fills from a company-profile response. JsonProperty
 * attributes map the service's short field names onto longer property names, and properties
 * without one bind by their own name. The profile pieces nest: an associate and an elected
 * domicile each hold an address, and an associate holds an array of functions. The address class
 * is the only one with behavior. It expands the street-type code, decides whether enough location
 * data is present, and converts itself into a SYRANOR REQAddress, or into null when that data is
 * missing.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace OBVATO.REQ.ServiceContract
{
    /// <summary>
    /// Id is bound from the JSON field NumeroPersonneLiee, not from a field named Id. Renaming the
    /// property leaves the wire name unchanged, but editing the attribute changes it.
    /// </summary>
    public class REQServiceCompanyProfileDCAssocie
    {
        [JsonProperty(PropertyName = "NumeroPersonneLiee")]
        public string Id { get; set; }

        public string Nom { get; set; }

        public string Prenom { get; set; }

        public string NomEntrpr { get; set; }

        public REQServiceCompanyProfileDCAddress Adresse { get; set; }

        /// <summary>
        /// An array rather than a list; it stays null when the field is absent from the JSON, so
        /// callers must check before iterating.
        /// </summary>
        public REQServiceCompanyProfileDCFonction[] ListeFonctions { get; set; }

        public string Type { get; set; }

        public string DescType { get; set; }
    }

    public class REQServiceCompanyProfileDCFonction
    {
        public string Fonction { get; set; }

        public string DescFonction { get; set; }

        public string PreciFonctionAutre { get; set; }

        /// <summary>
        /// Both dates are nullable, so a missing or null date in the JSON deserializes to null
        /// instead of failing.
        /// </summary>
        [JsonProperty(PropertyName = "DatInactFonction")]
        public DateTime? End { get; set; }

        [JsonProperty(PropertyName = "DateDebCharge")]
        public DateTime? Start { get; set; }
    }

    public class REQServiceCompanyProfileDCSalaries
    {
        public string CodNombreSalaries { get; set; }
    }

    public class REQServiceCompanyProfileDCActivities
    {
        /// <summary>
        /// A non-nullable int: an absent field leaves 0, and a JSON null for this field makes
        /// Newtonsoft deserialization fail.
        /// </summary>
        [JsonProperty(PropertyName = "NoSectActEco")]
        public int NoSecteurActiviteEconomique { get; set; }

        [JsonProperty(PropertyName = "CodActEcon")]
        public string CodeSecteurActiviteEconomique { get; set; }

        [JsonProperty(PropertyName = "DescCodActEcon")]
        public string DescriptionCodeSecteurActiviteEconomique { get; set; }

        [JsonProperty(PropertyName = "PrecActEcon")]
        public string PrecisionSecteurActiviteEconomique { get; set; }
    }

    public class REQServiceCompanyProfileDCDateMAJ
    {
        [JsonProperty(PropertyName = "DatMAJEtatRens")]
        public DateTime? DateMAJEtatRenseignement { get; set; }
    }

     public class REQServiceCompanyProfileDCFormeJuridique
    {
        /// <summary>
        /// Unlike its neighbors, DescCodFormeJuri has no attribute and binds by its own name.
        /// </summary>
        public string DescCodFormeJuri { get; set; }

        [JsonProperty(PropertyName = "CodRegimJuri")]
        public string CodeFormeJuridique { get; set; }

        [JsonProperty(PropertyName = "AutrRegimJuri")]
        public string AutreFormeJuridique { get; set; }

        [JsonProperty(PropertyName = "DatConsti")]
        public DateTime? DateConstitution { get; set; }

        [JsonProperty(PropertyName = "DescCodRegimJuri")]
        public string FormeJuridiqueName { get; set; }

        [JsonProperty(PropertyName = "CodRegimJuriConsti")]
        public string CodeRegimeJuridiqueConstitutif { get; set; }

        [JsonProperty(PropertyName = "DescCodRegimJuriConsti")]
        public string RegimeJuridiqueConstitutif { get; set; }

        [JsonProperty(PropertyName = "AutrRegimJuriConsti")]
        public string AutreRegimeJuridiqueConstitutif { get; set; }
        
        [JsonProperty(PropertyName = "DatDebResp")]
        public DateTime? DateDebutResponsabilite { get; set; }

        [JsonProperty(PropertyName = "DatFinResp")]
        public DateTime? DateFinResponsabilite { get; set; }

        [JsonProperty(PropertyName = "NomLocltConsti")]
        public string NomLocaliteConstitution { get; set; }
    }

    public class REQServiceCompanyProfileDCImmatriculation
    {
        [JsonProperty(PropertyName = "DescStatImmat")]
        public string DescStatutImmat { get; set; }

        [JsonProperty(PropertyName = "DatImmat")]
        public DateTime? DateImmatriculation { get; set; }

        [JsonProperty(PropertyName = "DatMAJStat")]
        public DateTime? DateMAJStatut { get; set; }

        [JsonProperty(PropertyName = "DatFinExist")]
        public DateTime? DateFinExistence { get; set; }
        
        [JsonProperty(PropertyName = "DateEtatJuri")]
        public DateTime? DateEtatJuridique { get; set; }

        [JsonProperty(PropertyName = "DateFinExistEffec")]
        public DateTime? DateFinExistEffective { get; set; }

        [JsonProperty(PropertyName = "DescCodEtatJuri")]
        public string DescCodeEtatJuri { get; set; }
    }

    public class REQServiceCompanyProfileDCDomicileElu
    {
        public REQServiceCompanyProfileDCAddress Adresse { get; set; }

        public string Nom { get; set; }

        public string Prenom { get; set; }

        public string NomEntrpr { get; set; }
    }

    /// <summary>
    /// The JsonIgnore members below are computed from the stored fields and take no part in
    /// serialization or deserialization.
    /// </summary>
    public class REQServiceCompanyProfileDCAddress
    {
        public string NoApp { get; set; }
        
        public string NoAppSuffx { get; set; }
        
        public string NoCiviq { get; set; }

        public string NoCiviqSuffx { get; set; }

        public string CodTypRue { get; set; }

        public string NomRue { get; set; }

        public string CasrPost { get; set; }

        public string Ville { get; set; }

        public string CodePostal { get; set; }

        public string Pays { get; set; }

        public string ProvEtat { get; set; }

        public string Ligne1 { get; set; }

        public string Ligne2 { get; set; }

        public string Ligne3 { get; set; }

        [JsonIgnore]
        public string FullCodeTypeRue
        {
            get
            {
                if (string.IsNullOrEmpty(this.CodTypRue))
                    return string.Empty;

                string S = this.CodTypRue.ToLower().Trim();

                string Resultat = this.CodTypRue;
                switch (S)
                {
                    case "av.":
                    case "ave.":
                        Resultat = "avenue";
                        break;
                    case "boul.":
                    case "blvd":
                        Resultat = "boulevard";
                        break;
                    case "ch.":
                        Resultat = "chemin";
                        break;
                    case "cote":
                        Resultat = "côte";
                        break;
                    case "dr":
                        Resultat = "drive";
                        break;
                    case "montee":
                        Resultat = "montée";
                        break;
                    case "place":
                    case "pl":
                        Resultat = "place";
                        break;
                    case "rang":
                        Resultat = "rang";
                        break;
                    case "rd":
                        Resultat = "road";
                        break;
                    case "rte":
                        Resultat = "route";
                        break;
                    case "rue":
                        Resultat = "rue";
                        break;
                    case "st":
                        Resultat = "street";
                        break;
                    case "autre":
                        Resultat = "autre";
                        break;
                }

                return Resultat;
            }
        }

        [JsonIgnore]
        public bool IsEmpty
        {
            get
            {
                if (!string.IsNullOrEmpty(this.ProvEtat) && !string.IsNullOrEmpty(this.Pays) && !string.IsNullOrEmpty(this.CodePostal))
                    return false;

                return true;
            }
        }

        public OBVATO.SYRANOR.REQAddress ToAddress()
        {
            // Returns null rather than a partly filled address, so callers must handle null.
            if (this.IsEmpty)
                return null;

            OBVATO.SYRANOR.REQAddress rs = new OBVATO.SYRANOR.REQAddress();

            rs.App = NoApp;
            // With a suffix, the apartment becomes suffix, space, number: suffix "B" and NoApp
            // "12" give "B 12".
            if (!string.IsNullOrEmpty(NoAppSuffx))
            {
                rs.App = NoAppSuffx + " " + NoApp;
            }

            rs.City = this.Ville;
            rs.Country = this.Pays;
            rs.Province = this.ProvEtat;
            rs.PostalCode = this.CodePostal;
            // Only the fields set here reach REQAddress; the civic-number suffix, postal box and
            // Ligne1 to Ligne3 are not copied. The street type goes out expanded through
            // FullCodeTypeRue.
            rs.Number = NoCiviq;
            rs.Street = NomRue;
            rs.StreetType = FullCodeTypeRue;
            return rs;
        }
    }


    /// <summary>
    /// The dates are nullable, so a name with no declaration or withdrawal date deserializes with
    /// null. ListeVersionNom stays null when absent.
    /// </summary>
    public class REQServiceCompanyProfileDCName
    {
        public string Nom { get; set; }

        public List<string> ListeVersionNom { get; set; }

        [JsonProperty(PropertyName = "DatDeclNom")]
        public DateTime? DateDeclarationNom { get; set; }

        [JsonProperty(PropertyName = "DatDeclRetNom")]
        public DateTime? DateDeclarationRetraitNom { get; set; }
    }
}
