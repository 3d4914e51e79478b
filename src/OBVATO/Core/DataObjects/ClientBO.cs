/*
 * Keeps a client record as an attribute set: plain values and ids sit in attributes, and linked
 * actors and dependent collections (fees, classifications, meta data, referrals) sit in lazy
 * holders read on first use. The billing data is one Client object held in a single attribute. Its
 * wrapper properties read defaults while that object is absent, create it on the first real
 * change, and set IsDirty themselves, because they edit the object in place rather than through
 * SetAttribute. Saving fills a missing number from the client number rule before the base save,
 * and each successful save or delete then updates the search index. ValidateNumber accepts the
 * same missing number that the save will fill.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccess;
using OBVATO.Core.MetaData;
using OBVATO.Utilities;
using OBVATO.Core.Utils;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The client record of an actor, for a period: its client number, the lawyer responsible for
    /// the client, the respondent, and the billing data (ClientData).
    /// </summary>
    public class ClientBO : LifetimeBusinessObject, IClassificableObject
    {
        /// <summary>
        /// The entity the ClientBO is stored under.
        /// </summary>
        public static readonly Enum Entity = MatterEntity.ClientBO;

        private LazyBusinessObjectCollection<FeeCollection> m_Fees;
        /// <summary>
        /// Three actor holders share one creator; the attribute each one is bound to (actor,
        /// responsible, RespondantId) tells them apart.
        /// </summary>
        private LazyBusinessObject<Actor> m_Actor;
        private LazyBusinessObject<Actor> m_Responsible;
        private LazyBusinessObject<Actor> m_Respondent;
        private LazyBusinessObjectCollection<ClassificationItemLinkCollection> m_Classifications;
        private LazyBusinessObjectCollection<MetaDataCollection> m_MetaDataCollection;
        private LazyBusinessObjectCollection<ReferencementCollection> m_Referencements;

        public ClientBO(Context context = null) : base(context)
        {
        }

        public ClientBO(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public ClientBO(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            m_Actor = new LazyBusinessObject<Actor>(Singleton<ActorCreator>.Instance, this, ClientBOAttributes.ActorId, false, Context);
            m_Responsible = new LazyBusinessObject<Actor>(Singleton<ActorCreator>.Instance, this, ClientBOAttributes.ResponsibleId, false, Context);
            m_Respondent = new LazyBusinessObject<Actor>(Singleton<ActorCreator>.Instance, this, ClientBOAttributes.RespondantId, false, Context);
            // Each dependency is given the attribute of its rows that holds the owner's id
            // (ObjectId).
            m_Classifications = CreateLazyDependency(Singleton<ClassificationItemLinkCollectionCreator>.Instance, ClassificationItemLinkAttributes.ObjectId);
            m_MetaDataCollection = CreateLazyDependency(Singleton<MetaDataCollectionCreator>.Instance, MetaDataAttributes.ObjectId);
            m_Referencements = CreateLazyDependency(Singleton<ReferencementCollectionCreator>.Instance, ReferencementAttributes.ObjectId);
            m_Fees = CreateLazyDependency(Singleton<FeeCollectionCreator>.Instance, FeeAttributes.ObjectId);
        }

        /// <summary>
        /// The fees (rates) given to it.
        /// </summary>
        public FeeCollection Fees
        {
            get { return m_Fees.Value; }
        }

        /// <summary>
        /// Lets ClientBOCollection.AssignClassifications hand in links it read for many clients at
        /// once, so Classifications does not read them again.
        /// </summary>
        internal void SetLoadedClassifications(ClassificationItemLinkCollection classifications)
        {
            m_Classifications.Value = classifications;
        }

        /// <summary>
        /// Used by ClientBOCollection.AssignActors to give the client an actor that was already
        /// read in bulk.
        /// </summary>
        internal void SetLoadedActor(Actor actor)
        {
            m_Actor.Value = actor;
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAClientBO(Context.Storage);
        }

        /// <summary>
        /// A new client left without a number (automatic numbering, ClientModel) takes the next one
        /// of the client number rule. The client lists and reports read the search index: its entry
        /// follows each save and delete.
        /// </summary>
        public override Status DoSave()
        {
            // A number is drawn only for a new client that is not deleted and has no number. With
            // no rule, NumberRule is null and the number is left as it is; a null from
            // GetNextNumber also keeps it. This step must come before base.DoSave so that the
            // drawn number is stored with the record.
            if (IsNew && !IsDeleted && string.IsNullOrEmpty(Number))
                Number = NumberRule?.GetNextNumber() ?? Number;

            Status saved = base.DoSave();
            // The index follows only a save that succeeded. A deleted object is not synced here;
            // DoDelete syncs it after a successful delete.
            if (saved == Status.Success && !IsDeleted)
                SyncIndex();
            return saved;
        }

        public override Status DoDelete()
        {
            Status status = base.DoDelete();
            // A failed delete leaves the index entry as it was.
            if (status == Status.Success)
                SyncIndex();
            return status;
        }

        /// <summary>
        /// Brings the search index entry of the client in line with it (removes it once deleted).
        /// </summary>
        internal void SyncIndex()
        {
            // A new synchronizer is built on each call, from the context, the client creator and
            // the indexed-client creator.
            new IndexSynchro<ClientBO>(Context, Singleton<ClientBOCreator>.Instance, Singleton<IndexedClientCreator>.Instance).Sync(this);
        }

        public override string ToString()
        {
            // Never null, so a client without a number shows as empty text.
            return Number ?? string.Empty;
        }

        /// <summary>
        /// The client number is required, unless a new client is to take it from its rule at the save.
        /// </summary>
        public void ValidateNumber(ValidationResult result)
        {
            // Mirrors DoSave: a new client with no number passes when PeekNextNumber gives a
            // non-empty value. Example: a new client with an empty Number and a rule that peeks a
            // value gets no error. The same client with no rule, or with a rule that peeks empty,
            // gets ErrorClientNumberEmpty.
            if (IsNew && string.IsNullOrEmpty(Number) && !string.IsNullOrEmpty(NumberRule?.PeekNextNumber()))
                return;
            ValidationManager.ValidateStringNotEmpty(Number, CoreStrings.ResourceManager.GetString("ErrorClientNumberEmpty", CoreStrings.Culture), result);
        }

        private NumberExpression NumberRule
        {
            // Looked up afresh on each access. DoSave and ValidateNumber both allow a null result
            // through the ?. operator.
            get { return BTNumberExpression.Get(BTActor.c_ClientNumberExpressionName, Context); }
        }

        public string Number
        {
            get { return Attributes[ClientBOAttributes.Number] as string; }
            set { SetAttribute(ClientBOAttributes.Number, value); }
        }

        public int ActorId
        {
            // A missing attribute reads as 0.
            get { return Convert.ToInt32(Attributes[ClientBOAttributes.ActorId]); }
            set
            {
                // The cached actor is dropped and Actor announced only when SetAttribute returns
                // true.
                if (SetAttribute(ClientBOAttributes.ActorId, value))
                {
                    m_Actor.Reset();
                    NotifyPropertyChanged(nameof(Actor));
                }
            }
        }

        public Actor Actor
        {
            get { return m_Actor.Value; }
            set { SetObjectProperty(nameof(Actor), m_Actor, value); }
        }

        /// <summary>
        /// The lawyer responsible for the client (its ERC).
        /// </summary>
        public int? ResponsibleId
        {
            get { return Attributes[ClientBOAttributes.ResponsibleId] as int?; }
            set
            {
                if (SetNullableAttribute(ClientBOAttributes.ResponsibleId, value))
                {
                    m_Responsible.Reset();
                    NotifyPropertyChanged(nameof(Responsible));
                }
            }
        }

        public Actor Responsible
        {
            get { return m_Responsible.Value; }
            set { SetObjectProperty(nameof(Responsible), m_Responsible, value); }
        }

        /// <summary>
        /// The person who answers for the client.
        /// </summary>
        public int? RespondentId
        {
            get { return Attributes[ClientBOAttributes.RespondantId] as int?; }
            set
            {
                if (SetNullableAttribute(ClientBOAttributes.RespondantId, value))
                {
                    m_Respondent.Reset();
                    NotifyPropertyChanged(nameof(Respondent));
                }
            }
        }

        public Actor Respondent
        {
            get { return m_Respondent.Value; }
            set { SetObjectProperty(nameof(Respondent), m_Respondent, value); }
        }

        /// <summary>
        /// The responsible lawyer is imposed on the client's matters.
        /// </summary>
        public bool ImposedResponsible
        {
            // Convert.ToBoolean reads a missing attribute as false.
            get { return Convert.ToBoolean(Attributes[ClientBOAttributes.ImposedResponsible]); }
            set { SetAttribute(ClientBOAttributes.ImposedResponsible, value); }
        }

        /// <summary>
        /// The billing data of the client.
        /// </summary>
        internal Client ClientData
        {
            // Null until billing data exists; the as cast also gives null for a stored value of
            // another type.
            get { return Attributes[ClientBOAttributes.ClientData] as Client; }
            set { SetAttribute(ClientBOAttributes.ClientData, value); }
        }

        #region Billing data (ClientData)

        /// <summary>
        /// The billing data, created empty the first time a value is given.
        /// </summary>
        private Client EditableClientData
        {
            get
            {
                // Writes the new Client straight into the attribute rather than through
                // SetAttribute; the change made by the caller is then marked by ClientDataChanged.
                if (ClientData == null)
                    Attributes[ClientBOAttributes.ClientData] = new Client();
                return ClientData;
            }
        }

        /// <summary>
        /// A value of the billing data changed: the object is saved with its next save.
        /// </summary>
        private void ClientDataChanged(string propertyName)
        {
            // Needed because the setters change the Client object in place, so no SetAttribute
            // call records the edit.
            IsDirty = true;
            NotifyPropertyChanged(propertyName);
        }

        public int? CorrespondingAddressId
        {
            // Each getter reads a default (null or false) while there is no billing data. Each
            // setter compares with that value first, so setting a default on a client without
            // billing data creates no Client and does not set IsDirty. Example: UseOfficeTax =
            // false with no ClientData reads false, Equals is true, and nothing changes.
            get { return ClientData != null ? ClientData.CorrespondingAddressId : null; }
            set
            {
                if (!Equals(CorrespondingAddressId, value))
                {
                    EditableClientData.CorrespondingAddressId = value;
                    ClientDataChanged(nameof(CorrespondingAddressId));
                }
            }
        }

        public int? CorrespondingPhoneId
        {
            get { return ClientData != null ? ClientData.CorrespondingPhoneId : null; }
            set
            {
                if (!Equals(CorrespondingPhoneId, value))
                {
                    EditableClientData.CorrespondingPhoneId = value;
                    ClientDataChanged(nameof(CorrespondingPhoneId));
                }
            }
        }

        public List<int> EmailIds
        {
            get { return ClientData != null ? ClientData.EmailIds : null; }
            set
            {
                if (!Equals(EmailIds, value))
                {
                    EditableClientData.EmailIds = value;
                    ClientDataChanged(nameof(EmailIds));
                }
            }
        }

        public int? TaxGroupClassificationItemId
        {
            get { return ClientData != null ? ClientData.TaxGroupClassificationItemId : null; }
            set
            {
                if (!Equals(TaxGroupClassificationItemId, value))
                {
                    EditableClientData.TaxGroupClassificationItemId = value;
                    ClientDataChanged(nameof(TaxGroupClassificationItemId));
                }
            }
        }

        public bool UseOfficeTax
        {
            get { return ClientData != null ? ClientData.UseOfficeTax : false; }
            set
            {
                if (!Equals(UseOfficeTax, value))
                {
                    EditableClientData.UseOfficeTax = value;
                    ClientDataChanged(nameof(UseOfficeTax));
                }
            }
        }

        /// <summary>
        /// The credit limit of the billing data, never null (empty, unused, until it is given):
        /// the matters' finance reads it on every client card and the client screen edits it in place.
        /// </summary>
        public CreditLimitInfo CreditLimitInfo
        {
            // Unlike the other getters, this one goes through EditableClientData, so merely
            // reading it on a client with no billing data stores an empty Client in the attribute.
            get { return EditableClientData.CreditLimitInfo; }
            set
            {
                if (!Equals(CreditLimitInfo, value))
                {
                    EditableClientData.CreditLimitInfo = value;
                    ClientDataChanged(nameof(CreditLimitInfo));
                }
            }
        }

        public int? InvoiceTemplateId
        {
            get { return ClientData != null ? ClientData.InvoiceTemplateId : null; }
            set
            {
                if (!Equals(InvoiceTemplateId, value))
                {
                    EditableClientData.InvoiceTemplateId = value;
                    ClientDataChanged(nameof(InvoiceTemplateId));
                }
            }
        }

        public int? AccountStatementTemplateId
        {
            get { return ClientData != null ? ClientData.AccountStatementTemplateId : null; }
            set
            {
                if (!Equals(AccountStatementTemplateId, value))
                {
                    EditableClientData.AccountStatementTemplateId = value;
                    ClientDataChanged(nameof(AccountStatementTemplateId));
                }
            }
        }

        public int? InvoiceProjectReportTemplateId
        {
            get { return ClientData != null ? ClientData.InvoiceProjectReportTemplateId : null; }
            set
            {
                if (!Equals(InvoiceProjectReportTemplateId, value))
                {
                    EditableClientData.InvoiceProjectReportTemplateId = value;
                    ClientDataChanged(nameof(InvoiceProjectReportTemplateId));
                }
            }
        }

        public bool ManageAccountStatement
        {
            get { return ClientData != null ? ClientData.ManageAccountStatement : false; }
            set
            {
                if (!Equals(ManageAccountStatement, value))
                {
                    EditableClientData.ManageAccountStatement = value;
                    ClientDataChanged(nameof(ManageAccountStatement));
                }
            }
        }

        public string InvoiceNote
        {
            get { return ClientData != null ? ClientData.InvoiceNote : null; }
            set
            {
                if (!Equals(InvoiceNote, value))
                {
                    EditableClientData.InvoiceNote = value;
                    ClientDataChanged(nameof(InvoiceNote));
                }
            }
        }

        public int? ClientFeeLevelId
        {
            // Maps to the FeeLevelId of the Client; only the property name here carries the Client
            // prefix.
            get { return ClientData != null ? ClientData.FeeLevelId : null; }
            set
            {
                if (!Equals(ClientFeeLevelId, value))
                {
                    EditableClientData.FeeLevelId = value;
                    ClientDataChanged(nameof(ClientFeeLevelId));
                }
            }
        }

        public bool RestrictFeeLevel
        {
            get { return ClientData != null ? ClientData.RestrictFeeLevel : false; }
            set
            {
                if (!Equals(RestrictFeeLevel, value))
                {
                    EditableClientData.RestrictFeeLevel = value;
                    ClientDataChanged(nameof(RestrictFeeLevel));
                }
            }
        }

        /// <summary>
        /// The address to which the client's mail goes (read by CorrespondingAddressId).
        /// </summary>
        public Address CorrespondingAddressRef
        {
            get
            {
                // The address is read once, the first time it is asked for with a non-zero id, and
                // is then kept on the Client; an id of null or 0 causes no read. Example: with id
                // 42 and no cached address, address 42 is read, and a second call returns the
                // cached object.
                if (ClientData != null && ClientData.CorrespondingAddressRef == null && ClientData.CorrespondingAddressId.GetValueOrDefault() != 0)
                    ClientData.CorrespondingAddressRef = Singleton<AddressCreator>.Instance.Create(ClientData.CorrespondingAddressId.Value, Context);
                return ClientData?.CorrespondingAddressRef;
            }
            set
            {
                EditableClientData.CorrespondingAddressRef = value;
                // The id is set only from a saved address: a saved address with Id 42 stores 42,
                // while null or a new address stores null. The id is written on the Client
                // directly, so only CorrespondingAddressRef is announced.
                EditableClientData.CorrespondingAddressId = value != null && !value.IsNew ? value.Id : (int?)null;
                ClientDataChanged(nameof(CorrespondingAddressRef));
            }
        }

        /// <summary>
        /// The phone number at which the client is reached (read by CorrespondingPhoneId).
        /// </summary>
        public Phone CorrespondingPhoneRef
        {
            get
            {
                // Same caching as CorrespondingAddressRef, keyed by the phone id.
                if (ClientData != null && ClientData.CorrespondingPhoneRef == null && ClientData.CorrespondingPhoneId.GetValueOrDefault() != 0)
                    ClientData.CorrespondingPhoneRef = Singleton<PhoneCreator>.Instance.Create(ClientData.CorrespondingPhoneId.Value, Context);
                return ClientData?.CorrespondingPhoneRef;
            }
            set
            {
                EditableClientData.CorrespondingPhoneRef = value;
                // Same rule as for the address: only a saved phone leaves its id.
                EditableClientData.CorrespondingPhoneId = value != null && !value.IsNew ? value.Id : (int?)null;
                ClientDataChanged(nameof(CorrespondingPhoneRef));
            }
        }

        /// <summary>
        /// The emails to which the client's documents are sent (read by EmailIds).
        /// </summary>
        public ObservableCollection<Email> EmailsRef
        {
            get
            {
                // Built once from EmailIds, when they exist and no collection is cached. Ids for
                // which the creator returns null are skipped, so the collection can hold fewer
                // items than EmailIds. Example: ids 3, 7 and 9, with 7 not readable, give a
                // collection of two emails.
                if (ClientData != null && ClientData.EmailsRef == null && ClientData.EmailIds != null)
                {
                    ObservableCollection<Email> emails = new ObservableCollection<Email>();
                    foreach (int id in ClientData.EmailIds)
                    {
                        Email email = Singleton<EmailCreator>.Instance.Create(id, Context);
                        if (email != null)
                            emails.Add(email);
                    }
                    ClientData.EmailsRef = emails;
                }
                return ClientData?.EmailsRef;
            }
            set
            {
                // Only the cached collection is replaced; EmailIds is not rewritten here.
                EditableClientData.EmailsRef = value;
                ClientDataChanged(nameof(EmailsRef));
            }
        }

        #endregion

        /// <summary>
        /// The referrals of the client (who referred it, for which period, with which incentive).
        /// </summary>
        public ReferencementCollection Referencements
        {
            // Read on first access through its lazy dependency.
            get { return m_Referencements.Value; }
        }

        public ClassificationItemLinkCollection Classifications
        {
            get { return m_Classifications.Value; }
        }

        public MetaDataCollection MetaDataCollection
        {
            get { return m_MetaDataCollection.Value; }
        }
    }
}
