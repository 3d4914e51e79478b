using OBVATO.RENBEDOR.RENBEDORSoap;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;
using System;
using PreSearchType = OBVATO.RENBEDOR.RENBEDOR.PreSearchType;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.RENBEDOR
{
    /// <summary>
    /// Builds one registry search request. The pre-search type follows the jurisdiction, so set
    /// Jurisdiction before PreSearchType.
    /// </summary>
    public class JCESCSearchParameters
    {
        private const string c_Ontario = "Ontario";

        // private legal endings
        private const string c_Limited = "Limited";
        private const string c_Limitee = "Limitee";
        private const string c_Ltee = "Ltee";
        private const string c_Incorporated = "Incorporated";
        private const string c_Incorporee = "Incorporee";
        private const string c_Corporation = "Corporation";
        // public legal endings
        public const string c_Inc = "Inc.";
        public const string c_Ltd = "Ltd.";
        public const string c_Corp = "Corp.";

        /// <summary>
        /// Every legal ending, private long forms and public abbreviations, in one list.
        /// </summary>
        IList<string> l_LegalEnding = new List<string>() { c_Limited, c_Limitee, c_Ltee, c_Incorporated, c_Incorporee, 
                                                            c_Corporation, c_Inc, c_Ltd, c_Corp };

        private string m_Jurisdiction;

        private PreSearchType m_PreSearchType = PreSearchType.Nationwide;

        /// <summary>
        /// Constructor
        /// </summary>
        public JCESCSearchParameters()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="product"></param>
        public JCESCSearchParameters(RENBEDORProduct product)
        {
            SetProduct(product);
        }

        /// <summary>
        /// Adds a named value and returns its instance number within that name. An identical name
        /// and value pair is not added again and returns 0.
        /// </summary>
        public int AddParameter(string name, string value)
        {
            int instance = 0;
            if (String.IsNullOrEmpty(name)) throw new System.MissingFieldException("Parameter 'name' is required");
            if (String.IsNullOrEmpty(name)) throw new System.MissingFieldException("Parameter 'value' is required");
            // The first call creates the parameter container, so callers need not set Parameters.
            if(this.Parameters == null) this.Parameters = new RENBEDORData();

            RENBEDORValue newRENBEDORValue = new RENBEDORValue() { instance = 1, name = name, value = value };
            if(this.Parameters.values == null)
            {
                // The first value always gets instance 1, and the query below reads it back.
                this.Parameters.values = new[] { newRENBEDORValue} ;
                instance = (from v in this.Parameters.values
                            where v.name == newRENBEDORValue.name && v.value == newRENBEDORValue.value
                            select v.instance).First().Value;
            }
            else
            {
                // Duplicates are matched on both name and value. The same name with a new value is
                // added as another instance.
                RENBEDORValue[] findRENBEDORValue = ((IList<RENBEDORValue>)this.Parameters.values).Where(renbedorValue => renbedorValue.name == name && renbedorValue.value == value).ToArray();
                if(findRENBEDORValue.Length == 0)
                {
                    // The values array is rebuilt as a new, longer array and the old one is
                    // replaced.
                    var currentValues = new List<RENBEDORValue>( (IList<RENBEDORValue>)this.Parameters.values);
                    currentValues.Add(newRENBEDORValue);
                    this.Parameters.values = currentValues.ToArray();
                    // Renumbering must run after the value is in the array, or the new entry keeps
                    // instance 1.
                    ReindexParametersInstance(name);
                    
                    // Reads the instance that the renumbering gave the new value. For example, a
                    // third value named "Name" comes back as 3.
                    instance = (from v in currentValues
                                where v.name == newRENBEDORValue.name && v.value == newRENBEDORValue.value
                                select v.instance).First().Value;
                 }
                 else Console.WriteLine("Parameters already present" );
            }
            return instance;

        }

        /// <summary>
        /// Initialize search parameters
        /// </summary>
        /// <param name="renbedorProduct"></param>
        public void SetProduct(RENBEDORProduct renbedorProduct)
        {
            // A null product is rejected before any field is overwritten, so a failed call leaves
            // the request unchanged.
            if (renbedorProduct == null) throw new System.MissingFieldException("renbedorProduct ne doit pas être null");

            Family = renbedorProduct.Family;
            Product = renbedorProduct.ProductName;
            SubProduct = renbedorProduct.SubProduct;
            AdditionalInfo = renbedorProduct.AdditionalInformation;

            // Assigning Jurisdiction also resets PreSearchType as a side effect.
            Jurisdiction = renbedorProduct.Jurisdiction;
            SubJurisdiction = renbedorProduct.SubJurisdiction;
        }

        /// <summary>
        /// Returns true if the pre-search type is Nationwide
        /// </summary>
        public bool AsFees { get { return m_PreSearchType == PreSearchType.Nationwide; } }

        /// <summary>
        /// Nom d'utilisateur, celui donné par RENBEDOR pour avoir directement accès aux produits
        /// </summary>
        public string Username { get; set; }

        /// <summary>
        /// mot de passe associé
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// Une endorsment famille
        /// </summary>
        public string Family { get; set; }

        /// <summary>
        /// Un endorsment produit
        /// </summary>
        public string Product { get; set; }

        /// <summary>
        /// Un SubProduct
        /// </summary>
        public string SubProduct { get; set; }

        /// <summary>
        /// Une terminaison légale pour un nom
        /// </summary>
        public string LegalEnding { get; set; }

        /// <summary>
        /// Un code de juridiction
        /// </summary>
        public string Jurisdiction
        {
            get { return m_Jurisdiction; }
            set
            {
                // Only the exact, case-sensitive text "Ontario" selects the RENBEDOR pre-search. Any
                // other value, null included, selects Nationwide.
                if (c_Ontario == value) m_PreSearchType = PreSearchType.RENBEDOR;
                else m_PreSearchType = PreSearchType.Nationwide;

                m_Jurisdiction = value;
            }
        }

        /// <summary>
        /// Une sous-juridiction
        /// </summary>
        public string SubJurisdiction { get; set; }

        /// <summary>
        /// Information supplémentaire
        /// </summary>
        public string AdditionalInfo { get; set; }

        /// <summary>
        /// Définit le type de présearch à utiliser.
        /// </summary>
        public PreSearchType PreSearchType
        {
            get
            {
                return m_PreSearchType;
            }
            set
            {
                m_PreSearchType = value;
            }
        }

        /// <summary>
        /// Critères de recherches générale.
        /// </summary>
        public RENBEDORSearchCriteria Criteria { get; set; }

        /// <summary>
        /// Paramètres additionnel pour les post-searchs.
        /// </summary>
        public RENBEDORPreSearch PsData { get; set; }

        public RENBEDORData Parameters { get; set; }

        public string PreSearchCriteriaType { get; set; }

        /// <summary>
        /// Reindex une list d'RENBEDORValue name avec les instance à la position dans la liste ordonnée
        /// Important, les réponses des soap d'RENBEDOR ne fonctionnent pas quand les composantes sont désordonnée.
        /// Il est donc indispensable de faire cette manipulation à chaque ajout de paramètres
        /// </summary>
        /// <param name="name"></param>
        private void ReindexParametersInstance(string name)
        {
            // Instances are 1-based and follow the order of the values in the array. Values with
            // other names keep their numbers.
            int instance = 1;
            var values = ((IList<RENBEDORValue>)this.Parameters.values).Where(renbedorValue => renbedorValue.name == name).ToList();
            values.ForEach(val =>
            {
                val.instance = instance;
                instance++;
            });
        }
    }
}
