/*
 * Edits one InfoBureau record together with its InfoBureauMetaData and its invoice numbering
 * sequence. Property setters write straight through to the record or its metadata and raise change
 * notifications for the display properties derived from them. Lookup lists and template names are
 * loaded on first read and cached in fields. The invoice sequence is kept apart from the record:
 * InitializeSequence reads it from the stored sequence definition in the constructor, in Load and
 * after saving, and SaveSequence writes it inside the Save transaction. IsDirty and validation
 * both compare the edited sequence value against the one last read.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using OBVATO.Utilities;
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.MetaData;
using OBVATO.Core.BusinessTools;

namespace OBVATO.Business.Model
{
    public class InfoSuccursaleModel : BusinessObjectModel
    {
        /// <summary>
        /// Caches filled on first read; several of them are reset in DetachData so they are rebuilt
        /// from newly attached data.
        /// </summary>
        private List<FinancialTemplate> m_AvailableAccountStatementTemplate = null;
        private FinancialTemplate m_AccountStatementTemplate = null;
        private ReportTemplate m_InvoiceProjectTemplate = null;
        private List<KeyValuePair<string, string>> m_AvailableJudicialDistrict = null;
        private CreditLimitInfoModel m_CreditLimitInfo = null;
        private InfoBureauMetaData m_MetaData = null;
        private FinancialTemplate m_InvoiceTemplate = null;
        private TarifCollectionModel m_Tarifs = null;
        /// <summary>
        /// Next invoice number as last read from storage, kept beside the edited copy below; any
        /// difference between the two marks the model dirty and makes SaveSequence write.
        /// </summary>
        private int m_OriginalInvoiceSequence = 0;
        private int m_InvoiceSequence = 0;
        /// <summary>
        /// Local currencies loaded on first read; this cache is not reset in DetachData.
        /// </summary>
        private IEnumerable<Currency> m_Currencies = null;

        public InfoSuccursaleModel(InfoBureau infoBureau) : base(infoBureau)
        {
            // Reads the stored next invoice number at once, so InvoiceSequence and IsDirty have
            // values before any Load; for a record whose Id is 0, both sequence fields stay 0.
            InitializeSequence();
        }

        /// <summary>
        /// The sequence lives outside the record, so a changed InvoiceSequence has to be added to
        /// the base dirty state for the model to count as modified.
        /// </summary>
        public override bool IsDirty => base.IsDirty || !(m_InvoiceSequence == m_OriginalInvoiceSequence);

        public int ActorId 
        {
            get => InfoBureau.ActorId;
            set
            {
                if (InfoBureau.ActorId != value)
                {
                    InfoBureau.ActorId = value;
                    // Null is passed rather than a property name because the actor feeds ActorName
                    // and the address, phone, fax and email lists; under the usual property-change
                    // convention, this refreshes every bound property.
                    NotifyPropertyChanged(null);
                }
            }
        }

        public string ActorName => InfoBureau.ActorRef?.DisplayName ?? string.Empty;

        /// <summary>
        /// Null when the record has no actor; otherwise a new list of the actor's non-expired
        /// addresses, built on every read.
        /// </summary>
        public List<Address> ActorAddresses => InfoBureau.ActorRef?.Addresses.Where(x => !x.IsExpired).ToList();

        public int AddressId 
        {
            get => InfoBureau.AddressId;
            set
            {
                if (InfoBureau.AddressId != value)
                {
                    InfoBureau.AddressId = value;
                    // The formatted address and the address list are raised too, since both depend
                    // on the selected address.
                    NotifyPropertyChanged(nameof(AddressId));
                    NotifyPropertyChanged(nameof(AddressFormated));
                    NotifyPropertyChanged(nameof(ActorAddresses));
                }
            }
        }

        /// <summary>
        /// Blank for a missing or expired address, because a null IsExpired compares unequal to
        /// false.
        /// </summary>
        public string AddressFormated => InfoBureau.AddressRef?.IsExpired == false ? InfoBureau.AddressRef.FormatedAddress : string.Empty;

        /// <summary>
        /// Keeps only phones that have a type whose system id MoralPhoneSystemIds classes as a
        /// phone; ActorFaxes applies the fax test to the same phone list, so one actor list feeds
        /// both pickers.
        /// </summary>
        public IEnumerable<Phone> ActorPhones => InfoBureau.ActorRef?.Phones.Where(x => x.Type != null && MoralPhoneSystemIds.IsPhone(x.Type.SystemId));

        public int PhoneId 
        {
            get => InfoBureau.PhoneId;
            set
            {
                if (InfoBureau.PhoneId != value)
                {
                    InfoBureau.PhoneId = value;
                    NotifyPropertyChanged(nameof(PhoneId));
                    NotifyPropertyChanged(nameof(PhoneFormated));
                }
            }
        }

        /// <summary>
        /// Formatted with the application's phone number format; blank when no phone or no number
        /// is set.
        /// </summary>
        public string PhoneFormated => InfoBureau.PhoneRef?.Number != null ? InfoBureau.PhoneRef.Number.ToString(Context.ApplicationSettings.PhoneNumberFormat) : string.Empty;

        public IEnumerable<Phone> ActorFaxes => InfoBureau.ActorRef?.Phones.Where(x => x.Type != null && MoralPhoneSystemIds.IsFax(x.Type.SystemId));

        public int FaxId
        {
            get => InfoBureau.FaxId;
            set
            {
                if (InfoBureau.FaxId != value)
                {
                    InfoBureau.FaxId = value;
                    NotifyPropertyChanged(nameof(FaxId));
                    NotifyPropertyChanged(nameof(FaxFormated));
                }
            }
        }

        public string FaxFormated => InfoBureau.FaxRef?.Number != null ? InfoBureau.FaxRef.Number.ToString(Context.ApplicationSettings.PhoneNumberFormat) : string.Empty;

        public IEnumerable<Email> ActorEmails => InfoBureau.ActorRef?.Emails;

        public int EmailId 
        {
            get => InfoBureau.EmailId;
            set
            {
                if (InfoBureau.EmailId != value)
                {
                    InfoBureau.EmailId = value;
                    NotifyPropertyChanged(nameof(EmailId));
                    NotifyPropertyChanged(nameof(EmailFormated));
                }
            }
        }

        public string EmailFormated => InfoBureau.EmailRef != null ? InfoBureau.EmailRef.Address : string.Empty;

        public string Identifiant 
        {
            get => InfoBureau.Identifiant;
            set
            {
                if (InfoBureau.Identifiant != value)
                {
                    InfoBureau.Identifiant = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public IEnumerable<Currency> Currencies
        {
            get
            {
                if (m_Currencies == null)
                {
                    // Only currencies whose Local attribute is true are loaded, once, and the
                    // result is kept for the life of the model.
                    CurrencyCollection cur = new CurrencyCollection(Context);
                    cur.Load(new Criterion(BusinessEntity.Currency, CurrencyAttributes.Local, true), 0, 0);
                    m_Currencies = cur;
                }
                return m_Currencies;
            }
        }

        public int CurrencyId 
        {
            get => InfoBureau.CurrencyId;
            set
            {
                if (InfoBureau.CurrencyId != value)
                {
                    InfoBureau.CurrencyId = value;
                    NotifyPropertyChanged();
                    NotifyPropertyChanged(nameof(CurrencyName));
                }
            }
        }

        public LocalizableString CurrencyName => InfoBureau.CurrencyRef?.Name;

        public string CodeCivil 
        {
            get=> InfoBureau.CodeCivil;
            set
            {
                if (InfoBureau.CodeCivil != value)
                {
                    InfoBureau.CodeCivil = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public string CodePenal 
        {
            get => InfoBureau.CodePenal;
            set
            {
                if (InfoBureau.CodePenal != value)
                {
                    InfoBureau.CodePenal = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public CreditLimitInfoModel CreditLimitInfo
        {
            get
            {
                if (m_CreditLimitInfo == null)
                {
                    // Wraps the metadata's credit limit info; it is rebuilt after DetachData
                    // because both this field and the cached metadata are cleared there.
                    m_CreditLimitInfo = new CreditLimitInfoModel(MetaData.CreditLimitInfo, Context,true);
                }
                return m_CreditLimitInfo;
            }
        }

        public int? InvoiceTemplateId 
        {
            get => MetaData.InvoiceTemplateId;
            set
            {
                if (MetaData.InvoiceTemplateId != value)
                {
                    MetaData.InvoiceTemplateId = value;
                    // Dropping the cached template forces InvoiceTemplateName to create the newly
                    // selected template on its next read.
                    m_InvoiceTemplate = null;
                    NotifyPropertyChanged();
                    NotifyPropertyChanged(nameof(InvoiceTemplateName));
                }
            }
        }

        public LocalizableString InvoiceTemplateName
        {
            get
            {
                // The template is created through FinancialTemplateCreator only when an id is set;
                // with no id the name is null. AccountStatementTemplateName and
                // InvoiceProjectReportTemplateName follow the same pattern with their own caches.
                if (m_InvoiceTemplate == null && InvoiceTemplateId != null)
                {
                    m_InvoiceTemplate = Singleton<FinancialTemplateCreator>.Instance.Create((int)InvoiceTemplateId, Context);
                }
                return m_InvoiceTemplate?.Name;
            }
        }

        public string InvoiceAccountStatementHeader 
        {
            get => MetaData.InvoiceAccountStatementHeader;
            set
            {
                if (MetaData.InvoiceAccountStatementHeader != value)
                {
                    MetaData.InvoiceAccountStatementHeader = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public List<FinancialTemplate> AvailableAccountStatementTemplate
        {
            get
            {
                if (m_AvailableAccountStatementTemplate == null)
                {
                    FinancialTemplateCollection finColl = new FinancialTemplateCollection(Context);
                    // Only account statement templates are loaded. If the load fails, the field
                    // stays null, so null is returned and the load is tried again on the next
                    // read.
                    if (finColl.Load(new Criterion(LedgerEntity.FinancialTemplate, FinancialTemplateAttributes.FinancialTemplateType, FinancialTemplateType.AccountStatement)) == Status.Ok)
                    {
                        m_AvailableAccountStatementTemplate = finColl.ToList();
                    }
                }
                return m_AvailableAccountStatementTemplate;
            }
        }

        public bool ManageAccountStatement 
        {
            get => MetaData.ManageAccountStatement;
            set
            {
                if (MetaData.ManageAccountStatement != value)
                {
                    MetaData.ManageAccountStatement = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public int? AccountStatementTemplateId 
        {
            get => MetaData.AccountStatementTemplateId;
            set
            {
                if (MetaData.AccountStatementTemplateId != value)
                {
                    MetaData.AccountStatementTemplateId = value;
                    m_AccountStatementTemplate = null;
                    NotifyPropertyChanged();
                    NotifyPropertyChanged(nameof(AccountStatementTemplateName));
                }
            }
        }

        public LocalizableString AccountStatementTemplateName
        {
            get
            {
                if (m_AccountStatementTemplate == null && AccountStatementTemplateId != null)
                {
                    m_AccountStatementTemplate = Singleton<FinancialTemplateCreator>.Instance.Create((int)AccountStatementTemplateId, Context);
                }
                return m_AccountStatementTemplate?.Name;
            }
        }

        /// <summary>
        /// Held in the model field rather than on the record; it reaches storage only through
        /// SaveSequence.
        /// </summary>
        public int InvoiceSequence
        {
            get => m_InvoiceSequence;
            set
            {
                if (m_InvoiceSequence != value)
                {
                    m_InvoiceSequence = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public int? InvoiceProjectReportTemplateId
        {
            get => MetaData.InvoiceProjectReportTemplateId;
            set
            {
                if (MetaData.InvoiceProjectReportTemplateId != value)
                {
                    MetaData.InvoiceProjectReportTemplateId = value;
                    m_InvoiceProjectTemplate = null;
                    NotifyPropertyChanged();
                    NotifyPropertyChanged(nameof(InvoiceProjectReportTemplateName));
                }
            }
        }

        public LocalizableString InvoiceProjectReportTemplateName
        {
            get
            {
                if (m_InvoiceProjectTemplate == null && InvoiceProjectReportTemplateId != null)
                {
                    m_InvoiceProjectTemplate = Singleton<ReportTemplateCreator>.Instance.Create((int)InvoiceProjectReportTemplateId.Value, Context);
                }
                return m_InvoiceProjectTemplate?.Name;
            }
        }

        public DateTime? ActivityLimitDate
        {
            get => MetaData.ActivityLimitDate;
            set
            {
                if (MetaData.ActivityLimitDate != value)
                {
                    MetaData.ActivityLimitDate = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public bool ActivityLimitForbidded 
        {
            get => MetaData.ActivityLimitForbidded;
            set
            {
                if (MetaData.ActivityLimitForbidded != value)
                {
                    MetaData.ActivityLimitForbidded = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public List<KeyValuePair<string, string>> AvailableJudicialDistrict
        {
            get
            {
                if (m_AvailableJudicialDistrict == null)
                {
                    // The list is created before loading, so a failed load caches an empty list
                    // that is not retried. Each entry maps a district code to the label code,
                    // dash, name; for example, code X with name Y gives "X - Y".
                    m_AvailableJudicialDistrict = new List<KeyValuePair<string, string>>();
                    JudicialDistrictCollection jdistColl = new JudicialDistrictCollection(Context);
                    if (jdistColl.Load() == Status.Ok)
                    {
                        m_AvailableJudicialDistrict.AddRange(from x in jdistColl
                                                             select new KeyValuePair<string, string>(x.Code, x.Code + " - " + x.Name.Value));
                    }
                }
                return m_AvailableJudicialDistrict;
            }
        }

        public string JudicialDistrictCode 
        {
            get => MetaData.JudicialDistrictCode;
            set
            {
                if (MetaData.JudicialDistrictCode != value)
                {
                    MetaData.JudicialDistrictCode = value;
                    NotifyPropertyChanged();
                    NotifyPropertyChanged(nameof(JudicialDistrictName));
                }
            }
        }

        public string JudicialDistrictName
        {
            get
            {
                if (string.IsNullOrEmpty(JudicialDistrictCode))
                {
                    return string.Empty;
                }
                else
                {
                    // An empty code gives an empty string, while a code missing from the list
                    // gives null, because FirstOrDefault returns a default pair whose Value is
                    // null.
                    return AvailableJudicialDistrict.FirstOrDefault(x => x.Key == JudicialDistrictCode).Value;
                }
            }
        }

        public TarifCollectionModel Tarifs
        {
            get
            {
                if (m_Tarifs == null)
                {
                    m_Tarifs = new TarifCollectionModel(InfoBureau.Fees);
                }
                return m_Tarifs;
            }
        }

        public override bool IsValid()
        {
            bool valid = base.IsValid();
            // Tarifs are checked even when the base check fails, so every validator runs.
            if (!Tarifs.IsValid())
            {
                valid = false;
            }
            return valid;
        }

        /// <summary>
        /// Refreshes the loaded actor and raises a change for all properties, since names,
        /// addresses, phones and emails all derive from it; with no actor, nothing happens.
        /// </summary>
        public void ReloadActor()
        {
            if (InfoBureau.ActorRef != null)
            {
                InfoBureau.ActorRef.Refresh();
                NotifyPropertyChanged(null);
            }
        }

        public override Status Save()
        {
            // The JCCache singleton is cleared before the transaction starts, so it is emptied
            // even if the save later fails.
            Singleton<JCCache>.Instance.ClearAll();

            return Context.Storage.Transaction(() =>
            {
                Status result = Status.Ok;

                // Steps run in order and stop at the first non-Ok status. The record is saved
                // first because SaveSequence returns EntityNotFound while InfoBureau.Id is 0.
                result = base.Save();
                if (result != Status.Ok)
                    return result;

                result = SaveSequence();
                if (result != Status.Ok)
                    return result;

                // Re-reading the sequence makes the stored value the new original, which clears
                // the sequence part of IsDirty.
                InitializeSequence();

                if (Context.GetCurrentInfoBureau() != null)
                    Context.GetCurrentInfoBureau().Refresh();

                return result;
            }, true, true);
        }

        public override Status Load()
        {
            // The sequence is read and JCCache is cleared before base.Load runs;
            // InitializeSequence depends here only on the record's current Id.
            InitializeSequence();

            Singleton<JCCache>.Instance.ClearAll();

            if (Context.GetCurrentInfoBureau() != null)
                Context.GetCurrentInfoBureau().Refresh();

            return base.Load();
        }


        #region Technical / Internal

        protected override void AttachData()
        {
            base.AttachData();
            // All properties are announced as changed because every value now comes from the newly
            // attached data.
            NotifyPropertyChanged(null);
        }

        protected override void DetachData()
        {
            base.DetachData();

            // Only these caches are reset; the currencies, the judicial districts and the three
            // template caches keep their values across a detach.
            m_AvailableAccountStatementTemplate = null;
            m_CreditLimitInfo = null;
            m_MetaData = null;
            m_Tarifs = null;
        }

        internal InfoBureauMetaData MetaData
        {
            get
            {
                if (m_MetaData == null)
                {
                    // Taken from the record once; every metadata-backed property reads and writes
                    // this same object.
                    m_MetaData = InfoBureau.InfoBureauMetaData;
                }
                return m_MetaData;
            }
        }

        /// <summary>
        /// Not cached: the cast runs on every access and gives null when the attached data is not
        /// an InfoBureau.
        /// </summary>
        internal InfoBureau InfoBureau => Data as InfoBureau;

        protected override void InitializeValidationManager()
        {
            base.InitializeValidationManager();

            // Record-level validators are keyed by the name of the property they guard; only the
            // sequence rule is implemented in this class.
            ValidationManager.Register(nameof(Identifiant), InfoBureau.ValidateIdentifiant);
            ValidationManager.Register("ActorId", InfoBureau.ValidateActorRef);
            ValidationManager.Register("AddressId", InfoBureau.ValidateAddressRef);
            ValidationManager.Register("CurrencyId", InfoBureau.ValidateCurrencyRef);
            ValidationManager.Register(nameof(InvoiceSequence), ValidateInvoiceSequence);
        }

        protected override void FillErrorMsg(System.Collections.Generic.List<string> errors, int errorLevel = 0)
        {
            string prefix = "      • ";
            base.FillErrorMsg(errors, errorLevel);
            errors.Add(Tarifs.GetCollectionErrorMsg(Tarifs.Name, prefix, errorLevel));
        }

        /// <summary>
        /// Sets both sequence fields from this bureau's SequenceFacture definition, and leaves them
        /// unchanged when the record has no Id or no definition exists. The next number is the
        /// initial value for an unused sequence, otherwise the current value plus the increment.
        /// </summary>
        private void InitializeSequence()
        {
            if (InfoBureau.Id != 0)
            {
                SequenceDef seqDef = BTSequenceDef.Get("SequenceFacture", InfoBureau.Id, Context);
                if (seqDef != null)
                {
                    SequenceCollection seqColl = BTSequenceDef.GetNonDiscriminatedSequences(seqDef);
                    // Exactly one non-discriminated sequence is required; zero or several fall
                    // back to the definition's initial value. Example: with initial 1000 and
                    // increment 1, a current value of 0 gives 1000, and a current value of 1042
                    // gives 1043.
                    if (seqColl != null && seqColl.Count == 1)
                    {
                        Sequence seq = seqColl.First();
                        m_OriginalInvoiceSequence = (seq.CurrentValue == 0 ? seqDef.InitialValue : (seq.CurrentValue + seqDef.IncrementValue));
                    }
                    else
                    {
                        m_OriginalInvoiceSequence = seqDef.InitialValue;
                    }
                    m_InvoiceSequence = m_OriginalInvoiceSequence;
                    NotifyPropertyChanged(nameof(InvoiceSequence));
                    NotifyPropertyChanged(nameof(IsDirty));
                }
            }
        }

        private Status SaveSequence()
        {
            Status result = Status.Ok;

            if (InfoBureau.Id == 0)
            {
                return Status.EntityNotFound;
            }

            // An unchanged value causes no write at all, so an untouched sequence never creates a
            // definition.
            if (m_OriginalInvoiceSequence == m_InvoiceSequence)
            {
                return Status.Ok;
            }

            // With no definition yet, a new one is created for this bureau, starting at the chosen
            // number with increment 1. The shared "Facture" number expression is then copied as a
            // bureau-specific one.
            SequenceDef seqDef = BTSequenceDef.Get("SequenceFacture", InfoBureau.Id, Context);
            if (seqDef == null)
            {
                seqDef = new SequenceDef(Context)
                {
                    Name = "SequenceFacture",
                    InitialValue = InvoiceSequence,
                    IncrementValue = 1,
                    InfoBureauId = InfoBureau.Id
                };
                result = seqDef.Save();
                if (result != Status.Ok)
                {
                    return result;
                }

                // On this path, the method returns the status of saving the copied expression.
                NumberExpression numberExp = BTNumberExpression.Get("Facture", Context);
                NumberExpression numberExpLocal = new NumberExpression(Context);
                numberExpLocal.CopyFrom(numberExp, false, null);
                numberExpLocal.InfoBureauId = InfoBureau.Id;
                result = numberExpLocal.Save();
            }
            else
            {
                // The InitialValue of an existing definition is changed, and a sequence that has
                // already issued numbers is moved so that its next value is the chosen one.
                seqDef.InitialValue = InvoiceSequence;
                result = seqDef.Save();
                if (result == Status.Ok)
                {
                    result = BTSequenceDef.SetNextValue(seqDef, InvoiceSequence);
                }
            }

            return result;
        }


        /// <summary>
        /// Rejects lowering the next invoice number below the value last read; for example, with
        /// 1043 read, 1040 fails, and 1043 or higher passes.
        /// </summary>
        private void ValidateInvoiceSequence(ValidationResult result)
        {
            if (m_InvoiceSequence < m_OriginalInvoiceSequence)
            {
                result.ErrorMessage = ModelStrings.ErrSequenceMustBeGreaterThanLastValue;
            }
        }
        #endregion
    }
}
