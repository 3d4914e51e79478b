/*
 * Presents a Matter as an editable set of billing parameters: invoice and project-report
 * templates, tax group, invoice note, invoice addresses and emails, LEDES, payment terms,
 * referencements, payers and fees. Most properties read and write either the matter's
 * MatterParameterBaseMetaData or the Matter itself, and raise PropertyChanged only when the value
 * actually changes. The Client* properties expose the main client's values so they can be shown
 * beside the matter's own. Related models are built lazily on first read and cached in fields,
 * many of which DetachData clears. The constructor calls LoadHeritances to record the office and
 * client template ids. Save validates first, then writes the matter data, each payer and the
 * payment terms inside one storage transaction, stopping at the first status that is not Ok.
 */
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.BenchmarkTrust;
using OBVATO.Core.BusinessTools.BillingForm;
using OBVATO.Core.BusinessTools.Consigno;
using OBVATO.Core.BusinessTools.DocumentGeneration;
using OBVATO.Core.BusinessTools.FeeTarif;
using OBVATO.Core.BusinessTools.Finance;
using OBVATO.Core.BusinessTools.POSTaxes;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataObjects.Finance.Common;
using OBVATO.Core.DataObjects.Finance.Common.Accounting;
using OBVATO.Core.DataObjects.Finance.Common.FEE;
using OBVATO.Core.DataObjects.Finance.Common.Taxes;
using OBVATO.Core.DataObjects.MultiEntities;
using OBVATO.Core.DataObjects.RoleStringRepresentation;
using OBVATO.Core.DataObjects.Tracking;
using OBVATO.Core.DataObjects.Validation;
using OBVATO.Core.DocGenerator.Languages;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.DocGenerator.DataObjects.DocumentClass;
using OBVATO.Core.DocGenerator.DataObjects.DocumentType;
using OBVATO.Core.DocGenerator.DataObjects.ProjectFile;
using OBVATO.Core.DocGenerator.DataObjects.ProjectTab;
using OBVATO.Core.Filter;
using OBVATO.Core.IncorporationDataObjects;
using OBVATO.Core.MetaData;
using OBVATO.Core.Storage;
using static OBVATO.Core.Storage.DbStorage;
using OBVATO.Core.Storage.Parameters;
using OBVATO.Core.StringComputerItems;
using OBVATO.Core.StringComputerItems.Finance;
using OBVATO.Licensing;
using OBVATO.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Classes;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// Expects Data to be a Matter: the Matter property casts Data, and almost every member reads
    /// through it or through MatterParameters.
    /// </summary>
    public class MatterParametersModel : BusinessObjectModel
    {
        #region Class members

        /// <summary>
        /// Template ids inherited from the office (InfoBureau) and from the main client. Only
        /// LoadHeritances sets them, and they are exposed read-only. They are never written into
        /// MatterParameters.
        /// </summary>
        private int? m_HeritedOfficeInvoiceProjectTemplateId;
        private int? m_HeritedClientInvoiceProjectTemplateId;
        private int? m_HeritedOfficeInvoiceTemplateId;
        private int? m_HeritedClientInvoiceTemplateId;

        /// <summary>
        /// Filled on the first read of TaxGroupClassificationAvailable, using the
        /// TaxGroupClassificationId current at that moment, and kept after that.
        /// </summary>
        private List<ClassificationItem> m_TaxGroupClassificationAvailable;

        /// <summary>
        /// Stays null while LEDES is disabled for the context; the getter checks again on every
        /// read until it builds the model.
        /// </summary>
        private LEDESMatterModel m_LedesModel;


        #region Paiment

        /// <summary>
        /// Null until first read, and it stays null when the user lacks LedgerPPA access. Save,
        /// IsValid and FillErrorMsg then skip payment terms.
        /// </summary>
        private PPAInfoModel m_PPAInfoModel;

        #endregion

        #region Reference
        /// <summary>
        /// Nullable so that null means the licence has not been checked yet; after the first check
        /// the result is reused.
        /// </summary>
        private Boolean? m_HasReferencementAcces;
        /// <summary>
        /// Holds the main client's referencements, or an empty collection when the matter has no
        /// main client or client record.
        /// </summary>
        private ReferencementCollection m_ClientReferencements;

        #endregion

        #region Payers
        /// <summary>
        /// Built once from the matter's payer intervenors and sorted. Save iterates it, and
        /// ValidatePayers sums its percentages.
        /// </summary>
        private List<PayerCollectionItemModel> m_Payers;

        private Boolean? m_HasAccessToPayerReference;
        
        /// <summary>
        /// Null means the value has not been read from metadata yet. The setter keeps its value
        /// here until Save copies it into the metadata.
        /// </summary>
        private Boolean? m_IsSolidarityPayers;

        #endregion

        #region Fees

        private TarifCollectionModel m_MatterFees;

        #endregion

        #endregion

        #region Constructor

        /// <summary>
        /// LoadHeritances runs right after the base constructor, so Data must already resolve to a
        /// Matter. LoadHeritances dereferences Matter.InfoBureauRef without a null check.
        /// </summary>
        public MatterParametersModel(Matter matter)
            : base(matter)
        {
            LoadHeritances();
        }

        #endregion

        #region Public members

        /// <summary>
        /// Evaluated on every read with no caching, so it reflects the matter's current state.
        /// </summary>
        public bool CanEdit
        {
            get
            {
                return BTMatter.CanEditMatter(Matter);
            }
        }

        #region Invoice

        /// <summary>
        /// Wraps the matter's own credit limit settings. It is built on first read and cleared by
        /// DetachData.
        /// </summary>
        CreditLimitInfoModel m_CreditLimitInfo;
        public CreditLimitInfoModel CreditLimitInfo
        {
            get
            {
                if (m_CreditLimitInfo == null)
                {
                    m_CreditLimitInfo = new CreditLimitInfoModel(MatterParameters.CreditLimitInfo, Context);
                }
                return m_CreditLimitInfo;
            }
        }

        CreditLimitInfoModel m_ClientCreditLimitInfo;
        /// <summary>
        /// Cached only when the client's model reports UseCreditLimit true. Otherwise the property
        /// returns null, and the model is rebuilt on the next read while a client exists.
        /// </summary>
        public CreditLimitInfoModel ClientCreditLimitInfo
        {
            get
            {
                if (m_ClientCreditLimitInfo == null && Client != null)
                {
                    var creditLimitInfo = new CreditLimitInfoModel(Client.CreditLimitInfo, Context);
                    if (creditLimitInfo.UseCreditLimit == true)
                    {
                        m_ClientCreditLimitInfo = creditLimitInfo;
                    }
                }
                return m_ClientCreditLimitInfo;
            }
        }

        public int? InvoiceTemplateId
        {
            get { return MatterParameters.InvoiceTemplateId; }
            // Clears the cached template and also notifies InvoiceTemplateName, so a bound display
            // reloads the name for the new id.
            set
            {
                var old = MatterParameters.InvoiceTemplateId;
                if (old != value)
                {
                    MatterParameters.InvoiceTemplateId = value;
                    m_InvoiceTemplate = null;
                    NotifyPropertyChanged("InvoiceTemplateId");
                    NotifyPropertyChanged("InvoiceTemplateName");
                }

            }
        }
        public int? InvoiceProjectTemplateId
        {
            get { return MatterParameters.InvoiceProjectTemplateId; }
            // Works the same way as InvoiceTemplateId: it drops the cached report template so
            // InvoiceProjectReportTemplateName reloads for the new id.
            set
            {
                var old = MatterParameters.InvoiceProjectTemplateId;
                if (old != value)
                {
                    MatterParameters.InvoiceProjectTemplateId = value;
                    m_InvoiceProjectReportTemplate = null;
                    NotifyPropertyChanged("InvoiceProjectTemplateId");
                    NotifyPropertyChanged("InvoiceProjectReportTemplateName");


                }
            }
        }

        /// <summary>
        /// The four Herited* properties return what LoadHeritances found. Null means the office or
        /// client had no such template; the client variants are also null when no client record
        /// exists.
        /// </summary>
        public int? HeritedOfficeInvoiceProjectTemplateId
        {
            get { return m_HeritedOfficeInvoiceProjectTemplateId; }
        }

        public int? HeritedClientInvoiceProjectTemplateId
        {
            get { return m_HeritedClientInvoiceProjectTemplateId; }
        }
        public int? HeritedOfficeInvoiceTemplateId
        {
            get { return m_HeritedOfficeInvoiceTemplateId; }
        }

        public int? HeritedClientInvoiceTemplateId
        {
            get { return m_HeritedClientInvoiceTemplateId; }
        }

        public List<ClassificationItem> TaxGroupClassificationAvailable
        {
            get
            {
                // Asks BTTax for the classifications that fit the current tax group id; later
                // changes to TaxGroupClassificationId do not rebuild this list.
                if (m_TaxGroupClassificationAvailable == null)
                    m_TaxGroupClassificationAvailable = BTTax.GetAvailableTaxGroupClassification(Context, this.TaxGroupClassificationId);
                return m_TaxGroupClassificationAvailable;
            }
        }

        public int? TaxGroupClassificationId
        {
            get
            {
                return MatterParameters.TaxGroupClassificationItemId;
            }
            set
            {
                var old = MatterParameters.TaxGroupClassificationItemId;
                if (old != value)
                {
                    MatterParameters.TaxGroupClassificationItemId = value;
                    NotifyPropertyChanged("TaxGroupClassificationId");
                }
            }
        }

        /// <summary>
        /// Like the other Client* properties, this falls back when the matter has no main client:
        /// null for ids, false for flags, empty for the note.
        /// </summary>
        public int? ClientTaxGroupClassificationId
        {
            get
            {
                if (Client != null)
                {
                    return Client.TaxGroupClassificationItemId;
                }
                else
                    return null;
            }
        }

        /// <summary>
        /// Nullable, unlike ClientUseOfficeTax, so the matter can leave the choice unset.
        /// </summary>
        public bool? UseOfficeTax
        {
            get
            {
                return MatterParameters.UseOfficeTax;
            }
            set
            {
                var old = MatterParameters.UseOfficeTax;
                if (old != value)
                {
                    MatterParameters.UseOfficeTax = value;
                    NotifyPropertyChanged("UseOfficeTax");
                }
            }
        }

        public bool ClientUseOfficeTax
        {
            get
            {
                if (Client != null)
                {
                    return Client.UseOfficeTax;
                }
                else
                    return false;
            }
        }

        public string InvoiceNote
        {
            get
            {
                return MatterParameters.InvoiceNote;
            }
            set
            {
                if (MatterParameters.InvoiceNote != value)
                {
                    MatterParameters.InvoiceNote = value;
                    NotifyPropertyChanged("InvoiceNote");
                }
            }
        }

        public string ClientInvoiceNote
        {
            get
            {
                if (Client != null)
                {
                    return Client.InvoiceNote;
                }
                else
                    return string.Empty;
            }
        }

        /// <summary>
        /// LoadHeritances may preload this with an inherited template while InvoiceTemplateId is
        /// still null or 0. InvoiceTemplateName then shows the inherited template's name.
        /// </summary>
        FinancialTemplate m_InvoiceTemplate;
        public LocalizableString InvoiceTemplateName
        {
            get
            {
                // Creates the template only when the cache is empty and an id is set; with
                // neither, the name is null.
                if (m_InvoiceTemplate == null && InvoiceTemplateId.HasValue)
                {
                    m_InvoiceTemplate = Singleton<FinancialTemplateCreator>.Instance.Create(InvoiceTemplateId.Value, Context);
                }

                return m_InvoiceTemplate != null ? m_InvoiceTemplate.Name : null;
            }
        }

        ReportTemplate m_InvoiceProjectReportTemplate;
        public LocalizableString InvoiceProjectReportTemplateName
        {
            get
            {
                if (m_InvoiceProjectReportTemplate == null && InvoiceProjectTemplateId.HasValue)
                {
                    m_InvoiceProjectReportTemplate = Singleton<ReportTemplateCreator>.Instance.Create(InvoiceProjectTemplateId.Value, Context);
                }
                return m_InvoiceProjectReportTemplate != null ? m_InvoiceProjectReportTemplate.Name : null;
            }
        }

        /// <summary>
        /// Writable view of Matter.RestrictFeeImposition; RestrictFeeImposition further down
        /// returns the same flag read-only.
        /// </summary>
        public bool RestrictFeeImpostion
        {
            get
            {
                return Matter.RestrictFeeImposition;
            }
            set
            {
                if (!Matter.RestrictFeeImposition.Equals(value))
                {
                    Matter.RestrictFeeImposition = value;
                    NotifyPropertyChanged("RestrictFeeImpostion");
                }
            }
        }

        public MatterInvoiceAddressCollectionModel InvoiceAddresses
        {
            get
            {
                if (m_InvoiceAddresses == null)
                {
                    // Built once from the matter parameters' address list. IsValid and
                    // FillErrorMsg read this property, so validation always creates it.
                    m_InvoiceAddresses = new MatterInvoiceAddressCollectionModel(Matter, Context, MatterParameters.InvoiceAddresses);
                }
                return m_InvoiceAddresses;
            }
        }

        public bool UseJurisZone
        {
            get
            {
                return MatterParameters.UseJurisZone;
            }
            set
            {
                if (!MatterParameters.UseJurisZone.Equals(value))
                {
                    MatterParameters.UseJurisZone = value;
                    NotifyPropertyChanged("UseJurisZone");
                }
            }
        }

        public bool UseJurisZoneStatement
        {
            get
            {
                return MatterParameters.UseJurisZoneStatement;
            }
            set
            {
                if (!MatterParameters.UseJurisZoneStatement.Equals(value))
                {
                    MatterParameters.UseJurisZoneStatement = value;
                    NotifyPropertyChanged("UseJurisZoneStatement");
                }
            }
        }

        public MatterInvoiceEmailCollectionModel InvoiceEmails
        {
            get
            {
                if (m_InvoiceEmails == null)
                {
                    // Built once from the matter parameters' email list, in the same way as
                    // InvoiceAddresses.
                    m_InvoiceEmails = new MatterInvoiceEmailCollectionModel(Matter, Context, MatterParameters.InvoiceEmails);
                }
                return m_InvoiceEmails;
            }
        }

        public LEDESMatterModel LedesModel
        {
            get
            {
                if (m_LedesModel == null && BTLEDES.LEDESIsEnabled(Context))
                {
                    m_LedesModel = new LEDESMatterModel(Context, Matter);
                }
                return m_LedesModel;
            }
            set
            {
                // Compares by reference, so assigning a different model instance always raises the
                // notification.
                if (m_LedesModel != value)
                {
                    m_LedesModel = value;
                    NotifyPropertyChanged("LedesModel");
                }
            }
        }
        #endregion

        #region Paiment

        public PPAInfoModel PPAInfoModel
        {
            get
            {
                // Checks LedgerPPA permission at level 1 on each read while the model is not yet
                // built. Without access the property returns null.
                if (m_PPAInfoModel == null && Singleton<PermissionManager>.Instance.HasAccess(FeatureIds.LedgerPPA, 1, Context))
                {
                    var ppa = new PPAInfo(Context);
                    // When no PPAInfo row exists for this matter, or the load fails, it starts a
                    // new record of kind SetAmount linked to the matter. Save then writes it as
                    // new.
                    if (ppa.Load(new Criterion(LedgerEntity.PPAInfo, PPAInfoAttributes.MatterId, Matter.Id)) != Status.Ok)
                    {
                        ppa.PPAKind = PPAKindType.SetAmount;
                        ppa.MatterRef = Matter;
                    }
                    // Starts change tracking after loading or defaulting, so only later edits
                    // count as changes.
                    ppa.StartTracker();
                    m_PPAInfoModel = new PPAInfoModel(ppa);
                }
                return m_PPAInfoModel;
            }
        }
        #endregion

        #region Reference
        public Boolean HasReferencementAcces
        {
            get
            {
                if (!m_HasReferencementAcces.HasValue)
                {
                    LicensingModule licences = LicensingModule.GetLicensingModule(Context);
                    // Result of the "REF" licence check, cached for the lifetime of the model.
                    m_HasReferencementAcces = licences.IsRegistered("REF");
                }

                return m_HasReferencementAcces.Value;
            }
        }

        public ReferencementCollection Referencements
        {
            get
            {
                return Matter.Referencements;
            }
        }

        public ReferencementCollection ClientReferencements
        {
            get
            {
                if (m_ClientReferencements == null)
                {
                    // Starts empty, so callers get a usable collection when the matter has no main
                    // client or client record. That empty result is cached too.
                    m_ClientReferencements = new ReferencementCollection(Context);

                    Intervenor mainClient = BTIntervenor.GetClient(Matter);
                    if (mainClient != null)
                    {
                        ClientBO actorClient = BTActor.GetClientBO(mainClient.Actor, false);
                        if (actorClient != null)
                        {
                            // Builds a full ClientModel only to borrow its referencements, which
                            // then replace the empty collection.
                            ClientModel mainClientModel = new ClientModel(actorClient, mainClient.Actor);

                            m_ClientReferencements = mainClientModel.Referencements;
                        }
                    }
                }

                return m_ClientReferencements;
            }
        }

        #endregion

        #region Payers

        public List<PayerCollectionItemModel> Payers
        {
            get
            {
                int cent = 100;

                // Add Payers
                if (m_Payers == null)
                {
                    // Each payer intervenor becomes an item model. The default below is applied
                    // before sorting, so it does not depend on the order.
                    m_Payers = BTIntervenor.GetPayers(Matter).Select(x => new PayerCollectionItemModel(x)).ToList();

                    // Si une seul payeur,prendra 100% par défaut
                    if (m_Payers.Count == 1)
                    {
                        m_Payers.First().IsIncluded = true;
                        m_Payers.First().LedgerPercentValue = cent;
                    }

                    // Sorts with PayerCollectionItemModel.CompareMethod wrapped in a
                    // DelegateComparer, and keeps the sorted copy as the cached list.
                    m_Payers = m_Payers.OrderBy(x => x, new DelegateComparer<PayerCollectionItemModel>(PayerCollectionItemModel.CompareMethod)).ToList();
                }
                return m_Payers;
            }
        }

        public bool HasAccessToPayerReference
        {
            get
            {
                if (m_HasAccessToPayerReference != null)
                {
                    return m_HasAccessToPayerReference.Value;
                }
                else
                {
                    // Result of the "PAYER_REF" licence check, cached after the first read.
                    m_HasAccessToPayerReference = LicensingModule.GetLicensingModule(Context).IsRegistered("PAYER_REF");
                    return m_HasAccessToPayerReference.Value;
                }
            }
        }

        public bool IsSolidarityPayers
        {
            get
            {
                    if (m_IsSolidarityPayers == null)
                    {
                        // Reads the flag only when the matter's parameter metadata is a
                        // MatterParameterBaseMetaData. Otherwise the field stays null and the
                        // getter returns false.
                        if (Matter != null && Matter.MatterParameterMetaData != null
                            && Matter.MatterParameterMetaData.MetaDataObject != null && Matter.MatterParameterMetaData.MetaDataObject is MatterParameterBaseMetaData)
                        {
                            m_IsSolidarityPayers = (Matter.MatterParameterMetaData.MetaDataObject as MatterParameterBaseMetaData).IsSolidarityPayers;
                        }
                    }

                    return m_IsSolidarityPayers.GetValueOrDefault();
                
            }
            set
            {
                // Stores the value only in the field. The metadata is updated in Save, inside the
                // transaction and before Data.Save.
                var old = m_IsSolidarityPayers;
                if (old != value)
                {
                    m_IsSolidarityPayers = value;
                    NotifyPropertyChanged("IsSolidarityPayers");
                }
            }
        }

        #endregion

        #region Fees

        public TarifCollectionModel MatterFees
        {
            get
            {
                if (m_MatterFees == null)
                {
                    // Wraps Matter.Fees. IsValid and FillErrorMsg both read this property, so they
                    // create it if needed.
                    m_MatterFees = new TarifCollectionModel(Matter.Fees);
                }
                return m_MatterFees;
            }
        }

        public int? MatterFeeLevelId
        {
            get { return Matter.MatterFeeLevelId; }
            set
            {
                var old = Matter.MatterFeeLevelId;
                if (old != value)
                {
                    Matter.MatterFeeLevelId = value;

                    NotifyPropertyChanged("MatterFeeLevelId");
                }
            }
        }

        public string MatterFeeLevelValue
        {
            get
            {
                if (MatterFeeLevelId.HasValue)
                {
                    // Looks up the classification on every read with no cache. The value is its
                    // PathValue, or null when the lookup returns nothing.
                    ClassificationItem feeLevelClassification = Singleton<ClassificationItemCreator>.Instance.Create(MatterFeeLevelId.Value, Context);
                    return feeLevelClassification != null ? feeLevelClassification.PathValue : null;
                }
                else
                    return null;
            }
        }

        public int? ClientFeeLevelId
        {
            get 
            {
                if (Client != null)
                {

                    return Client.ClientFeeLevelId;
                }
                else
                    return null;
            }
        }

        public string ClientFeeLevelValue
        {
            get
            {
                if (ClientFeeLevelId.HasValue)
                {
                    // Same lookup as MatterFeeLevelValue, but for the client's fee level id. It is
                    // null when there is no client or no level.
                    ClassificationItem feeLevelClassification = Singleton<ClassificationItemCreator>.Instance.Create(ClientFeeLevelId.Value, Context);
                    return feeLevelClassification != null ? feeLevelClassification.PathValue : null;
                }
                else
                    return null;
            }
        }

        public bool RestrictFeeLevel
        {
            get
            {
                return Matter.RestrictFeeLevel;
            }
            set
            {
                if (!Matter.RestrictFeeLevel.Equals(value))
                {
                    Matter.RestrictFeeLevel = value;
                    NotifyPropertyChanged("RestrictFeeLevel");
                }
            }
        }

        public bool ClientRestrictFeeLevel
        {
            get
            {
                if (Client != null)
                {
                    return Client.RestrictFeeLevel;
                }
                else
                    return false;
            }
        }

        public bool UseMatterFeeLevel
        {
            get
            {
                return Matter.UseMatterFeeLevel;
            }
            set
            {
                if (!Matter.UseMatterFeeLevel.Equals(value))
                {
                    Matter.UseMatterFeeLevel = value;
                    NotifyPropertyChanged("UseMatterFeeLevel");
                }
            }
        }

        public Boolean RestrictFeeImposition
        {
            get { return Matter.RestrictFeeImposition; }
        }

        public Boolean HasFeeImpositions
        {
            // Queries BTFee on every read, so the result reflects impositions stored at that
            // moment.
            get { return BTFee.HasAnyImposition(Context, Matter.Id); }
        }
        #endregion

        #endregion

        /// <summary>
        /// Returns DataNotLoaded without Data and ObjectNotValid when IsValid fails. Otherwise it
        /// returns the transaction's result, which is the first status that is not Ok, or Ok.
        /// </summary>
        public override Status Save()
        {
            if (Data != null)
            {
                if (IsValid())
                {
                    // Everything below runs in one storage transaction. The two boolean arguments
                    // are passed as they are to Context.Storage.Transaction.
                    return Context.Storage.Transaction(delegate()
                    {
                        // Copies a locally set or read solidarity flag into the metadata before
                        // Data.Save, so the flag is saved with the matter parameters.
                        if (m_IsSolidarityPayers.HasValue && Matter.MatterParameterMetaData != null
                            && Matter.MatterParameterMetaData.MetaDataObject != null && Matter.MatterParameterMetaData.MetaDataObject is MatterParameterBaseMetaData)
                        {
                            (Matter.MatterParameterMetaData.MetaDataObject as MatterParameterBaseMetaData).IsSolidarityPayers = m_IsSolidarityPayers.Value;
                        }

                        Status status = Data.Save();

                        if (status != Status.Ok)
                            return status;

                        // Saves every payer, including payers that are not included, so their
                        // IsIncluded and percentage values are saved too. The first failure stops
                        // the loop.
                        foreach (PayerCollectionItemModel payerModel in Payers)
                        {
                            status = payerModel.Save();
                            if (status != Status.Ok)
                                return status;
                        }

                        // Saves payment terms only if the model was built, either by reading
                        // PPAInfoModel or by IsValid, which reads it before this point.
                        if (m_PPAInfoModel != null && status == Status.Ok)
                        {
                            status = m_PPAInfoModel.Save();
                        }
                        return status;
                    }, true, false);
                }
                else
                    return Status.ObjectNotValid;
            }
            return Status.DataNotLoaded;
        }

        #region Protected members

        protected override void AttachData()
        {
            base.AttachData();
            // Passes null as the property name, which PropertyChanged listeners conventionally
            // treat as every property changing, so bindings re-read after new data is attached.
            NotifyPropertyChanged(null);
        }

        protected override void DetachData()
        {
            base.DetachData();
            // Clears cached views of the old data so the next reads rebuild them from the newly
            // attached Data.
            m_Matter = null;
            m_MatterParameters = null;
            m_CreditLimitInfo = null;
            m_InvoiceTemplate = null;
            m_InvoiceEmails = null;
            m_InvoiceAddresses = null;

            m_MatterModel = null;
            m_PPAInfoModel = null;

            m_MatterFees = null;
        }

        public override bool IsValid()
        {
            // Runs every check even after one fails, so each sub-model records its own errors for
            // GetErrorMsg. Reading PPAInfoModel here may load it.
            Boolean res = base.IsValid();

            if (!MatterModel.IsValid())
            {
                res = false;
            }

            if (!InvoiceAddresses.IsValid())
            {
                res = false;
            }

            if (!InvoiceEmails.IsValid())
            {
                res = false;
            }

            if(!MatterFees.IsValid())
            {
                res = false;
            }

            if (PPAInfoModel != null && !PPAInfoModel.IsValid())
            {
                res = false;
            }

            return res;
        }

        protected override void InitializeValidationManager()
        {
            // Ties the "Payers" key to ValidatePayers; the base validation calls it when IsValid
            // runs.
            ValidationManager.Register("Payers",new ValidationRuleMethod(ValidatePayers));           
        }

        protected void ValidatePayers(ValidationResult result)
        {
            int cent = 100;
            Boolean error = true;
            // Matters with MatterTypeSystemId 14 or 18 skip payer validation completely and leave
            // result untouched.
            if (Matter.MatterTypeSystemId == 14 || Matter.MatterTypeSystemId == 18)
                return;
            // With no included payer, the selection error is reported and the percentage check is
            // not reached.
            if (!Payers.Any(x => x.IsIncluded))
            {
                result.ErrorMessage = ModelStrings.InvoiceSelectPayersErr;
            }
            else
            {
                if (!IsSolidarityPayers)
                {


                    if ((decimal?)cent != Payers.Sum(x => x.IsIncluded ? x.LedgerPercentValue : 0) )
                        error = false;

                }
                if (!error)
                {
                    result.ErrorMessage = ModelStrings.InvoicePayersRepartErr;
                }
            }
        }

        public override string GetErrorMsg(int errorLevel = 0, string specifiedSeparator = null)
        {
            // Builds this model's errors as a bulleted list, then appends the matter's errors
            // under a MatterErrors heading, with a blank line between when both exist.
            string res = string.Empty;

            string separator = Environment.NewLine + "  • ";

            List<string> strList = new List<string>();
            FillErrorMsg(strList, errorLevel);
            // Drops the empty strings that FillErrorMsg adds for sub-models with no errors, so
            // they produce no blank bullets.
            var strListNotEmpty = strList.Where(x => !string.IsNullOrEmpty(x)).ToList();
            if (strListNotEmpty.Count > 0)
                res += (separator + string.Join(separator, strListNotEmpty));


            // Reads MatterModel directly; its custom metadata validation is turned off when it is
            // created.
            string matterMsg = this.MatterModel.GetErrorMsg(errorLevel);
            if (!string.IsNullOrEmpty(matterMsg))
            {
                if (string.IsNullOrEmpty(res))
                {
                    res += (ModelStrings.MatterErrors + ":" + matterMsg);
                }
                else
                {
                    res += (Environment.NewLine + Environment.NewLine + ModelStrings.MatterErrors + ":" + matterMsg);
                }
            }

            return res;
        }

        protected override void FillErrorMsg(List<string> errors, int errorLevel = 0)
        {
            // A deeper bullet indent used for entries inside each sub-collection's error block.
            string tabChar = "      • ";

            base.FillErrorMsg(errors, errorLevel);

            errors.Add(InvoiceAddresses.GetCollectionErrorMsg(InvoiceAddresses.Name, tabChar, errorLevel));
            errors.Add(InvoiceEmails.GetCollectionErrorMsg(InvoiceEmails.Name, tabChar, errorLevel));
            errors.Add(MatterFees.GetCollectionErrorMsg(MatterFees.Name, tabChar, errorLevel));

            // Payment term errors get a PaymentsTerm heading line. An empty message is still
            // added, and GetErrorMsg filters it out.
            if (PPAInfoModel != null)
            {
                var ppaErrors = PPAInfoModel.GetErrorMsg(errorLevel);
                if (!string.IsNullOrEmpty(ppaErrors))
                {
                    ppaErrors = ModelStrings.PaymentsTerm + Environment.NewLine + ppaErrors;
                }
                errors.Add(ppaErrors);
            }
        }

        protected MatterParameterBaseMetaData MatterParameters
        {
            get
            {
                // Resolves only when the matter's parameter metadata exists and is a
                // MatterParameterBaseMetaData. Otherwise it stays null and is retried on the next
                // read.
                if (m_MatterParameters == null && Matter != null && Matter.MatterParameterMetaData != null)
                {
                    m_MatterParameters = Matter.MatterParameterMetaData.MetaDataObject as MatterParameterBaseMetaData;
                }
                return m_MatterParameters;
            }
        }

        protected Matter Matter
        {
            get
            {
                // Cast once from Data and cached; DetachData resets it so a new Data is cast
                // again.
                if (m_Matter == null)
                {
                    m_Matter = Data as Matter;
                }
                return m_Matter;
            }
        }

        ClientBO m_Client;
        Boolean m_ClientQueried;
        protected ClientBO Client
        {
            get
            {
                // m_ClientQueried makes the client lookup run only once, even when it finds no
                // client, so a later read does not query again.
                if (!m_ClientQueried && m_Client == null && Matter != null)
                {
                    Intervenor mainClient = BTIntervenor.GetClient(Matter);
                    if (mainClient != null)
                    {
                        m_Client = BTActor.GetClientBO(mainClient.Actor, false);
                    }
                    m_ClientQueried = true;
                }

                return m_Client;
            }
        }

        private MatterModel m_MatterModel;
        protected MatterModel MatterModel
        {
            get
            {
                if (m_MatterModel == null && Matter != null)
                {
                    m_MatterModel = MatterModel.Create(Matter);
                    // On ignore la validation de la matière, car dans le contexte des
                    // facturations et des destinataires, seules les honoraires importent
                    // Autrement, des erreurs seraient détectées pour des sections, des rubriquages
                    // ou des intervants non concernés
                    m_MatterModel.DisableMatterCustomMetaDataValidation = true;
                }
                return m_MatterModel;
            }
        }

        private Matter m_Matter;
        private MatterParameterBaseMetaData m_MatterParameters;

        private MatterInvoiceAddressCollectionModel m_InvoiceAddresses;
        private MatterInvoiceEmailCollectionModel m_InvoiceEmails;
        #endregion

        #region Private members

        private void LoadHeritances()
        {
            // Office defaults come first and client defaults second. When the matter has no
            // template of its own, a client template replaces the office one in the cache.
            InfoBureauModel infobureau = new InfoBureauModel(Matter.InfoBureauRef);
            ClientBO clientBO;

            if (infobureau.InvoiceTemplateId.HasValue)
            {
                m_HeritedOfficeInvoiceTemplateId = infobureau.InvoiceTemplateId.Value;


                // A matter template id of null or 0 counts as unset, so the office template is
                // preloaded for display.
                if (InvoiceTemplateId.GetValueOrDefault() == 0)
                {
                    m_InvoiceTemplate = Singleton<FinancialTemplateCreator>.Instance.Create(m_HeritedOfficeInvoiceTemplateId.Value, Context);
                }
            }

            if (infobureau.InvoiceProjectReportTemplateId.HasValue)
            {
                m_HeritedOfficeInvoiceProjectTemplateId = infobureau.InvoiceProjectReportTemplateId.Value;
                // The office project-report template is used only when its id is not 0 and the
                // matter has none of its own.
                if (InvoiceProjectTemplateId.GetValueOrDefault() == 0 && m_HeritedOfficeInvoiceProjectTemplateId != 0)
                {
                    m_InvoiceProjectReportTemplate = Singleton<ReportTemplateCreator>.Instance.Create(m_HeritedOfficeInvoiceProjectTemplateId.Value, Context);
                }
            }



            // The client record comes from the matter's metadata. Without it, only the office
            // values apply.
            clientBO = Matter.GetClientMetaData();
            if (clientBO != null)
            {
                ClientModel clientMod = new ClientModel(clientBO, clientBO.Actor);


                // Unlike the office branch, a client invoice template id of 0 is ignored here.
                if (clientBO.InvoiceTemplateId.GetValueOrDefault(0) != 0)
                {
                    m_HeritedClientInvoiceTemplateId = clientBO.InvoiceTemplateId.Value;

                    // Worked case: the matter has no template, the office has 5 and the client has
                    // 9. Both Herited ids are recorded, and the cached name comes from template 9.
                    if (InvoiceTemplateId.GetValueOrDefault(0) == 0)
                    {
                        m_InvoiceTemplate = Singleton<FinancialTemplateCreator>.Instance.Create(m_HeritedClientInvoiceTemplateId.Value, Context);
                    }
                }

                if (clientBO.InvoiceProjectReportTemplateId.HasValue)
                {
                    m_HeritedClientInvoiceProjectTemplateId = clientBO.InvoiceProjectReportTemplateId.Value;
                    // A client project-report id is recorded even when it is 0, but a template is
                    // created only for a nonzero id, and only when the matter has no id of its
                    // own.
                    if (InvoiceProjectTemplateId.GetValueOrDefault(0) == 0 && m_HeritedClientInvoiceProjectTemplateId != 0)
                    {
                        m_InvoiceProjectReportTemplate = Singleton<ReportTemplateCreator>.Instance.Create(HeritedClientInvoiceProjectTemplateId.Value, Context);
                    }
                }
            }

        }


        #endregion
    }
}
