using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccess;
using OBVATO.Core.MetaData;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The supplier record of an actor, for a period: its supplier number, the person responsible
    /// for the supplier, the respondent, and the supplier's billing data (SupplierData: account,
    /// taxes and tax numbers, currency, payment reference...), which the properties below read and
    /// write.
    /// </summary>
    public class SupplierBO : LifetimeBusinessObject, IClassificableObject
    {
        private LazyBusinessObject<Actor> m_Actor;
        private LazyBusinessObject<Actor> m_Responsible;
        private LazyBusinessObject<Actor> m_Respondent;
        private LazyBusinessObjectCollection<ClassificationItemLinkCollection> m_Classifications;

        public SupplierBO(Context context = null) : base(context)
        {
        }

        public SupplierBO(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public SupplierBO(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            m_Actor = new LazyBusinessObject<Actor>(Singleton<ActorCreator>.Instance, this, SupplierBOAttributes.ActorId, false, Context);
            m_Responsible = new LazyBusinessObject<Actor>(Singleton<ActorCreator>.Instance, this, SupplierBOAttributes.ResponsibleId, false, Context);
            m_Respondent = new LazyBusinessObject<Actor>(Singleton<ActorCreator>.Instance, this, SupplierBOAttributes.RespondantId, false, Context);
            m_Classifications = CreateLazyDependency(Singleton<ClassificationItemLinkCollectionCreator>.Instance, ClassificationItemLinkAttributes.ObjectId);
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DASupplierBO(Context.Storage);
        }

        /// <summary>
        /// A new supplier without a number of its own (the card's automatic numbering) takes the
        /// next number of the supplier number rule on its first save.
        /// </summary>
        public override Status DoSave()
        {
            if (IsNew && !IsDeleted && string.IsNullOrEmpty(Number))
                Number = NumberRule?.GetNextNumber();

            Status status = base.DoSave();
            if (status == Status.Success && !IsDeleted)
                SyncIndex();
            return status;
        }

        public override Status DoDelete()
        {
            Status status = base.DoDelete();
            if (status == Status.Success)
                SyncIndex();
            return status;
        }

        /// <summary>
        /// Brings the search index entry of the supplier in line with it (removes it once deleted).
        /// </summary>
        internal void SyncIndex()
        {
            IndexedObject<SupplierBO> entry = Singleton<IndexedSupplierCreator>.Instance.Create(Id, Context) ?? new IndexedSupplier(Context);
            entry.SyncFrom(this);
        }

        public override string ToString()
        {
            return Number ?? string.Empty;
        }

        /// <summary>
        /// The supplier number is required, but from a new supplier that the number rule numbers
        /// on its first save.
        /// </summary>
        public void ValidateNumber(ValidationResult result)
        {
            if (IsNew && string.IsNullOrEmpty(Number) && NumberRule != null)
                return;
            ValidationManager.ValidateStringNotEmpty(Number, CoreStrings.ErrTransactionNumberEmpty, result);
        }

        private NumberExpression NumberRule
        {
            get { return BTNumberExpression.Get(BTActor.c_SupplierNumberExpressionName, Context, null); }
        }

        public string Number
        {
            get { return Attributes[SupplierBOAttributes.Number] as string; }
            set { SetAttribute(SupplierBOAttributes.Number, value); }
        }

        public int ActorId
        {
            get { return Convert.ToInt32(Attributes[SupplierBOAttributes.ActorId]); }
            set
            {
                if (SetAttribute(SupplierBOAttributes.ActorId, value))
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

        public int? ResponsibleId
        {
            get { return Attributes[SupplierBOAttributes.ResponsibleId] as int?; }
            set
            {
                if (SetNullableAttribute(SupplierBOAttributes.ResponsibleId, value))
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
        /// The person who answers for the supplier.
        /// </summary>
        public int? RespondentId
        {
            get { return Attributes[SupplierBOAttributes.RespondantId] as int?; }
            set
            {
                if (SetNullableAttribute(SupplierBOAttributes.RespondantId, value))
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
        /// The billing data of the supplier; JSON text read from storage is turned into its object
        /// once.
        /// </summary>
        internal Supplier SupplierData
        {
            get
            {
                string text = Attributes[SupplierBOAttributes.SupplierData] as string;
                if (text != null)
                    Attributes[SupplierBOAttributes.SupplierData] = string.IsNullOrWhiteSpace(text) || text == "null" ? null : JsonConvert.DeserializeObject<BaseMetaData>(text, new MetaDataConverter());
                return Attributes[SupplierBOAttributes.SupplierData] as Supplier;
            }
            set { SetAttribute(SupplierBOAttributes.SupplierData, value); }
        }

        /// <summary>
        /// Changes a value of the billing data (created on first change) as a change of the
        /// supplier.
        /// </summary>
        private void SetData(Action<Supplier> set, string propertyName)
        {
            Supplier data = SupplierData;
            if (data == null)
            {
                data = new Supplier();
                SupplierData = data;
            }
            set(data);
            IsDirty = true;
            NotifyPropertyChanged(propertyName);
        }

        /// <summary>
        /// The account of the supplier in the general ledger.
        /// </summary>
        public int? GLAccountId
        {
            get { return SupplierData?.GLAccountId; }
            set { SetData(x => x.GLAccountId = value, nameof(GLAccountId)); }
        }

        /// <summary>
        /// The supplier's registration number for each tax (by tax id): the billing data's own
        /// list (made with the data when there is none yet), which the supplier card fills in place.
        /// </summary>
        public Dictionary<int, string> TaxesAndNumbers
        {
            get
            {
                if (SupplierData == null)
                    Attributes[SupplierBOAttributes.SupplierData] = new Supplier();
                return SupplierData.TaxesAndNumbers;
            }
            set { SetData(x => x.TaxesAndNumbers = value, nameof(TaxesAndNumbers)); }
        }

        public string PaymentReference
        {
            get { return SupplierData?.PaymentReference; }
            set { SetData(x => x.PaymentReference = value, nameof(PaymentReference)); }
        }

        public bool UseOfficeTax
        {
            get { return SupplierData?.UseOfficeTax ?? false; }
            set { SetData(x => x.UseOfficeTax = value, nameof(UseOfficeTax)); }
        }

        public int? TaxGroupClassificationItemId
        {
            get { return SupplierData?.TaxGroupClassificationItemId; }
            set { SetData(x => x.TaxGroupClassificationItemId = value, nameof(TaxGroupClassificationItemId)); }
        }

        public int? CurrencyId
        {
            get { return SupplierData?.CurrencyId; }
            set { SetData(x => x.CurrencyId = value, nameof(CurrencyId)); }
        }

        public int? CorrespondingAddressId
        {
            get { return SupplierData?.CorrespondingAddressId; }
            set { SetData(x => x.CorrespondingAddressId = value, nameof(CorrespondingAddressId)); }
        }

        /// <summary>
        /// The address the supplier is written to, read from CorrespondingAddressId on first use.
        /// </summary>
        public Address CorrespondingAddressRef
        {
            get
            {
                Supplier data = SupplierData;
                if (data == null)
                    return null;
                if (data.CorrespondingAddressRef == null && data.CorrespondingAddressId.HasValue)
                    data.CorrespondingAddressRef = Singleton<AddressCreator>.Instance.Create(data.CorrespondingAddressId.Value, Context);
                return data.CorrespondingAddressRef;
            }
            set
            {
                SetData(x =>
                {
                    x.CorrespondingAddressRef = value;
                    x.CorrespondingAddressId = value != null ? (int?)value.Id : null;
                }, nameof(CorrespondingAddressRef));
            }
        }

        /// <summary>
        /// The emails of EmailIds, as the supplier's editor loads them.
        /// </summary>
        public ObservableCollection<Email> EmailsRef
        {
            get { return SupplierData?.EmailsRef; }
            set
            {
                Supplier data = SupplierData;
                if (data == null)
                {
                    data = new Supplier();
                    SetAttribute(SupplierBOAttributes.SupplierData, data, nameof(SupplierData));
                }
                data.EmailsRef = value;
                NotifyPropertyChanged(nameof(EmailsRef));
            }
        }

        public ClassificationItemLinkCollection Classifications
        {
            get { return m_Classifications.Value; }
        }

        internal void SetLoadedClassifications(ClassificationItemLinkCollection classifications)
        {
            m_Classifications.Value = classifications;
        }

        internal void SetLoadedActor(Actor actor)
        {
            m_Actor.Value = actor;
        }

        public List<int> EmailIds
        {
            get { return SupplierData?.EmailIds; }
            set { SetData(x => x.EmailIds = value, nameof(EmailIds)); }
        }

        /// <summary>
        /// An occasional supplier.
        /// </summary>
        public bool IsOccasionnal
        {
            get { return SupplierData?.IsOccasionnal ?? false; }
            set { SetData(x => x.IsOccasionnal = value, nameof(IsOccasionnal)); }
        }
    }
}
