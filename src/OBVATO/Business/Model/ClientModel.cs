using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.MetaData;
using OBVATO.Licensing;
using OBVATO.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// ClientModel représente un objet métier de l'entité client.
    /// </summary>
    public class ClientModel : BusinessObjectModel, IActorMatterCard
    {
        /// <summary>
        /// Assigned only in the three-argument constructor, after the chained constructor has run.
        /// LoadHeritances therefore always sees false, but AllowDelete reads it lazily and gets the
        /// final value.
        /// </summary>
        private readonly bool _isClosingClientMatter;

        private String m_PeekNumber;
        private bool m_AutomaticNumbering;
        private bool? m_AllowDelete;

        private List<ClassificationItem> m_TaxGroupClassificationAvailable;
        private ClassificationItem m_TaxGroupClassificationSelected;

        private bool? m_HasReferencementAcces;
        private ClassificationItemLinkCollectionModel m_Classifications;

        private int? m_HeritedOfficeInvoiceTemplateId;
        private List<FinancialTemplate> m_AvailableAccountStatementTemplate;
        private int? m_HeritedOfficeAccountStatementTemplateId;
        private FinancialTemplate m_AccountStatementTemplate;

        private int? m_HeritedOfficeInvoiceReportTemplateId;
        private ReportTemplate m_InvoiceProjectTemplate;

        private LEDESClientModel m_LedesModel;
        private MatterInvoiceAddressCollectionModel m_InvoiceAddresses;
        private MatterInvoiceEmailCollectionModel m_InvoiceEmails;
        protected ClientMatter m_Matter;
        protected MatterParameterBaseMetaData m_MatterParameters;

        private Actor m_Actor;
        private EmailRefCollectionModel m_Emails;
        private String m_ResponsibleName;
        private String m_RespondentName;
        private String m_CorrespondingAddressValue;
        private FinancialTemplate m_InvoiceTemplate;
        private CreditLimitInfoModel m_CreditLimitInfo;
        private TarifCollectionModel m_ClientFees;
        #region Constructeurs

        /// <summary>
        /// Constructeur de ClientModel
        /// </summary>
        /// <param name="clientMetaData">Métadonnée contenant les informations du client.</param>
        /// <param name="actor">Métadonnée contenant les informations de l'actor correspondant au client.</param>
        public ClientModel(ClientBO clientMetaData, Actor actor)
            : base(clientMetaData)
        {
            Debug.Assert(actor != null);

            m_Actor = actor;
            _isClosingClientMatter = false;
            // A client saved without a number is shown in automatic mode. Number then displays
            // PeekNumber until a number is assigned.
            if (String.IsNullOrEmpty(clientMetaData.Number))
                AutomaticNumbering = true;

            // Initialiser l'héritage
            LoadHeritances();
        }

        /// <summary>
        /// Constructeur de ClientModel
        /// </summary>
        /// <param name="clientMetaData">Métadonnée contenant les informations du client.</param>
        /// <param name="actor">Métadonnée contenant les informations de l'actor correspondant au client.</param>
        /// <param name="isClosingClientMatter">indique si la carte client est ouverte pour la fermeture du dossier client</param>
        public ClientModel(ClientBO clientMetaData, Actor actor, bool isClosingClientMatter)
            : this(clientMetaData, actor)
        {
            _isClosingClientMatter = isClosingClientMatter;
        }


        #endregion

        #region Propriétés


        /// <summary>
        /// Retourne le nom de l'actor associé au client
        /// </summary>
        public String ActorName
        {
            get { return Actor.DisplayName; }
        }

        /// <summary>
        /// Retourne l'actor du client
        /// </summary>
        public Actor ActorRef
        {
            get { return Actor; }
        }

        /// <summary>
        /// Retourne l'ensemble des adresses de l'actor
        /// </summary>
        public IEnumerable<Address> ActorAddresses
        {
            // An expired address is still listed when it is the client's corresponding address.
            // Without that, CorrespondingAddressRef could not resolve a selection that has since
            // expired.
            get { return Actor.Addresses.Where(x => Client.CorrespondingAddressId == x.Id || !x.IsExpired); }
        }

        /// <summary>
        /// Retourne le numéro du client ou le prochain numéro automatique;
        /// Pour assigner le prochain numéro automatique, on doit plutôt 
        /// retourner null
        /// </summary>
        /// <returns>Le numéro du client.</returns>
        public String Number
        {
            get
            {
                // For a new client with no number this returns the previewed next number. For an
                // existing client with no number, PeekNumber stays null.
                if (String.IsNullOrEmpty(Client.Number))
                    return PeekNumber;
                else
                    return Client.Number;
            }
            set
            {
                if (Client.Number != value)
                {
                    // Typing back the previewed value counts as choosing automatic numbering.
                    // Client.Number is stored as null, so the real number is drawn at save time
                    // rather than the preview being frozen.
                    if (String.IsNullOrEmpty(value) || value == PeekNumber)
                    {
                        Client.Number = null;
                        AutomaticNumbering = true;
                    }
                    else
                    {
                        Client.Number = value;
                        AutomaticNumbering = false;
                    }

                    NotifyPropertyChanged("Number");
                }
            }
        }

        /// <summary>
        /// Retourne le prochain numéro de client si non-modifié
        /// </summary>
        public String PeekNumber
        {
            get
            {
                // The preview is only fetched for new data and is cached. AttachData resets it to
                // null so that a newly attached record fetches its own preview.
                if (null == m_PeekNumber && Data.IsNew)
                {
                    m_PeekNumber = BTNumberExpression.Get("Client", Context).PeekNextNumber();
                }
                return m_PeekNumber;
            }
            set
            {
                if (m_PeekNumber != value)
                {
                    m_PeekNumber = value;
                    NotifyPropertyChanged("PeekNumber");
                    // When a new preview equals the number already stored, the client drops back
                    // to automatic numbering. If Client.Number is already null, the Number setter
                    // does nothing.
                    if (Number == PeekNumber)
                    {
                        Number = null;
                    }
                }
            }
        }

        public bool AutomaticNumbering
        {
            get { return m_AutomaticNumbering; }
            set
            {
                if (m_AutomaticNumbering != value)
                {
                    m_AutomaticNumbering = value;
                    NotifyPropertyChanged("AutomaticNumbering");
                }
            }
        }

        /// <summary>
        /// Identifiant du responsable (Actor dérivé avec hiérarchie approprié)
        /// </summary>
        /// <returns>L'identifiant du responsable.</returns>
        public int? ResponsibleId
        {
            get { return Client.ResponsibleId; }
            set
            {
                if (Client.ResponsibleId != value)
                {
                    // Both cached names are cleared, and RespondentName is reloaded from
                    // RespondentId on its next read.
                    Client.ResponsibleId = value;
                    m_RespondentName = null;
                    m_ResponsibleName = null;
                    NotifyPropertyChanged("ResponsibleId");
                    NotifyPropertyChanged("ResponsibleName");
                    NotifyPropertyChanged("ResponsibleIsActiveEmployee");
                }
            }
        }

        /// <summary>
        /// Indique si l'acteur assigné comme responsable est un employé venant de la table dossierUsager
        /// </summary>
        public bool ResponsibleIsEmployee
        {
            get { return (ResponsibleEmployeeId.GetValueOrDefault() != 0); }
        }

        /// <summary>
        /// Retourne le Id de l'employé  pour l'acteur correspondant au responsable si l'acteur est un employé
        /// </summary>
        public int? ResponsibleEmployeeId
        {
            get
            {
                int? employeeId = null;
                if (ResponsibleId != null)
                {
                    // This is queried on every read with no caching. An employee id of 0 means
                    // "not an employee" and is reported as null, so ResponsibleIsEmployee is false
                    // for both null and 0.
                    employeeId = BTEmployee.GetEmployeeIdFromActorId(ResponsibleId.Value, Context);

                    if (employeeId == 0)
                    {
                        employeeId = null;
                    }
                }
                return employeeId;
            }
        }

        /// <summary>
        /// Nom du responsable, uniquement utilisé en mode consultation
        /// </summary>
        /// <returns></returns>
        public String ResponsibleName
        {
            get
            {
                // An id of 0 is treated like no responsible person. The name stays null if the
                // actor cannot be created, and the lookup is then retried on the next read.
                if ((m_ResponsibleName == null) && ResponsibleId != null && ResponsibleId.Value != 0)
                {
                    Actor responsible = ActorCreator.Instance.Create(ResponsibleId.Value, Context);
                    if (responsible != null)
                    {
                        m_ResponsibleName = responsible.DisplayName;
                    }
                }
                return m_ResponsibleName;
            }
        }

        /// <summary>
        /// Permet de forcer l'utilisation du responsable défini au niveau client à chaque utilisation.
        /// </summary>
        public bool ImposedResponsible
        {
            get { return Client.ImposedResponsible; }
            set
            {
                if (Client.ImposedResponsible != value)
                {
                    Client.ImposedResponsible = value;
                    NotifyPropertyChanged("ImposedResponsible");
                }
            }
        }


        /// <summary>
        /// Identifiant du répondant
        /// </summary>
        /// <returns>L'identifiant du répondant.</returns>
        public int? RespondentId
        {
            get { return Client.RespondentId; }
            set
            {
                if (Client.RespondentId != value)
                {
                    Client.RespondentId = value;
                    m_RespondentName = null;
                    NotifyPropertyChanged("RespondentId");
                    NotifyPropertyChanged("RespondentName");
                }
            }
        }

        /// <summary>
        /// Retourne le nom du répondant
        /// </summary>
        /// <returns>Le nom du répondant.</returns>
        public string RespondentName
        {
            get
            {
                if ((m_RespondentName == null) && RespondentId != null && RespondentId.Value != 0)
                {
                    Actor respondent = ActorCreator.Instance.Create(RespondentId.Value, Context);
                    if (respondent != null)
                    {
                        m_RespondentName = respondent.DisplayName;
                    }
                }
                return m_RespondentName;
            }

            // This only overrides the cached display name. It does not change RespondentId.
            set
            {
                if (m_RespondentName != value)
                {
                    m_RespondentName = value;
                    NotifyPropertyChanged("RespondentName");
                }
            }
        }

        /// <summary>
        /// Adresse de correspondance du client
        /// </summary>
        public Address CorrespondingAddressRef
        {
            get
            {
                // The reference is resolved lazily from the addresses that are still listed, and
                // is matched on CorrespondingAddressId.
                if (Client.CorrespondingAddressRef == null)
                {
                    Client.CorrespondingAddressRef = ActorAddresses.FirstOrDefault(x => x.Id == Client.CorrespondingAddressId);
                }
                return Client.CorrespondingAddressRef;
            }
            set
            {
                // Compared by reference, not by Id. The id and the reference are kept in step, and
                // the formatted-address cache is cleared so CorrespondingAddress is rebuilt.
                if (!ReferenceEquals(Client.CorrespondingAddressRef, value))
                {
                    Client.CorrespondingAddressId = ((value != null) ? value.Id : (int?)null);
                    Client.CorrespondingAddressRef = value;
                    NotifyPropertyChanged("CorrespondingAddressRef");
                    m_CorrespondingAddressValue = null;
                    NotifyPropertyChanged("CorrespondingAddress");
                    // Raised on the data object as well, because only the id and the reference
                    // changed here, not a tracked value of this model.
                    Data.NotifyPropertyChanged("MetaDataObject");
                }
            }
        }

        /// <summary>
        /// Retourne l'adresse de correspondance du client
        /// </summary>
        /// <returns>L'adresse de correspondance.</returns>
        public string CorrespondingAddress
        {
            get
            {
                if (null == m_CorrespondingAddressValue)
                {
                    if (null != CorrespondingAddressRef)
                    {
                        m_CorrespondingAddressValue = CorrespondingAddressRef.FormatedAddress;
                    }
                }
                return m_CorrespondingAddressValue;
            }
        }

        /// <summary>
        /// Téléphone de l'actor cliennt
        /// </summary>
        public Phone CorrespondingPhoneRef
        {
            get
            {
                if (Client.CorrespondingPhoneRef == null)
                {
                    // Unlike addresses, expired phones are not filtered out.
                    Client.CorrespondingPhoneRef = Actor.Phones.FirstOrDefault(x => x.Id == Client.CorrespondingPhoneId);
                }
                return Client.CorrespondingPhoneRef;
            }
            set
            {
                if (!ReferenceEquals(Client.CorrespondingPhoneRef, value))
                {
                    Client.CorrespondingPhoneId = ((value != null) ? value.Id : (int?)null);
                    Client.CorrespondingPhoneRef = value;
                    NotifyPropertyChanged("CorrespondingPhoneRef");
                    Data.NotifyPropertyChanged("MetaDataObject");
                }
            }
        }

        /// <summary>
        /// Retourne le modèle des adresses courriels du client.
        /// </summary>
        /// <returns>Modèle des adresses courriels du client.</returns>
        public EmailRefCollectionModel Emails
        {
            get
            {
                if (null == m_Emails)
                {
                    // The list is built once from EmailIds, and the actor's own Email instances
                    // are reused so that edits made through the actor's emails are shared. An id
                    // not found among the actor's emails is dropped.
                    if (Client.EmailsRef == null)
                    {
                        if (Client.EmailIds != null)
                        {
                            ObservableCollection<Email> emails = new
                                ObservableCollection<Email>();

                            foreach (var emailId in Client.EmailIds)
                            {
                                Email email = Actor.Emails.FirstOrDefault(x => x.Id == emailId);
                                if (null == email)
                                {
                                    // A standalone load is used only to confirm the id; the
                                    // instance kept is still the one from Actor.Emails. An email
                                    // the actor does not own is never added.
                                    Email emailTmp = EmailCreator.Instance.Create(emailId, Context);
                                    if (null != emailTmp)
                                    {
                                        // Récupérer la référence de l'email parmi ceux existant
                                        // Cela évite ensuite dans Email Model de refaire une création de l'email et endommage la référence
                                        // si modifié.
                                        email = Actor.Emails.FirstOrDefault(x => x.Id == emailTmp.Id);
                                    }
                                }
                                if (null != email)
                                {
                                    emails.Add(email);
                                }
                            }
                            Client.EmailsRef = emails;
                        }
                        else
                        {
                            Client.EmailsRef = new ObservableCollection<Email>();
                        }
                        // Attached only when EmailsRef is first built here, so any add or remove
                        // then flags the data object as changed. Save turns the list back into
                        // EmailIds.
                        Client.EmailsRef.CollectionChanged += new NotifyCollectionChangedEventHandler(emailIds_CollectionChanged);
                    }

                    m_Emails = new EmailRefCollectionModel(Client.EmailsRef, Actor.Emails);
                }

                return m_Emails;
            }
        }
       
        /// <summary>
        /// Indique si on peut supprimer le client.
        /// </summary>
        /// <returns>Vrai ou faux.</returns>
        public bool AllowDelete
        {
            get
            {
                // The result and CantDeleteWhy are cached for the lifetime of this model. Creating
                // or deleting matters afterward is not reflected.
                if (m_AllowDelete == null)
                {
                    if (IsNew)
                        m_AllowDelete = true;
                    else
                    {
                        IndexedMatterCollection matters = new IndexedMatterCollection(Context);
                        // Matters the current user cannot see must still block deletion, hence the
                        // unrestricted count.
                        matters.UnrestrictedPermission = true;
                        // Modif pour ne pas bloquer si un contact à ce nom… 
                        // normalement il n'ont pas la même actors
                        Criteria cr = new Criteria();
                        cr.Add(Criterion.Create<IndexedMatterAttributes>(IndexedMatterAttributes.ClientId, Actor.Id));

                        if (_isClosingClientMatter)
                        {
                            // The matter status whose SystemId is MatterStatusClose is looked up
                            // so that closed matters are excluded from the count.
                            ClassificationItem matterStatusClosed = BTMatter.GetMatterStatusList(Context).FirstOrDefault(x => x.SystemId == MatterStatusSystemIds.Done);
                            // On ne supprime pas les dossiers de type facture flat fee et admnistratif
                            // et barrettage facture pour vérifier si contient des factures 
                            if (matterStatusClosed != null)
                            {
                                cr.Add(Criterion.Create(IndexedMatterAttributes.MatterStatusClassificationItemId, matterStatusClosed.Id, Criterion.Operators.Differs));
                                // Flat-fee, superficial and administrative matters are left out of
                                // the count. Those types do not block deletion by themselves.
                                ICriteria hiddenTypeCrit = BTMatter.BuildIndexedMatterExcludeTypeCriteria(cr, Context
                                    , MatterTypeSystemIds.FlatFee
                                    , MatterTypeSystemIds.Superficial
                                    , MatterTypeSystemIds.AdministrativeFile);
                                m_AllowDelete = matters.QueryCount(hiddenTypeCrit) == 0;
                                if (m_AllowDelete == false)
                                {
                                    CantDeleteWhy = ModelStrings.MsgClientUsedInActiveMatters;
                                }
                            }
                        }
                        else
                        {
                            // On ne supprime pas les dossiers de type facture flat fee et admnistratif
                            // et barrettage facture pour vérifier si contient des factures 
                            ICriteria hiddenTypeCrit = BTMatter.BuildIndexedMatterExcludeTypeCriteria(cr, Context
                                , MatterTypeSystemIds.FlatFee
                                , MatterTypeSystemIds.Superficial
                                , MatterTypeSystemIds.AdministrativeFile);
                            m_AllowDelete = matters.QueryCount(hiddenTypeCrit) == 0;
                            if (m_AllowDelete == false)
                            {
                                CantDeleteWhy = ModelStrings.MsgClientUsedInMatters;
                            }

                            // Pour les dossiers flatfee et superficial, on vérifie si existe des factures
                            if (m_AllowDelete == true && Matter != null)
                            {
                                m_AllowDelete = BTMatter.CanDeleteMatter(Matter, out string cantdeleteWhy);
                                CantDeleteWhy = cantdeleteWhy;
                            }
                        }
                    }

                    // An allowed result always ends with an empty reason, whichever branch ran.
                    if (m_AllowDelete == true)
                        CantDeleteWhy = "";
                }

                return m_AllowDelete.Value;
            }
        }
        /// <summary>
        /// Indique pourquoi on ne peut pas supprimer le dossier
        /// </summary>
        public string CantDeleteWhy
        {
            get;
            set;
        }
        /// <summary>
        /// Indique si on peut updtader ou non le matricule
        /// Dans le cas normal le matricule est autorisé sauf si existe des dossiers
        /// </summary>
        public bool AllowChangeNumber
        {
            get
            {
                // The number may change exactly when the client could be deleted, including in the
                // closing-matter mode.
                return AllowDelete;
            }
        }

        /// <summary>
        /// Indique si le client est inactif.
        /// </summary>
        /// <returns>Vrai ou faux.</returns>
        public bool IsInactive
        {
            get { return Client.End.HasValue; }
        }
        /// <summary>
        /// Indique si on peut désactiver le client.
        /// </summary>
        /// <returns>Vrai ou faux.</returns>
        public bool AllowDesactivation
        {
            get
            {
                // An actor that has not been saved yet cannot be deactivated.
                if (m_Actor.IsNew)
                    return false;

                // Queried on every read. Only matters that have a status count; matters with no
                // status do not block deactivation.
                IndexedMatterCollection matters = new IndexedMatterCollection(Context);
                Criteria criteria = new Criteria();
                criteria.Add(Criterion.Create<IndexedMatterAttributes>(
                    IndexedMatterAttributes.ClientId, Actor.Id));
                // 27906 : pour filtrer les dossiers sans état
                criteria.Add(Criterion.Create<IndexedMatterAttributes>(
                    IndexedMatterAttributes.MatterStatusClassificationItemId, null, Criterion.Operators.NotNull));
                return (matters.QueryCount(criteria) == 0);
            }
        }

        /// <summary>
        /// Liste des classifications de taxes disponibles
        /// </summary>
        public List<ClassificationItem> TaxGroupClassificationAvailable
        {
            get
            {
                // The list depends on the tax group at the time of first read and is not refreshed
                // when that group changes.
                if (m_TaxGroupClassificationAvailable == null)
                    m_TaxGroupClassificationAvailable = BTTax.GetAvailableTaxGroupClassification(Context
                        , TaxGroupClassificationId);
                return m_TaxGroupClassificationAvailable;
            }
        }

        /// <summary>
        /// Taxe assignée au client
        /// </summary>
        public ClassificationItem TaxGroupClassificationSelected
        {
            get
            {
                // A null or non-positive id leaves the selection null.
                if (m_TaxGroupClassificationSelected == null && TaxGroupClassificationId > 0)
                    m_TaxGroupClassificationSelected = ClassificationItemCreator.Instance.Create(TaxGroupClassificationId.Value, Context);
                return m_TaxGroupClassificationSelected;
            }
            set
            {
                if (m_TaxGroupClassificationSelected != value)
                {
                    m_TaxGroupClassificationSelected = value;
                    // Only the id is stored on the client; the item itself stays cached in this
                    // model.
                    UpdateTaxGroupClassification(value);
                    NotifyPropertyChanged("TaxGroupClassificationSelected");
                }
            }
        }

        /// <summary>
        /// Identifiant de la taxe (classification)
        /// </summary>
        public int? TaxGroupClassificationId
        {
            get { return Client.TaxGroupClassificationItemId; }
        }

        /// <summary>
        /// Indique si le client suit ou non les taxes du bureau du dossier
        /// </summary>
        public bool UseOfficeTax
        {
            get { return Client.UseOfficeTax; }
            set
            {
                if (Client.UseOfficeTax != value)
                {
                    Client.UseOfficeTax = value;
                    NotifyPropertyChanged("UseOfficeTax");
                }
            }
        }

        /// <summary>
        /// Indique si on a les accès au module de référencement documentaire
        /// </summary>
        public bool HasReferencementAcces
        {
            get
            {
                if (!m_HasReferencementAcces.HasValue)
                {
                    //vérifier les droits d'accès
                    LicensingModule licenceModule = LicensingModule.GetLicensingModule(Context);
                    // The licence check is done once per model instance.
                    m_HasReferencementAcces = licenceModule.IsRegistered("REF");
                }
                return m_HasReferencementAcces.Value;
            }
        }

        /// <summary>
        /// Pour le référencement documentaire
        /// </summary>
        public ReferencementCollection Referencements
        {
            get
            {
                return Client.Referencements;
            }
        }

        /// <summary>
        /// Modèle pour les classifications
        /// </summary>
        public ClassificationItemLinkCollectionModel Classifications
        {
            get
            {
                if (null == m_Classifications)
                {
                    m_Classifications = new ClassificationItemLinkCollectionModel(
                        Client.Classifications);
                }
                return m_Classifications;
            }
        }

        /// <summary>
        /// Collection des exceptions de tarifs
        /// </summary>
        public TarifCollectionModel ClientFees
        {
            get
            {
                if (m_ClientFees == null)
                {
                    // Built over Client.Fees. IsValid and FillErrorMsg both go through this model.
                    m_ClientFees = new TarifCollectionModel(Client.Fees);
                }
                return m_ClientFees;
            }
        }

        /// <summary>
        /// Identifiant pour le tarif facturation
        /// </summary>
        public int? ClientFeeLevelId
        {
            get { return Client.ClientFeeLevelId; }
            set
            {
                if (Client.ClientFeeLevelId != value)
                {
                    Client.ClientFeeLevelId = value;
                    NotifyPropertyChanged("ClientFeeLevelId");
                }
            }
        }

        /// <summary>
        /// Valeure pour le tarif facturation
        /// </summary>
        public string ClientFeeLevelValue
        {
            get
            {
                // Reloaded on every read; null when no level is set or the item cannot be created.
                if (ClientFeeLevelId.HasValue)
                {
                    ClassificationItem clientfeeLevel = ClassificationItemCreator.Instance.Create(ClientFeeLevelId.Value, Context);
                    return (clientfeeLevel != null) ? clientfeeLevel.PathValue : null;
                }
                return null;
            }
        }

        /// <summary>
        /// Indique si on restreint l'utilisation du tarif facturation du compte bancaire sur la carte
        /// </summary>
        public bool RestrictFeeLevel
        {
            get { return Client.RestrictFeeLevel; }
            set
            {
                if (Client.RestrictFeeLevel != value)
                {
                    Client.RestrictFeeLevel = value;
                    NotifyPropertyChanged("RestrictFeeLevel");
                }
            }
        }

        /// <summary>
        /// Indique le seuil pour la creation d'un alert si il est atteint pour Avance et credit
        /// </summary>
        public CreditLimitInfoModel CreditLimitInfo
        {
            get
            {
                if (null == m_CreditLimitInfo)
                {
                    m_CreditLimitInfo = new CreditLimitInfoModel(Client.CreditLimitInfo, Context);
                }
                return m_CreditLimitInfo;
            }
        }

        /// <summary>
        /// Identifiant du template de facture
        /// </summary>
        public int? InvoiceTemplateId
        {
            get { return Client.InvoiceTemplateId; }
            set
            {
                if (Client.InvoiceTemplateId != value)
                {
                    Client.InvoiceTemplateId = value;
                    // The cached template may hold the office's inherited template from
                    // LoadHeritances; clearing it makes the name follow the client's own id.
                    m_InvoiceTemplate = null;
                    NotifyPropertyChanged("InvoiceTemplateId");
                    NotifyPropertyChanged("InvoiceTemplateName");
                }
            }
        }

        public int? HeritedOfficeInvoiceTemplateId
        {
            get { return m_HeritedOfficeInvoiceTemplateId; }
        }

        /// <summary>
        /// Nom du template de facture
        /// </summary>
        public LocalizableString InvoiceTemplateName
        {
            get
            {
                // When InvoiceTemplateId is null, this returns whatever LoadHeritances cached,
                // which is the office's template.
                if (m_InvoiceTemplate == null && InvoiceTemplateId.HasValue)
                {
                    m_InvoiceTemplate = FinancialTemplateCreator.Instance.Create(InvoiceTemplateId.Value, Context);
                }
                return (m_InvoiceTemplate != null) ? m_InvoiceTemplate.Name : null;
            }
        }

        /// <summary>
        /// Liste des templates de relevés de comptes correspondant au type assigné
        /// </summary>
        public List<FinancialTemplate> AvailableAccountStatementTemplate
        {
            get
            {
                if (m_AvailableAccountStatementTemplate == null)
                {
                    FinancialTemplateCollection templates = new FinancialTemplateCollection(Context);
                    // 24896 : les templates de type relevé de compte sont chargés quel que soit le média
                    if (templates.Load(
                        Criterion.Create(FinancialTemplateAttributes.FinancialTemplateType,
                            (int)FinancialTemplateType.AccountStatement), 0, 0) == Status.Ok)
                    {
                        // If the load fails, the list stays null and is retried on the next read.
                        m_AvailableAccountStatementTemplate = templates.ToList();
                    }
                }
                return m_AvailableAccountStatementTemplate;
            }
        }

        /// <summary>
        /// Code lettrage du template de releé de compte
        /// </summary>
        public bool ManageAccountStatement
        {
            get { return Client.ManageAccountStatement; }
            set
            {
                if (Client.ManageAccountStatement != value)
                {
                    Client.ManageAccountStatement = value;
                    NotifyPropertyChanged("ManageAccountStatement");
                }
            }

        }

        /// <summary>
        /// Identifiant du template de release de compte
        /// </summary>
        public int? AccountStatementTemplateId
        {
            get { return Client.AccountStatementTemplateId; }
            set
            {
                if (Client.AccountStatementTemplateId != value)
                {
                    Client.AccountStatementTemplateId = value;
                    m_AccountStatementTemplate = null;
                    NotifyPropertyChanged("AccountStatementTemplateId");
                    NotifyPropertyChanged("AccountStatementTemplateName");
                }
            }
        }

        public int? HeritedOfficeAccountStatementTemplateId
        {
            get { return m_HeritedOfficeAccountStatementTemplateId; }
        }

        /// <summary>
        /// Nom du template de release de compte
        /// </summary>
        public LocalizableString AccountStatementTemplateName
        {
            get
            {
                if (m_AccountStatementTemplate == null && AccountStatementTemplateId.HasValue)
                {
                    m_AccountStatementTemplate = FinancialTemplateCreator.Instance.Create(AccountStatementTemplateId.Value, Context);
                }
                return (m_AccountStatementTemplate != null) ? m_AccountStatementTemplate.Name : null;
            }
        }

        #region Invoice Report

        /// <summary>
        /// Identifiant du rapport facture projet 
        /// </summary>
        public int? InvoiceProjectReportTemplateId
        {
            get { return Client.InvoiceProjectReportTemplateId; }
            set
            {
                if (Client.InvoiceProjectReportTemplateId != value)
                {
                    Client.InvoiceProjectReportTemplateId = value;
                    m_InvoiceProjectTemplate = null;
                    NotifyPropertyChanged("InvoiceProjectReportTemplateId");
                    NotifyPropertyChanged("InvoiceProjectReportTemplateName");
                }
            }
        }

        public int? HeritedOfficeInvoiceReportTemplateId
        {
            get { return m_HeritedOfficeInvoiceReportTemplateId; }
        }

        /// <summary>
        /// Nom du rapport facture projet 
        /// </summary>
        public LocalizableString InvoiceProjectReportTemplateName
        {
            get
            {
                if (m_InvoiceProjectTemplate == null && InvoiceProjectReportTemplateId.HasValue)
                {
                    m_InvoiceProjectTemplate = ReportTemplateCreator.Instance.Create(InvoiceProjectReportTemplateId.Value, Context);
                }
                return (m_InvoiceProjectTemplate != null) ? m_InvoiceProjectTemplate.Name : null;
            }
        }

        #endregion Invoice Report

        /// <summary>
        /// Note de facture
        /// </summary>
        public String InvoiceNote
        {
            get { return Client.InvoiceNote; }
            set
            {
                if (Client.InvoiceNote != value)
                {
                    Client.InvoiceNote = value;
                    NotifyPropertyChanged("InvoiceNote");
                }
            }
        }

        /// <summary>
        /// Information pour le LEDES au niveau client
        /// </summary>
        public LEDESClientModel LedesModel
        {
            get
            {
                // Stays null while LEDES is disabled. Property changes from the LEDES model are
                // re-raised under their own names on this model.
                if (null == m_LedesModel && BTLEDES.LEDESIsEnabled(Context))
                {
                    m_LedesModel = new LEDESClientModel(Context, Client);
                    m_LedesModel.PropertyChanged += (x, y) => NotifyPropertyChanged(y.PropertyName);
                }
                return m_LedesModel;
            }
            set
            {
                if (!ReferenceEquals(m_LedesModel, value))
                {
                    m_LedesModel = value;
                    NotifyPropertyChanged("LedesModel");
                }
            }
        }

        /// <summary>
        /// Collection des adresses supplémentaires à associer à un compte de facturation
        /// </summary>
        public MatterInvoiceAddressCollectionModel InvoiceAddresses
        {
            get
            {
                // Null for a new client, since Matter is only loaded for saved clients.
                if (m_InvoiceAddresses == null && Matter != null)
                {
                    m_InvoiceAddresses = new MatterInvoiceAddressCollectionModel(
                        Matter, Context, MatterParameters.InvoiceAddresses);
                }
                return m_InvoiceAddresses;
            }
        }

        /// <summary>
        /// Indique si on utilise les règles de juriszones pour l'affectation des taxes sur les factures
        /// </summary>
        public bool UseJurisZone
        {
            get
            {
                // Reads through the client matter's parameters.
                return MatterParameters != null && MatterParameters.UseJurisZone;
            }
            set
            {
                if (MatterParameters != null && MatterParameters.UseJurisZone != value)
                {
                    MatterParameters.UseJurisZone = value;
                    NotifyPropertyChanged("UseJurisZone");
                }
            }
        }

        /// <summary>
        /// Indique si on utilise les règles de juriszones pour l'affectation des taxes sur les relevés
        /// </summary>
        public bool UseJurisZoneStatement
        {
            get
            {
                return MatterParameters != null && MatterParameters.UseJurisZoneStatement;
            }
            set
            {
                if (MatterParameters != null && MatterParameters.UseJurisZoneStatement != value)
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
                if (m_InvoiceEmails == null && Matter != null)
                {
                    m_InvoiceEmails = new MatterInvoiceEmailCollectionModel(
                        Matter, Context, MatterParameters.InvoiceEmails);
                }
                return m_InvoiceEmails;
            }
        }

        #endregion

        #region Méthodes privés

        private void emailIds_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A change to the email list is reported on the data object so it is picked up like
            // any other data change.
            Data.NotifyPropertyChanged("MetaDataObject");
        }

        #endregion

        #region Méthodes protégées
        protected override void AttachData()
        {
            base.AttachData();
            // The preview belongs to the previously attached data and must be fetched again.
            m_PeekNumber = null;
            NotifyPropertyChanged();
        }

        protected override void DetachData()
        {
            base.DetachData();
            // The cached values come from the detached data and would be stale on the next attach.
            m_ResponsibleName = null;
            m_RespondentName = null;
            m_CorrespondingAddressValue = null;
            m_Emails = null;
            m_CreditLimitInfo = null;
            m_InvoiceTemplate = null;
            m_ClientFees = null;
        }
        #endregion Méthodes protégées

        #region Méthodes publiques

        /// <summary>
        /// Sauvegarde les informations de ClientModel dans sa métadonnée 
        /// associée.
        /// </summary>
        /// <returns>OBVATO.Core.DataObjects.Status</returns>
        public override Status Save()
        {
            // EmailIds is refreshed from the working list before validation and saving.
            Client.EmailIds = Emails.Select(x => x.Id).ToList();
            if (Data != null)
            {
                if (IsValid())
                {
                    // The imposed-responsible update, the client save and the matter-parameter
                    // save run in one storage transaction. Each later step runs only if the
                    // previous ones returned Ok.
                    return Context.Storage.Transaction(() =>
                    {
                        Status status = Status.Ok;
                        // Captured before Data.Save, so the check below reflects the state the
                        // client had before this save.
                        bool isNew = IsNew;
                        // This reads the tracker's pending changes, so it has to run before
                        // Data.Save.
                        if (ImposedResponsibleChanged())
                        {
                            status = BTMatter.UpdateImposedERC(Context, Client.ActorId, Client.ResponsibleId.GetValueOrDefault());
                        }
                        if (Status.Ok == status)
                        {
                            status = Data.Save();
                        }
                        // Matter parameters exist only for a client that was already saved, and
                        // they are written only when dirty.
                        if (!isNew && Status.Ok == status && Matter != null && Matter.MatterParameterMetaData != null
                            && Matter.MatterParameterMetaData.IsDirty)
                        {
                            status = Matter.MatterParameterMetaData.Save();
                        }
                        return status;
                    });
                }
                else
                {
                    return Status.Invalid;
                }
            }
            return Status.NotLoaded;
        }

        /// <summary>
        /// Supprimer un matricule client
        /// </summary>
        /// <returns></returns>
        public override Status Delete()
        {
            Status status = Status.Ok;
            // Chgt 22-09-2011 > Double suppressin client et dossier client 
            // mais si plusieurs dossier ce bloquons 
            if (Matter != null)
            {
                // Supprimer le dossier usager 
                status = Matter.Delete();
                // repasser en mode create car le dossier est supprimé en mettant metadataObject à null
                m_Matter = null;
            }
            else
            {
                status = base.Delete();
            }
            return status;
        }

        /// <summary>
        /// Générer un message d'erreur en fonction des données non-valides du businessobject
        /// </summary>
        protected override void FillErrorMsg(List<string> errors, int errorLevel = 0)
        {
            // Donc mettre un espace décale
            string spaces = "      • ";

            base.FillErrorMsg(errors, errorLevel);

            errors.Add(Classifications.GetCollectionErrorMsg(Classifications.Name,
                spaces, errorLevel));


            errors.Add(ClientFees.GetCollectionErrorMsg(ClientFees.Name,
                spaces, errorLevel));
        }

        /// <summary>
        /// Indique si la couche Business est valide.
        /// </summary>
        /// <returns>Vrai ou faux.</returns>
        public override bool IsValid()
        {
            bool valid = base.IsValid();

            // Both collections are validated even when the base validation has already failed, so
            // all their errors are collected.
            if (!Classifications.IsValid())
            {
                valid = false;
            }

            if (!ClientFees.IsValid())
            {
                valid = false;
            }
            return valid;
        }

        protected override void InitializeValidationManager()
        {
            ValidationManager.Register("Number", ValidateNumber);
            ValidationManager.Register("ResponsibleId", ValidateERC);
            ValidationManager.Register("ImposedResponsible", ValidateImposedResponsible);
            ValidationManager.Register("TaxGroupClassificationId", ValidateTax);
        }

        private void ValidateNumber(ValidationResult result)
        {
            Client.ValidateNumber(result);
        }

        private void ValidateERC(ValidationResult result)
        {
            // Only a positive responsible id is checked; null or 0 passes.
            if (Client.ResponsibleId.HasValue && Client.ResponsibleId.Value > 0 )
            {
                if (!BTActor.IsEmploye(ActorCreator.Instance.Create(ResponsibleId.Value, Context)))
                {
                    result.ErrorMessage = ModelStrings.AddEmployeeClientCardError;
                }
            }
        }

        private void ValidateTax(ValidationResult result)
        {
            // A null or 0 tax group is rejected, so a tax group is required before saving.
            if (TaxGroupClassificationId.GetValueOrDefault() == 0)
            {
                result.ErrorMessage = ModelStrings.ClientCardTaxError;
            }
        }

        private void ValidateImposedResponsible(ValidationResult result)
        {
            // This is a warning level, not an error. It appears whenever an imposed responsible is
            // changed on a saved client.
            if (ImposedResponsibleChanged())
            {
                result.ErrorLevel = (int)ValidationErrorLevel.Warning;
                result.ErrorMessage = ModelStrings.WarningImposedClientResponsible;
            }
        }
        private bool ImposedResponsibleChanged()
        {
            // True only for a saved client (Id not 0) whose responsible is imposed and set, when
            // the contact or the responsible has a pending change. Save uses the same test to push
            // the responsible to the matters.
            return Id != 0 && Client.ImposedResponsible
                && Client.Responsible != null && (Client.Tracker.Changes.ContainsKey(ClientBOAttributes.ContactId)
                || Client.Tracker.Changes.ContainsKey(ClientBOAttributes.ResponsibleId));
        }
        #endregion Méthodes publiques

        #region Proprietes protegees

        /// <summary>
        /// Retourne les méta-données de client.
        /// </summary>
        protected ClientBO Client
        {
            get { return Data as ClientBO; }
        }

        /// <summary>
        /// Afficher dans les onglets 
        /// </summary>
        public ClientMatter Matter
        {
            get
            {
                // Only loaded for a saved client. It goes through GetOrCreateClientMatter, so
                // reading it can create the matter.
                if (m_Matter == null && !Client.IsNew)
                {
                    // Chgt 03-2012 pour le nouveau portail client on doit se soccuper de avoir les droits en utilisant 
                    // le GetClientCardMatter
                    m_Matter = BTClient.GetOrCreateClientMatter(Client.ActorId, Context, true);
                }
                return m_Matter;
            }
        }

        /// <summary>
        /// Retourner les paramètres de la matiter client
        /// </summary>
        protected MatterParameterBaseMetaData MatterParameters
        {
            get
            {
                // Stays null, and is retried, while there is no matter or no parameter data.
                // UseJurisZone and UseJurisZoneStatement check it for null.
                if (m_MatterParameters == null && Matter != null && Matter.MatterParameterMetaData != null)
                {
                    m_MatterParameters = Matter.MatterParameterMetaData.MetaDataObject as MatterParameterBaseMetaData;
                }
                return m_MatterParameters;
            }
        }
        #endregion Proprietes protegees

        #region Attributs protégés

        /// <summary>
        /// Retourne les méta-données de l'actor du client
        /// </summary>
        protected Actor Actor
        {
            get { return m_Actor; }
        }


        #endregion

        #region Méthodes privés



        private void UpdateTaxGroupClassification(ClassificationItem newClassification)
        {
            if (newClassification == null)
            {
                Client.TaxGroupClassificationItemId = null;
            }
            else
            {
                Client.TaxGroupClassificationItemId = newClassification.Id;
            }
        }

        /// <summary>
        /// Initialisier les héritages des moyens de paiements
        /// </summary>
        private void LoadHeritances()
        {
            // Hériter du bureau du dossier facturation sinon du bureau actuel
            InfoBureauModel infoBureau = new InfoBureauModel(
                Matter != null && Matter.InfoBureauRef != null ?
                Matter.InfoBureauRef :
                Context.GetCurrentInfoBureau());

            // Hériter du template de facture du bureau 
            if (infoBureau.InvoiceTemplateId.HasValue)
            {
                m_HeritedOfficeInvoiceTemplateId = infoBureau.InvoiceTemplateId.Value;
                // When the client has no template of its own (null or 0), the office's template is
                // cached, so InvoiceTemplateName shows the inherited name. The client's own id
                // stays unset.
                if (InvoiceTemplateId.GetValueOrDefault() == 0)
                {
                    m_InvoiceTemplate = FinancialTemplateCreator.Instance.Create(m_HeritedOfficeInvoiceTemplateId.Value, Context);
                }
            }

            // ***************************** Rapports
            if (infoBureau.InvoiceProjectReportTemplateId.HasValue)
            {
                m_HeritedOfficeInvoiceReportTemplateId = infoBureau.InvoiceProjectReportTemplateId.Value;
                // Same inheritance as the invoice template: the name shows the office's report
                // while the client's id stays empty.
                if (InvoiceProjectReportTemplateId.GetValueOrDefault() == 0)
                {
                    m_InvoiceProjectTemplate = ReportTemplateCreator.Instance.Create(m_HeritedOfficeInvoiceReportTemplateId.Value, Context);
                }
            }

            // ***************************** Relevés
            if (infoBureau.AccountStatementTemplateId.HasValue)
            {
                m_HeritedOfficeAccountStatementTemplateId = infoBureau.AccountStatementTemplateId.Value;
                // Same inheritance for the account statement template.
                if (AccountStatementTemplateId.GetValueOrDefault() == 0)
                {
                    m_AccountStatementTemplate = FinancialTemplateCreator.Instance.Create(m_HeritedOfficeAccountStatementTemplateId.Value, Context);
                }
            }
        }

        #endregion
    }
}
