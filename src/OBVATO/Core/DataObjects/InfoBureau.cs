/*
 * Holds one office. Its actor, address and currency are id attributes paired with lazily loaded
 * objects. Its phone, fax, email, report templates and legal codes live in an InfoBureauMetaData
 * settings object inside its metadata collection. Setting an id attribute resets the matching lazy
 * object and raises change notifications for it. Settings are read through InfoBureauMetaData,
 * which can be null, and written through EditableMetaData, which creates them when first needed.
 * Phone, fax and email objects are cached in plain fields and cleared whenever their id changes.
 * The Validate methods add a message to a ValidationResult when a required value is empty.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Core.MetaData;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// An office of the firm: the moral actor that stands for it, its address, its identifier
    /// and its settings (InfoBureauMetaData). The master office is the head office.
    /// </summary>
    public class InfoBureau : BusinessObject
    {
        /// <summary>
        /// The entity the InfoBureau is stored under.
        /// </summary>
        public static readonly Enum Entity = BusinessEntity.InfoBureau;

        /// <summary>
        /// These lazy holders load nothing until the matching property is first read, and they are
        /// built in Initialize.
        /// </summary>
        private LazyBusinessObjectCollection<FeeCollection> m_Fees;
        private LazyBusinessObject<Actor> m_ActorRef;
        private LazyBusinessObject<Address> m_AddressRef;
        private LazyBusinessObjectCollection<MetaDataCollection> m_MetaDataCollection;
        private LazyBusinessObject<Currency> m_CurrencyRef;
        /// <summary>
        /// Plain caches for the objects whose ids sit in the settings. Null means either not loaded
        /// yet or no id.
        /// </summary>
        private Phone m_PhoneRef;
        private Phone m_FaxRef;
        private Email m_EmailRef;

        public InfoBureau(Context context = null) : base(context)
        {
        }

        public InfoBureau(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public InfoBureau(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        /// <summary>
        /// The base runs first. Each reference holder is tied to its id attribute, while the
        /// metadata and the fees are dependencies found through their ObjectId attribute.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            m_ActorRef = new LazyBusinessObject<Actor>(Singleton<ActorCreator>.Instance, this, InfoBureauAttributes.ActorId, false, Context);
            m_AddressRef = new LazyBusinessObject<Address>(Singleton<AddressCreator>.Instance, this, InfoBureauAttributes.AddressId, false, Context);
            m_MetaDataCollection = CreateLazyDependency(Singleton<MetaDataCollectionCreator>.Instance, MetaDataAttributes.ObjectId);
            m_Fees = CreateLazyDependency(Singleton<FeeCollectionCreator>.Instance, FeeAttributes.ObjectId);
            m_CurrencyRef = new LazyBusinessObject<Currency>(Singleton<CurrencyCreator>.Instance, this, InfoBureauAttributes.CurrencyId, false, Context);
        }

        /// <summary>
        /// The fees (rates) given to it.
        /// </summary>
        public FeeCollection Fees
        {
            get { return m_Fees.Value; }
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAInfoBureau(Context.Storage);
        }

        public override string ToString()
        {
            // Falls back from the actor's display name to Identifiant and then to an empty string,
            // so it never returns null. Reading ActorRef may load the actor.
            return ActorRef?.DisplayName ?? Identifiant ?? string.Empty;
        }

        public int ActorId
        {
            // Convert.ToInt32 reads a missing value as 0, which ValidateActorRef checks with
            // ValidateIdNotEmpty.
            get { return Convert.ToInt32(Attributes[InfoBureauAttributes.ActorId]); }
            set
            {
                // Only a real change, as SetAttribute reports it, resets the lazy actor and
                // notifies listeners of ActorRef.
                if (SetAttribute(InfoBureauAttributes.ActorId, value))
                {
                    m_ActorRef.Reset();
                    NotifyPropertyChanged(nameof(ActorRef));
                }
            }
        }

        /// <summary>
        /// The actor that stands for the office.
        /// </summary>
        public Actor ActorRef
        {
            get { return m_ActorRef.Value; }
            // Setting the object goes through SetObjectProperty with the same lazy holder.
            set { SetObjectProperty(nameof(ActorRef), m_ActorRef, value); }
        }

        public int AddressId
        {
            get { return Convert.ToInt32(Attributes[InfoBureauAttributes.AddressId]); }
            set
            {
                // The same reset-and-notify step as ActorId, for the address.
                if (SetAttribute(InfoBureauAttributes.AddressId, value))
                {
                    m_AddressRef.Reset();
                    NotifyPropertyChanged(nameof(AddressRef));
                }
            }
        }

        /// <summary>
        /// The address of the office (one of its actor's addresses).
        /// </summary>
        public Address AddressRef
        {
            get { return m_AddressRef.Value; }
            set { SetObjectProperty(nameof(AddressRef), m_AddressRef, value); }
        }

        public int CurrencyId
        {
            get { return Convert.ToInt32(Attributes[InfoBureauAttributes.CurrencyId]); }
            set
            {
                // The same reset-and-notify step as ActorId, for the currency.
                if (SetAttribute(InfoBureauAttributes.CurrencyId, value))
                {
                    m_CurrencyRef.Reset();
                    NotifyPropertyChanged(nameof(CurrencyRef));
                }
            }
        }

        public string Identifiant
        {
            get { return Attributes[InfoBureauAttributes.Identifiant] as string; }
            set { SetAttribute(InfoBureauAttributes.Identifiant, value); }
        }

        /// <summary>
        /// The head office.
        /// </summary>
        public bool IsMaster
        {
            // Convert.ToBoolean reads a missing value as false.
            get { return Convert.ToBoolean(Attributes[InfoBureauAttributes.IsMaster]); }
            set { SetAttribute(InfoBureauAttributes.IsMaster, value); }
        }

        public MetaDataCollection MetaDataCollection
        {
            get { return m_MetaDataCollection.Value; }
        }

        /// <summary>
        /// The office's settings.
        /// </summary>
        public InfoBureauMetaData InfoBureauMetaData
        {
            // Can be null when no settings are stored yet. Getters guard with ?., and setters go
            // through EditableMetaData.
            get { return MetaDataCollection.GetData<InfoBureauMetaData>(); }
        }

        /// <summary>
        /// The account statement template of the office (in its settings).
        /// </summary>
        public int? AccountStatementTemplateId
        {
            get { return InfoBureauMetaData?.AccountStatementTemplateId; }
            set
            {
                // EditableMetaData is read before the comparison, so even giving null when no
                // settings exist creates an empty settings object.
                InfoBureauMetaData metaData = EditableMetaData;
                if (metaData.AccountStatementTemplateId != value)
                {
                    metaData.AccountStatementTemplateId = value;
                    NotifyPropertyChanged(nameof(AccountStatementTemplateId));
                }
            }
        }

        /// <summary>
        /// The project invoice report template of the office (in its settings).
        /// </summary>
        public int? InvoiceProjectReportTemplateId
        {
            get { return InfoBureauMetaData?.InvoiceProjectReportTemplateId; }
            set
            {
                // As with AccountStatementTemplateId, the settings are created before the
                // comparison, and notification comes only on a change.
                InfoBureauMetaData metaData = EditableMetaData;
                if (metaData.InvoiceProjectReportTemplateId != value)
                {
                    metaData.InvoiceProjectReportTemplateId = value;
                    NotifyPropertyChanged(nameof(InvoiceProjectReportTemplateId));
                }
            }
        }

        #region Validation

        public void ValidateIdentifiant(ValidationResult result)
        {
            // The message is looked up by resource key in CoreStrings.Culture.
            ValidationManager.ValidateStringNotEmpty(Identifiant, CoreStrings.ResourceManager.GetString("ErrorInfoBureauIdentifiantEmpty", CoreStrings.Culture), result);
        }

        public void ValidateActorRef(ValidationResult result)
        {
            ValidationManager.ValidateIdNotEmpty(ActorId, CoreStrings.ResourceManager.GetString("ErrorInfoBureauActorEmpty", CoreStrings.Culture), result);
        }

        public void ValidateAddressRef(ValidationResult result)
        {
            // Unlike the other validators, this one takes its message from a typed CoreStrings
            // property.
            ValidationManager.ValidateIdNotEmpty(AddressId, CoreStrings.ErrorAddressNotDefined, result);
        }

        public void ValidateCurrencyRef(ValidationResult result)
        {
            ValidationManager.ValidateIdNotEmpty(CurrencyId, CoreStrings.ResourceManager.GetString("ErrorInfoBureauCurrencyEmpty", CoreStrings.Culture), result);
        }

        #endregion

        #region Settings (InfoBureauMetaData)

        /// <summary>
        /// The settings of the office, created empty the first time a value is given.
        /// </summary>
        private InfoBureauMetaData EditableMetaData
        {
            // Returns the stored settings, or makes a new empty one and registers it through
            // SetMetaData before returning it, so values written to it go into the collection.
            get
            {
                InfoBureauMetaData metaData = InfoBureauMetaData;
                if (metaData == null)
                {
                    metaData = new InfoBureauMetaData();
                    MetaDataCollection.SetMetaData(metaData);
                }
                return metaData;
            }
        }

        public Currency CurrencyRef
        {
            get { return m_CurrencyRef.Value; }
            set { SetObjectProperty(nameof(CurrencyRef), m_CurrencyRef, value); }
        }

        /// <summary>
        /// The phone number of the office (a phone of its actor).
        /// </summary>
        public int PhoneId
        {
            // Reads 0 when there are no settings or no phone id.
            get { return InfoBureauMetaData?.PhoneId ?? 0; }
            set
            {
                // The value is compared before EditableMetaData is touched, so giving the current
                // value creates nothing, for example 0 with no settings. A change clears the
                // cached phone.
                if (PhoneId != value)
                {
                    EditableMetaData.PhoneId = value;
                    m_PhoneRef = null;
                    NotifyPropertyChanged(nameof(PhoneId));
                }
            }
        }

        public Phone PhoneRef
        {
            get
            {
                // Loaded on the first read after a change. An id of 0 returns null without a
                // lookup.
                if (m_PhoneRef == null && PhoneId != 0)
                    m_PhoneRef = Singleton<PhoneCreator>.Instance.Create(PhoneId, Context);
                return m_PhoneRef;
            }
            set
            {
                // The id is set first because its setter clears the cache, and the cache is filled
                // afterwards. A null value gives id 0. PhoneRef is notified even when nothing
                // changed.
                PhoneId = value?.Id ?? 0;
                m_PhoneRef = value;
                NotifyPropertyChanged(nameof(PhoneRef));
            }
        }

        /// <summary>
        /// The fax number of the office (a phone of its actor).
        /// </summary>
        public int FaxId
        {
            get { return InfoBureauMetaData?.FaxId ?? 0; }
            set
            {
                // The same compare-then-write step as PhoneId, clearing the cached fax.
                if (FaxId != value)
                {
                    EditableMetaData.FaxId = value;
                    m_FaxRef = null;
                    NotifyPropertyChanged(nameof(FaxId));
                }
            }
        }

        public Phone FaxRef
        {
            get
            {
                // The same lazy load as PhoneRef, using the phone creator for the fax id.
                if (m_FaxRef == null && FaxId != 0)
                    m_FaxRef = Singleton<PhoneCreator>.Instance.Create(FaxId, Context);
                return m_FaxRef;
            }
            set
            {
                // Id before cache, as in PhoneRef.
                FaxId = value?.Id ?? 0;
                m_FaxRef = value;
                NotifyPropertyChanged(nameof(FaxRef));
            }
        }

        /// <summary>
        /// The email of the office (an email of its actor).
        /// </summary>
        public int EmailId
        {
            get { return InfoBureauMetaData?.EmailId ?? 0; }
            set
            {
                // The same compare-then-write step as PhoneId, clearing the cached email.
                if (EmailId != value)
                {
                    EditableMetaData.EmailId = value;
                    m_EmailRef = null;
                    NotifyPropertyChanged(nameof(EmailId));
                }
            }
        }

        public Email EmailRef
        {
            get
            {
                // The same lazy load as PhoneRef, through the email creator.
                if (m_EmailRef == null && EmailId != 0)
                    m_EmailRef = Singleton<EmailCreator>.Instance.Create(EmailId, Context);
                return m_EmailRef;
            }
            set
            {
                // Id before cache, as in PhoneRef; null gives id 0.
                EmailId = value?.Id ?? 0;
                m_EmailRef = value;
                NotifyPropertyChanged(nameof(EmailRef));
            }
        }

        public string CodeCivil
        {
            get { return InfoBureauMetaData?.CodeCivil; }
            set
            {
                // Written only on a change, so giving the current value never creates settings.
                if (CodeCivil != value)
                {
                    EditableMetaData.CodeCivil = value;
                    NotifyPropertyChanged(nameof(CodeCivil));
                }
            }
        }

        public string CodePenal
        {
            get { return InfoBureauMetaData?.CodePenal; }
            set
            {
                // The same change check as CodeCivil.
                if (CodePenal != value)
                {
                    EditableMetaData.CodePenal = value;
                    NotifyPropertyChanged(nameof(CodePenal));
                }
            }
        }

        #endregion
    }
}
