using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Utilities.Helpers.IO;
using OBVATO.Business.Model;
using Newtonsoft.Json;
using System.Runtime.Serialization;
using System.Globalization;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Queries;
using OBVATO.Utilities.Collections;
using OBVATO.Core.Types;

namespace OBVATO.Reporting
{
    /// <summary>
    /// Modèle de données du rapport /releve_de_compte
    /// </summary>
    public class RpAccountStatement : IReportWithLogo
    {
        #region Constructors
        /// <summary>
        /// Contructeur de la classe
        /// </summary>
        public RpAccountStatement()
        { }

        /// <summary>
        /// Constructeur de la classe à partir d'une model du wizard
        /// </summary>
        /// <param name="wizardModel">Modèle à partir duquel créer l'instance courante</param>
        public RpAccountStatement(AccountStatementWizardModel wizardModel)
        {            
            // With a null model the instance stays empty: Clients and Options stay null, and the
            // Options getters return false or an empty string.
            if(wizardModel != null) LoadData(wizardModel);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Image du logo de l'étude en Byte[]
        /// </summary>
        [IgnoreDataMember]
        [JsonIgnore]
        public Byte[] Logo { get; set; }

        /// <summary>
        /// Si l'image du logo de l'étude a été trouvé
        /// </summary>
        [IgnoreDataMember]
        [JsonIgnore]
        public bool HasLogo { get; set; }
        /// <summary>
        /// Obtient ou défini la date du relevé
        /// </summary>
        public DateTime? StatementDate { get; set; }
        /// <summary>
        /// Obtient ou défini la date limite
        /// </summary>
        public DateTime? TransDateLimit { get; set; }
        /// <summary>
        /// Obtient ou défini le nombre de jours à considérer avant
        /// </summary>
        public int? DaysToConsiderBefore { get; set; }
        /// <summary>
        /// Obtient ou défini les clients du rapports
        /// </summary>
        public List<RpAccountStatementClientRow> Clients { get; set; }
        /// <summary>
        /// Obtient ou défini le texte dans l'entête 
        /// </summary>
        public string HeaderContent { get; set; }
        /// <summary>
        /// Obtient ou défini les options de rapport
        /// </summary>
        public RpStatementOptions Options { get; set; }
        /// <summary>
        /// Obtient ou défini si l'options Impression de l'entête est activée
        /// </summary>
        public bool OptionsPrintHeading
        {
            get
            {
                // Each Options getter falls back to false, or to an empty string, so a report
                // bound to an instance built without a wizard model still renders.
                if (Options != null) return Options.PrintHeading;
                else return false;
            }
        }
        /// <summary>
        /// Obtient ou défini si l'options solde à payer est activée
        /// </summary>
        public bool OptionsPrintBalanceToPaidByInvoice
        {
            get
            {
                if (Options != null) return Options.PrintBalanceToPaidByInvoice;
                else return false;
            }
        }
        /// <summary>
        /// Obtient ou défini si l'options impression du detail de paiment est activée
        /// </summary>
        public bool OptionsPrintInvoiceDetailsAndPayments
        {
            get
            {
                if (Options != null) return Options.PrintInvoiceDetailsAndPayments;
                else return false;
            }
        }
        /// <summary>
        /// Obtient ou défini si l'options balance cumulative est activée
        /// </summary>
        public bool OptionsPrintCumulativeBalance
        {
            get
            {
                if (Options != null) return Options.PrintCumulativeBalance;
                else return false;
            }
        }
        /// <summary>
        /// Obtient ou défini si l'options a exclure les factures payées est activée
        /// </summary>
        public bool OptionsExcludePaidInvoice
        {
            get
            {
                if (Options != null) return Options.ExcludePaidInvoice;
                else return false;
            }
        }
        /// <summary>
        /// Obtient ou défini le message de relevé de compte
        /// </summary>
        public string OptionsStatementMessage
        {
            get
            {
                if (Options != null) return Options.StatementMessage;
                else return string.Empty;
            }
        }
        /// <summary>
        /// Obtient ou défini si l'options facturer les interêts est activée
        /// </summary>
        public bool OptionsChargeInterest
        {
            get
            {
                if (Options != null) return Options.ChargeInterest;
                else return false;
            }
        }
        /// <summary>
        /// Obtient ou défini si l'options détailler le compte des débiteurs est activée
        /// </summary>
        public bool OptionsPrintPayorsBreakdown
        {
            get
            {
                if (Options != null) return Options.PrintPayorsBreakdown;
                else return false;
            }
        }
        /// <summary>
        /// Obtient ou défini si l'options détailler le solde par débiteur est activée
        /// </summary>
        public bool OptionsDetailPayorsBalance
        {
            get
            {
                if (Options != null) return Options.DetailPayorsBalance;
                else return false;
            }
        }

        /// <summary>
        /// Obtient ou défini si l'options seulement le relevé par client est activée
        /// </summary>
        public bool OptionsStatementByClient
        {
            get
            {
                if (Options != null) return Options.StatementByClient;
                else return false;
            }
        }

        /// <summary>
        /// Ville et date du relevé
        /// </summary>
        public string CityAndDate { get; set; }
        /// <summary>
        /// Obtient ou défini les information du bureau
        /// </summary>
        public RpActorItem Office { get; set; }
        /// <summary>
        /// Obtient ou défini l'id du bureau associé au releveé
        /// </summary>
        public int InfoBureauId { get; set; }
        /// <summary>
        /// Obtient ou défini le nom complet du bureau
        /// </summary>
        public string OfficeFullName
        {
            get
            {
                // The Office getters return an empty string when no office was resolved, so
                // bindings never hit a null reference.
                if (Office != null) return Office.FullName;
                else return string.Empty;
            }
        }
        /// <summary>
        /// Obtient ou défini le premier phone du bureau
        /// </summary>
        public string OfficeFirstPhone
        {
            get
            {
                if (Office != null) return Office.FirstPhone;
                else return string.Empty;
            }
        }
        /// <summary>
        /// Obtient ou défini le premier courriel du bureau
        /// </summary>
        public string OfficeFirstEmail
        {
            get
            {
                if (Office != null) return Office.FirstEmail;
                else return string.Empty;
            }
        }
        /// <summary>
        /// Obtient ou défini le premier addresse du bureau
        /// </summary>
        public string OfficeFirstAddress
        {
            get
            {
                if (Office != null) return Office.FirstAddress;
                else return string.Empty;
            }
        }
        /// <summary>
        /// Obtient ou défini le premier fax du bureau
        /// </summary>
        public string OfficeFax
        {
            get
            {
                if (Office != null) return Office.FirstFax;
                else return string.Empty;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Initialise le model à partir du model du wizard de relevé de compte
        /// </summary>
        /// <param name="wizardModel"></param>
        private void LoadData(AccountStatementWizardModel wizardModel)
        {
            //
            // Date
            this.StatementDate = wizardModel.ParametersData.StatementDate;
            // ShowTransAfter is stored as TransDateLimit; the limit is the date after which
            // transactions are shown.
            this.TransDateLimit = wizardModel.ParametersData.ShowTransAfter;
            this.DaysToConsiderBefore = wizardModel.ParametersData.DaysToConsiderBefore;


            //
            // Information de l'étude
            InfoBureauModel infoBureau = null;
            InfoBureau infoBureauBO = null;

            #region  Chargement de l"information de l'étude
            // The office is taken from the first available file only; when the statement covers
            // several files, the office details of the others are not used.
            if (wizardModel.AvailablesMatters.Any())
            {
                int firstMatterId = wizardModel.AvailablesMatters.First().MatterId;
                OBVATO.Core.DataObjects.Matter firstMatter = OBVATO.Utilities.Singleton<OBVATO.Core.DataObjects.MatterCreator>.Instance.Create(firstMatterId, wizardModel.Context);

                // An InfoBureauId of zero or less means the file has no office, and the context's
                // current office is used instead.
                if (firstMatter != null && firstMatter.InfoBureauId > 0)
                {
                    infoBureauBO = OBVATO.Utilities.Singleton<OBVATO.Core.DataObjects.InfoBureauCreator>.Instance.Create(firstMatter.InfoBureauId, wizardModel.Context);
                }
            }

            //assure qu'on a un info bureau
            if (infoBureauBO == null)
                infoBureauBO = wizardModel.Context.GetCurrentInfoBureau();


            // When no office can be found at all, HeaderContent, Office, CityAndDate and
            // InfoBureauId keep their defaults and the report prints no office block.
            if (infoBureauBO != null)
            {
                this.InfoBureauId = infoBureauBO.Id;
                infoBureau = new InfoBureauModel(infoBureauBO);
                //On set l'entête du rapport ici, évite un aller-retour vers le serveur à la visualisation du rapport
                this.HeaderContent = infoBureau.InvoiceAccountStatementHeader;
                this.Office = new RpActorItem(infoBureauBO, true);

                //Date + ville
                if (this.StatementDate != null)
                {
                    // French gives "5 mars 2024" order; every other language gets the English
                    // "March 5, 2024" order. Both come from the current culture.
                    String dateFormat = CultureInfo.CurrentCulture.TwoLetterISOLanguageName.Equals("fr",StringComparison.OrdinalIgnoreCase) ? "d MMMM yyyy" : "MMMM d, yyyy";

                    // CityAndDate starts as the date alone and stays that way if no city is found
                    // below.
                    this.CityAndDate = this.StatementDate.Value.ToString(dateFormat);

                    //trouver l'addresse de l'info bureau
                    var add = infoBureau.AddressRef as NorthAmericanAddress;
                    // Fallback order: the office's own address, then a headquarters address still
                    // valid on the statement date, then any North American address of the office
                    // actor.
                    if (add == null && infoBureauBO.ActorRef != null)
                    {
                        // An address with no end date counts as never ending, through
                        // DateTime.MaxValue.
                        add = infoBureauBO.ActorRef.Addresses.OfType<NorthAmericanAddress>().FirstOrDefault(x => x.Type != null && x.Type.SystemId == MoralActorAddressSystemIds.Headquarters && x.End.GetValueOrDefault(DateTime.MaxValue) >= StatementDate.GetValueOrDefault());
                    }

                    if (add == null && infoBureauBO.ActorRef != null)
                    {
                        add = infoBureauBO.ActorRef.Addresses.OfType<NorthAmericanAddress>().FirstOrDefault();
                    }

                    //si on a trouvé l'info bureau on prend la ville dedans
                    if (add != null)
                    {
                        // The city is prefixed only when it is not empty, giving "City, le 5 mars
                        // 2024" in French or "City, March 5, 2024" otherwise.
                        if (!string.IsNullOrEmpty(add.City))
                        {
                            this.CityAndDate = CultureInfo.CurrentCulture.TwoLetterISOLanguageName.Equals("fr", StringComparison.OrdinalIgnoreCase) ? add.City + ", le " + this.CityAndDate : add.City + ", " + this.CityAndDate;
                        }
                    }
                }
            }
            #endregion

            //
            // Options
            AccountStatementTemplateModel template = wizardModel.ParametersData.TemplateModelRef;
            // Options always replaces any existing value. The template is dereferenced without a
            // null check, so a wizard model without a TemplateModelRef throws here.
            this.Options = new RpStatementOptions();
            this.Options.PrintBalanceToPaidByInvoice = template.PrintBalanceToPaidByInvoice;
            this.Options.PrintCumulativeBalance = template.PrintCumulativeBalance;
            this.Options.PrintHeading = template.PrintHeading;
            this.Options.PrintInvoiceDetailsAndPayments = template.PrintInvoiceDetailsAndPayments;
            // This uses a case-sensitive comparison, unlike the date-format check above, which
            // ignores case.
            if (CultureInfo.CurrentCulture.TwoLetterISOLanguageName == "fr")
                this.Options.StatementMessage = template.FrenchStatementMessage;
            else
                this.Options.StatementMessage = template.EnglishStatementMessage;
            this.Options.ChargeInterest = wizardModel.ParametersData.TemplateModelRef.ChargeInterest;
            this.Options.ExcludePaidInvoice = wizardModel.ParametersData.TemplateModelRef.ExcludePaidInvoice;
            this.Options.StatementByClient = wizardModel.ParametersData.TemplateModelRef.StatementByClient;

            this.Options.PrintPayorsBreakdown = wizardModel.ParametersData.TemplateModelRef.PrintPayorsBreakdown;

            //on active l'option si la licence le permet
            ILicencingValidator licencingValidator = wizardModel.Context["LicencingValidator"] as ILicencingValidator;
            // The per-payer balance detail depends only on the licence, not on the template; with
            // no validator in the context it is off.
            this.Options.DetailPayorsBalance = licencingValidator != null && licencingValidator.IsRegistered("PAYMENT_MULT");

            // Clients
            this.Clients = new List<RpAccountStatementClientRow>();
        }
        #endregion
    }
}
