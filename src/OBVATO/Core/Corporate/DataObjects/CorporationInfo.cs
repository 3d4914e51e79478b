/*
 * Holds the corporate record of a company. Registration data, counts and flags are kept as raw
 * attributes, and single related objects (the company actor, checker, address for service,
 * judicial district) are lazy links over id attributes. Child collections are built by
 * CreateLazyDependency from the id attribute that each child keeps back to the corporation. Values
 * picked from corporate lists become LocalizableString objects on first read and are cached in
 * fields. Saves and deletes go through DACorporationInfo and, when they succeed, bring the search
 * index entry in line through IndexSynchro; name, director and shareholder queries are handed to
 * BTCorpo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Utilities;
using OBVATO.Core.Utils;

namespace OBVATO.Core.Corporate.DataObjects
{
    /// <summary>
    /// The corporate record of a moral actor (the company of a minute book): its legal form and
    /// legal systems (localizable strings of the corporate lists), its registration data, and the
    /// people and shares attached to it (corporate actors, share categories and transactions,
    /// accountants, banks, incorporators, other names and mergers), saved with it.
    /// </summary>
    public class CorporationInfo : BusinessObject
    {
        /// <summary>
        /// Held as a plain Actor link; the Actor property narrows it to MoralActor.
        /// </summary>
        private LazyBusinessObject<Actor> m_Actor;
        private LazyBusinessObject<Actor> m_Checker;
        private LazyBusinessObject<Actor> m_CheckerFirm;
        private LazyBusinessObject<Address> m_AddressForService;
        private LazyBusinessObject<Contact> m_AddressForServiceContact;
        private LazyBusinessObject<JudicialDistrict> m_JudicialDistrict;
        /// <summary>
        /// Each child collection is created only when its property is first read.
        /// </summary>
        private LazyBusinessObjectCollection<CorpoActorCollection> m_CorpoActors;
        private LazyBusinessObjectCollection<ShareCategoryCollection> m_ShareCategories;
        private LazyBusinessObjectCollection<ShareTransactionCollection> m_ShareTransactions;
        private LazyBusinessObjectCollection<OtherNameCollection> m_OtherNames;
        private LazyBusinessObjectCollection<MergeCollection> m_Merges;
        private LazyBusinessObjectCollection<AccountantCollection> m_Accountants;
        private LazyBusinessObjectCollection<BankInfoCollection> m_BankInfos;
        private LazyBusinessObjectCollection<IncorporatorCollection> m_Incorporators;
        /// <summary>
        /// Caches for the list-backed properties. GetString fills them, and the SetAttribute
        /// overload that takes the same field by ref refreshes them.
        /// </summary>
        private LocalizableString m_LegalForm;
        private LocalizableString m_IntialLegalSystem;
        private LocalizableString m_CurrentLegalSystem;
        private LocalizableString m_EndReason;
        private LocalizableString m_NumberEmployees;
        private LocalizableString m_CorporationType;
        private LocalizableString m_CorporationStatus;
        /// <summary>
        /// The legal form row matching m_LegalForm. It is cleared whenever the legal form changes,
        /// so LegalFormBO loads it again.
        /// </summary>
        private LegalForm m_LegalFormBO;

        public CorporationInfo(Context context = null) : base(context)
        {
        }

        public CorporationInfo(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public CorporationInfo(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        /// <summary>
        /// A new record for the company.
        /// </summary>
        public CorporationInfo(MoralActor actor, Context context = null) : base(context ?? actor?.Context)
        {
            // Set through the property so the actor's id and link are recorded like any other
            // change. When no context is passed, the actor's context is used; when both are null,
            // the base gets null.
            Actor = actor;
        }

        protected override void Initialize()
        {
            base.Initialize();
            m_Actor = new LazyBusinessObject<Actor>(Singleton<ActorCreator>.Instance, this, CorporationInfoAttributes.ActorId, false, Context);
            m_Checker = new LazyBusinessObject<Actor>(Singleton<ActorCreator>.Instance, this, CorporationInfoAttributes.CheckerId, false, Context);
            m_CheckerFirm = new LazyBusinessObject<Actor>(Singleton<ActorCreator>.Instance, this, CorporationInfoAttributes.CheckerFirmId, false, Context);
            m_AddressForService = new LazyBusinessObject<Address>(Singleton<AddressCreator>.Instance, this, CorporationInfoAttributes.AddressForServiceId, false, Context);
            m_AddressForServiceContact = new LazyBusinessObject<Contact>(Singleton<ContactCreator>.Instance, this, CorporationInfoAttributes.AddressForServiceContactId, false, Context);
            m_JudicialDistrict = new LazyBusinessObject<JudicialDistrict>(Singleton<JudicialDistrictCreator>.Instance, this, CorporationInfoAttributes.JudicialDistrictId, false, Context);
            // Each collection is keyed by the child's attribute that holds this corporation's id.
            // Incorporators use IncorporatorAttributes.CorporateId; the others use a CorporationId
            // attribute.
            m_CorpoActors = CreateLazyDependency(Singleton<CorpoActorCollectionCreator>.Instance, CorpoActorAttributes.CorporationId);
            m_ShareCategories = CreateLazyDependency(Singleton<ShareCategoryCollectionCreator>.Instance, ShareCategoryAttributes.CorporationId);
            m_ShareTransactions = CreateLazyDependency(Singleton<ShareTransactionCollectionCreator>.Instance, ShareTransactionAttributes.CorporationId);
            m_OtherNames = CreateLazyDependency(Singleton<OtherNameCollectionCreator>.Instance, OtherNameAttributes.CorporationId);
            m_Merges = CreateLazyDependency(Singleton<MergeCollectionCreator>.Instance, MergeAttributes.CorporationId);
            m_Accountants = CreateLazyDependency(Singleton<AccountantCollectionCreator>.Instance, AccountantAttributes.CorporationId);
            m_BankInfos = CreateLazyDependency(Singleton<BankInfoCollectionCreator>.Instance, BankInfoAttributes.CorporationId);
            m_Incorporators = CreateLazyDependency(Singleton<IncorporatorCollectionCreator>.Instance, IncorporatorAttributes.CorporateId);
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DACorporationInfo(Context.Storage);
        }

        /// <summary>
        /// The corporation lists read the search index: its entry follows each save and delete.
        /// </summary>
        public override Status DoSave()
        {
            // The index follows only a save that succeeded and left the object alive; the sync
            // after a delete is made in DoDelete, and a failed save leaves the index untouched.
            Status saved = base.DoSave();
            if (saved == Status.Success && !IsDeleted)
                SyncIndex();
            return saved;
        }

        public override Status DoDelete()
        {
            // Runs only after a successful delete, so a failed delete keeps the existing index
            // entry.
            Status status = base.DoDelete();
            if (status == Status.Success)
                SyncIndex();
            return status;
        }

        /// <summary>
        /// Brings the search index entry of the corporation in line with it (removes it once deleted).
        /// </summary>
        internal void SyncIndex()
        {
            // Builds a new synchronizer on each call, given the context, the creator of this type
            // and the creator of its indexed form; Sync receives this object.
            new IndexSynchro<CorporationInfo>(Context, Singleton<CorporationInfoCreator>.Instance, Singleton<IndexedCorporationInfoCreator>.Instance).Sync(this);
        }

        public override string ToString()
        {
            // Gives an empty string when the actor is missing or is not a MoralActor, since Actor
            // then reads null.
            return Actor?.DisplayName ?? string.Empty;
        }

        #region Methods

        /// <summary>
        /// The name of the corporation on the date (its other name in force then, else the name
        /// of its actor).
        /// </summary>
        public string GetCorporationName(DateTime? date)
        {
            // Delegates to BTCorpo with this corporation and the date as given, null included.
            return BTCorpo.GetCorporationName(this, date);
        }

        /// <summary>
        /// The main address of the corporation in force on the date (today when null), formatted:
        /// the address for service, else the first address of its actor.
        /// </summary>
        public string GetCorpoMainAddress(DateTime? date)
        {
            // Example: with date null and an address for service that ended last month, the day is
            // today and the service address fails IsAlive. The first actor address alive today is
            // used instead. With no actor or no live address, the result is an empty string.
            DateTime day = date ?? DateTime.Today;
            Address address = AddressForService;
            if (address == null || !address.IsAlive(day))
                address = Actor?.Addresses.FirstOrDefault(x => x.IsAlive(day));
            return address != null ? address.FormatAddress() : string.Empty;
        }

        /// <summary>
        /// The transfer number to give to the next share transfer. The counter moves on; with save
        /// it is written at once for a stored corporation, else with the corporation's next save.
        /// </summary>
        public int GetNextTransfertNumber(bool save = true)
        {
            // A stored value of 0 or less counts as 1. Example: a stored 0 gives 1 and stores 2; a
            // stored 7 gives 7 and stores 8.
            int number = ShareTransfertNextNumber > 0 ? ShareTransfertNextNumber : 1;
            ShareTransfertNextNumber = number + 1;
            // A new corporation is not saved here, and the raised counter goes in with its first
            // save. Passing save as false lets several numbers be taken before one later save.
            if (save && !IsNew)
                Save();
            return number;
        }

        public IEnumerable<CorpoActor> GetDirectors()
        {
            // Each call hands this corporation to BTCorpo; this class caches none of the three
            // lists.
            return BTCorpo.GetDirectors(this);
        }

        public IEnumerable<CorpoActor> GetAdministrators()
        {
            return BTCorpo.GetAdministrators(this);
        }

        public IEnumerable<CorpoActor> GetShareholders()
        {
            return BTCorpo.GetShareholders(this);
        }

        /// <summary>
        /// Gives the corporation its other names read at once for several corporations
        /// (CorporationInfoCollection.FetchOtherNames).
        /// </summary>
        internal void AssignOtherNames(IEnumerable<OtherName> otherNames)
        {
            // The parent is this corporation and the parent tracker is not assigned. The tracker
            // is stopped so the given names are added while it is not tracking.
            OtherNameCollection collection = new OtherNameCollection(this, OtherNameAttributes.CorporationId, false, Context);
            collection.Tracker.Stop();
            foreach (OtherName otherName in otherNames)
                collection.Add(otherName);
            // The collection is marked as not needing a load, then the tracker restarts so later
            // edits are tracked. The lazy holder is replaced, so OtherNames returns this
            // collection.
            collection.NeedsToBeLoaded = false;
            collection.Tracker.Start();
            m_OtherNames.Value = collection;
        }

        private LocalizableString GetString(string listName, Enum attribute, ref LocalizableString field)
        {
            // Reads the list only when nothing is cached and the attribute holds a value that is
            // neither null nor DBNull; the attribute is the string's id, converted to int. With no
            // value, it returns the cached field, which is null unless set.
            if (field == null && Attributes[attribute] != null && !(Attributes[attribute] is DBNull))
                field = Singleton<LocalizableStringManager>.Instance.GetLocalizableString(listName, Convert.ToInt32(Attributes[attribute]), Context);
            return field;
        }

        #endregion

        #region Properties

        public int ActorId
        {
            // An unset id reads as 0 through Convert.ToInt32.
            get { return Convert.ToInt32(Attributes[CorporationInfoAttributes.ActorId]); }
            set
            {
                // A real change drops the held actor and signals Actor, so bound views show the
                // new company.
                if (SetAttribute(CorporationInfoAttributes.ActorId, value))
                {
                    m_Actor.Reset();
                    NotifyPropertyChanged(nameof(Actor));
                }
            }
        }

        /// <summary>
        /// The company.
        /// </summary>
        public MoralActor Actor
        {
            // The as cast gives null when the linked actor is not a MoralActor.
            get { return m_Actor.Value as MoralActor; }
            set { SetObjectProperty(nameof(Actor), m_Actor, value); }
        }

        /// <summary>
        /// The current head office address of the company; null when it has none.
        /// </summary>
        public Address Headquarters
        {
            get
            {
                // Picks the first actor address whose type has the Headquarters system id and
                // whose End is null or after the current moment; Start is not checked. With no
                // actor the result is null.
                return Actor?.Addresses.FirstOrDefault(x => x.Type != null && x.Type.SystemId == MoralActorAddressSystemIds.Headquarters
                                                         && (x.End == null || x.End > DateTime.Now));
            }
        }

        public int CheckerId
        {
            get { return Convert.ToInt32(Attributes[CorporationInfoAttributes.CheckerId]); }
            set
            {
                // Only the held checker is reset on a change, and the next read of Checker follows
                // the new id.
                if (SetAttribute(CorporationInfoAttributes.CheckerId, value))
                    m_Checker.Reset();
            }
        }

        /// <summary>
        /// The person who checks the financial statements.
        /// </summary>
        public Actor Checker
        {
            get { return m_Checker.Value; }
            set { SetObjectProperty(nameof(Checker), m_Checker, value); }
        }

        public int CheckerFirmId
        {
            get { return Convert.ToInt32(Attributes[CorporationInfoAttributes.CheckerFirmId]); }
            set
            {
                if (SetAttribute(CorporationInfoAttributes.CheckerFirmId, value))
                    m_CheckerFirm.Reset();
            }
        }

        /// <summary>
        /// The firm of the checker.
        /// </summary>
        public Actor CheckerFirm
        {
            get { return m_CheckerFirm.Value; }
            set { SetObjectProperty(nameof(CheckerFirm), m_CheckerFirm, value); }
        }

        public int AddressForServiceId
        {
            get { return Convert.ToInt32(Attributes[CorporationInfoAttributes.AddressForServiceId]); }
            set
            {
                if (SetAttribute(CorporationInfoAttributes.AddressForServiceId, value))
                    m_AddressForService.Reset();
            }
        }

        public Address AddressForService
        {
            get { return m_AddressForService.Value; }
            set { SetObjectProperty(nameof(AddressForService), m_AddressForService, value); }
        }

        public int AddressForServiceContactId
        {
            get { return Convert.ToInt32(Attributes[CorporationInfoAttributes.AddressForServiceContactId]); }
            set
            {
                if (SetAttribute(CorporationInfoAttributes.AddressForServiceContactId, value))
                    m_AddressForServiceContact.Reset();
            }
        }

        public Contact AddressForServiceContact
        {
            get { return m_AddressForServiceContact.Value; }
            set { SetObjectProperty(nameof(AddressForServiceContact), m_AddressForServiceContact, value); }
        }

        public int? JudicialDistrictId
        {
            // A missing attribute reads as null, so the corporation may have no judicial district.
            get { return Attributes[CorporationInfoAttributes.JudicialDistrictId] == null ? (int?)null : Convert.ToInt32(Attributes[CorporationInfoAttributes.JudicialDistrictId]); }
            set
            {
                if (SetNullableAttribute(CorporationInfoAttributes.JudicialDistrictId, value))
                    m_JudicialDistrict.Reset();
            }
        }

        public JudicialDistrict JudicialDistrict
        {
            get { return m_JudicialDistrict.Value; }
            set { SetObjectProperty(nameof(JudicialDistrict), m_JudicialDistrict, value); }
        }

        public string BookNumber
        {
            get { return Attributes[CorporationInfoAttributes.BookNumber] as string; }
            set { SetAttribute(CorporationInfoAttributes.BookNumber, value); }
        }

        public string PlaceOfIssue
        {
            get { return Attributes[CorporationInfoAttributes.PlaceOfIssue] as string; }
            set { SetAttribute(CorporationInfoAttributes.PlaceOfIssue, value); }
        }

        public DateTime? ImmatriculationDate
        {
            // The as cast gives null for a missing value or for one that is not a DateTime, such
            // as DBNull.
            get { return Attributes[CorporationInfoAttributes.ImmatriculationDate] as DateTime?; }
            set { SetNullableAttribute(CorporationInfoAttributes.ImmatriculationDate, value); }
        }

        public DateTime? FinancialYearEnd
        {
            get { return Attributes[CorporationInfoAttributes.FinancialYearEnd] as DateTime?; }
            set { SetNullableAttribute(CorporationInfoAttributes.FinancialYearEnd, value); }
        }

        public bool IsFinancialStatementChecked
        {
            // Convert.ToBoolean reads a missing attribute as false.
            get { return Convert.ToBoolean(Attributes[CorporationInfoAttributes.FinancialStatementChecked]); }
            set { SetAttribute(CorporationInfoAttributes.FinancialStatementChecked, value); }
        }

        public bool HasUnanimousShareholderAgreement
        {
            get { return Convert.ToBoolean(Attributes[CorporationInfoAttributes.HasUnanimousShareholderAgreement]); }
            set { SetAttribute(CorporationInfoAttributes.HasUnanimousShareholderAgreement, value); }
        }

        public DateTime? UnanimousShareholderAgreementSignDate
        {
            get { return Attributes[CorporationInfoAttributes.UnanimousShareholderAgreementSignDate] as DateTime?; }
            set { SetNullableAttribute(CorporationInfoAttributes.UnanimousShareholderAgreementSignDate, value); }
        }

        public bool HasBoardPowerWithdrawn
        {
            get { return Convert.ToBoolean(Attributes[CorporationInfoAttributes.HasBoardPowerWithdrawn]); }
            set { SetAttribute(CorporationInfoAttributes.HasBoardPowerWithdrawn, value); }
        }

        /// <summary>
        /// The number that the next share transfer takes (see GetNextTransfertNumber).
        /// </summary>
        public int ShareTransfertNextNumber
        {
            // Reads 0 when unset, and GetNextTransfertNumber turns that into 1.
            get { return Convert.ToInt32(Attributes[CorporationInfoAttributes.ShareTransfertNextNumber]); }
            set { SetAttribute(CorporationInfoAttributes.ShareTransfertNextNumber, value); }
        }

        public int? MinDirectorNumber
        {
            // Null when unset, so an unset minimum is not taken for 0.
            get { return Attributes[CorporationInfoAttributes.MinDirectorNumber] == null ? (int?)null : Convert.ToInt32(Attributes[CorporationInfoAttributes.MinDirectorNumber]); }
            set { SetNullableAttribute(CorporationInfoAttributes.MinDirectorNumber, value); }
        }

        public int? MaxDirectorNumber
        {
            get { return Attributes[CorporationInfoAttributes.MaxDirectorNumber] == null ? (int?)null : Convert.ToInt32(Attributes[CorporationInfoAttributes.MaxDirectorNumber]); }
            set { SetNullableAttribute(CorporationInfoAttributes.MaxDirectorNumber, value); }
        }

        public int? FixedDirectorNumber
        {
            get { return Attributes[CorporationInfoAttributes.FixedDirectorNumber] == null ? (int?)null : Convert.ToInt32(Attributes[CorporationInfoAttributes.FixedDirectorNumber]); }
            set { SetNullableAttribute(CorporationInfoAttributes.FixedDirectorNumber, value); }
        }

        /// <summary>
        /// The legal form, a string of the corpo_legal_form list.
        /// </summary>
        public LocalizableString LegalForm
        {
            get { return GetString(CorpoListTypes.LegalForm, CorporationInfoAttributes.LegalForm, ref m_LegalForm); }
            set
            {
                // The by-ref overload updates the cached string along with the attribute. Only on
                // a real change is the legal form row dropped and LegalFormBO signalled.
                if (SetAttribute(CorporationInfoAttributes.LegalForm, value, ref m_LegalForm))
                {
                    m_LegalFormBO = null;
                    NotifyPropertyChanged(nameof(LegalFormBO));
                }
            }
        }

        /// <summary>
        /// The id of the legal form's string (null when none is set).
        /// </summary>
        public int? LegalFormLSId
        {
            // There is no setter, so the id changes only through LegalForm.
            get { return Attributes[CorporationInfoAttributes.LegalForm] == null ? (int?)null : Convert.ToInt32(Attributes[CorporationInfoAttributes.LegalForm]); }
        }

        /// <summary>
        /// The legal form object whose name is the legal form string (its titles and operations).
        /// </summary>
        public LegalForm LegalFormBO
        {
            get
            {
                // Loads only when nothing is cached and the id is set and not 0. Example: a legal
                // form string with id 12 loads the LegalForm row whose NameId is 12. A failed load
                // leaves the cache null, so the next read tries again.
                if (m_LegalFormBO == null && LegalFormLSId.GetValueOrDefault() != 0)
                {
                    LegalForm legalForm = new LegalForm(Context);
                    if (legalForm.Load(new Criterion(CorporateEntities.LegalForm, LegalFormAttributes.NameId, LegalFormLSId.Value)) == Status.Success)
                        m_LegalFormBO = legalForm;
                }
                return m_LegalFormBO;
            }
        }

        /// <summary>
        /// The legal system of the incorporation (initial regime).
        /// </summary>
        public LocalizableString IntialLegalSystem
        {
            // Both legal systems come from the same list and differ only by attribute:
            // InitialRegime here and CurrentRegime below.
            get { return GetString(CorpoListTypes.LegalSystem, CorporationInfoAttributes.InitialRegime, ref m_IntialLegalSystem); }
            set { SetAttribute(CorporationInfoAttributes.InitialRegime, value, ref m_IntialLegalSystem); }
        }

        /// <summary>
        /// The legal system that governs the corporation now (current regime).
        /// </summary>
        public LocalizableString CurrentLegalSystem
        {
            get { return GetString(CorpoListTypes.LegalSystem, CorporationInfoAttributes.CurrentRegime, ref m_CurrentLegalSystem); }
            set { SetAttribute(CorporationInfoAttributes.CurrentRegime, value, ref m_CurrentLegalSystem); }
        }

        public LocalizableString EndReason
        {
            get { return GetString(CorpoListTypes.EndReason, CorporationInfoAttributes.EndReason, ref m_EndReason); }
            set { SetAttribute(CorporationInfoAttributes.EndReason, value, ref m_EndReason); }
        }

        public LocalizableString NumberEmployees
        {
            // The employee count is a list entry, not a number: the attribute holds the id of a
            // string in the NumberEmployees list.
            get { return GetString(CorpoListTypes.NumberEmployees, CorporationInfoAttributes.NumberOfEmployees, ref m_NumberEmployees); }
            set { SetAttribute(CorporationInfoAttributes.NumberOfEmployees, value, ref m_NumberEmployees); }
        }

        public LocalizableString CorporationType
        {
            get { return GetString(CorpoListTypes.CorporationType, CorporationInfoAttributes.CorporationType, ref m_CorporationType); }
            set { SetAttribute(CorporationInfoAttributes.CorporationType, value, ref m_CorporationType); }
        }

        public LocalizableString CorporationStatus
        {
            get { return GetString(CorpoListTypes.CorporationStatus, CorporationInfoAttributes.CorporationStatus, ref m_CorporationStatus); }
            set { SetAttribute(CorporationInfoAttributes.CorporationStatus, value, ref m_CorporationStatus); }
        }

        /// <summary>
        /// The directors, officers, shareholders and other people of the corporation.
        /// </summary>
        public CorpoActorCollection CorpoActors
        {
            // Created on the first read by the lazy dependency and kept for later reads.
            get { return m_CorpoActors.Value; }
        }

        public ShareCategoryCollection ShareCategories
        {
            get { return m_ShareCategories.Value; }
        }

        public ShareTransactionCollection ShareTransactions
        {
            get { return m_ShareTransactions.Value; }
        }

        public OtherNameCollection OtherNames
        {
            // Gives the collection last set by AssignOtherNames, if any; otherwise it gives one
            // created on the first read.
            get { return m_OtherNames.Value; }
        }

        public MergeCollection Merges
        {
            get { return m_Merges.Value; }
        }

        public AccountantCollection Accountants
        {
            get { return m_Accountants.Value; }
        }

        public BankInfoCollection BankInfos
        {
            get { return m_BankInfos.Value; }
        }

        public IncorporatorCollection Incorporators
        {
            get { return m_Incorporators.Value; }
        }

        #endregion
    }
}
