using System;
using System.Linq;
using Newtonsoft.Json;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;
using OBVATO.Core.MetaData;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
  /// <summary>
  /// Values are explicit, so existing numbers must never change.
  /// </summary>
  public enum PPAInfoAttributes
  {
    /// <summary>
    /// PPA (prélèvement préautorisé)
    /// </summary>
    PPAKind = 0,

    /// <summary>
    /// Matter
    /// </summary>
    MatterId = 1,

    /// <summary>
    /// Start
    /// </summary>
    StartDate = 2,

    /// <summary>
    /// End
    /// </summary>
    EndDate = 3,

    /// <summary>
    /// Amount
    /// </summary>
    Amount = 4,

    /// <summary>
    /// LastDate
    /// </summary>
    LastDate = 5,

    /// <summary>
    /// LastAmount
    /// </summary>
    LastAmount = 6,

    /// <summary>
    /// NextDate
    /// </summary>
    NextDate = 7,

    /// <summary>
    /// NextAmount
    /// </summary>
    NextAmount = 8,

    /// <summary>
    /// Remark
    /// </summary>
    Remark = 9,

    /// <summary>
    /// CryptedInfo
    /// </summary>
    CryptedInfo = 10
  }

  /// <summary>
  /// The pre-authorized payment plan (PPA) of a matter: a regular amount taken from the payer's
  /// bank account (direct deposit) or credit card from StartDate to EndDate; the next payment
  /// (NextDate, NextAmount) and the last one made (LastDate, LastAmount). The payer's bank data is
  /// kept encrypted (CryptedInfo); the confirmation emails and the amounts to apply to invoices
  /// are kept in the plan's meta data.
  /// </summary>
  public class PPAInfo : BusinessObject
  {
    /// <summary>
    /// The matter type system id of a supplier's matter.
    /// </summary>
    private const int c_SupplierMatterTypeSystemId = 14;

    private LazyBusinessObject<Matter> m_MatterRef;
    private LazyBusinessObjectCollection<MetaDataCollection> m_MetaDataCollection;
    private DirectDepositInfo m_DirectDeposit;
    private SubLedgerTransaction m_LastTransaction;

    /// <summary>
    /// The payer's bank data, serialized then encrypted into CryptedInfo.
    /// </summary>
    private class DirectDepositInfo
    {
      public string FinancialInstitution { get; set; }
      public string AccountNo { get; set; }
      public string PayerName { get; set; }
    }

    public PPAInfo(Context context = null) : base(context)
    {
    }

    public PPAInfo(int internalId, Context context = null) : base(internalId, context)
    {
    }

    public PPAInfo(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
    {
    }

    protected override void Initialize()
    {
      base.Initialize();
      m_MatterRef = new LazyBusinessObject<Matter>(Singleton<MatterCreator>.Instance, this, PPAInfoAttributes.MatterId, false, Context);
      m_MetaDataCollection = CreateLazyDependency(Singleton<MetaDataCollectionCreator>.Instance, MetaDataAttributes.ObjectId);
    }

    protected override void InitializeValidationManager()
    {
      base.InitializeValidationManager();
      ValidationManager.Register(nameof(StartDate), ValidateStartDate);
      ValidationManager.Register(nameof(EndDate), ValidateEndDate);
      ValidationManager.Register(nameof(NextDate), ValidateNextDate);
      ValidationManager.Register(nameof(Amount), ValidateAmount);
      ValidationManager.Register(nameof(NextAmount), ValidateNextAmount);
      ValidationManager.Register(nameof(DirectDepositFinancialInstitution), ValidateDirectDepositFinanciaInstitution);
      ValidationManager.Register(nameof(DirectDepositAccountNo), ValidateDirectDepositAccountNo);
      ValidationManager.Register(nameof(DirectDepositPayerName), ValidateDirectDepositPayerName);
    }

    internal override DataAccessBase GetDAInstance()
    {
      return new DAPPAInfo(Context.Storage);
    }

    internal override void FinishLoad()
    {
      base.FinishLoad();
      m_DirectDeposit = null;
      m_LastTransaction = null;
    }

    #region Validation

    private string MatterNumber
    {
      get { return MatterRef != null ? MatterRef.Number : string.Empty; }
    }

    /// <summary>
    /// A plan starts on a date.
    /// </summary>
    public void ValidateStartDate(ValidationResult result)
    {
      if (!StartDate.HasValue)
        result.ErrorMessage = string.Format(CoreStrings.PPAInvalidDateConfig, MatterNumber);
    }

    /// <summary>
    /// A plan does not end before it starts.
    /// </summary>
    public void ValidateEndDate(ValidationResult result)
    {
      if (EndDate.HasValue && StartDate.HasValue && EndDate.Value.Date < StartDate.Value.Date)
        result.ErrorMessage = CoreStrings.ErrorStartDateGreaterThanEnd;
    }

    /// <summary>
    /// The next payment falls within the plan.
    /// </summary>
    public void ValidateNextDate(ValidationResult result)
    {
      if (NextDate.HasValue && !IsInPlan(NextDate.Value))
        result.ErrorMessage = string.Format(CoreStrings.PPAInvalidDateConfig, MatterNumber);
    }

    /// <summary>
    /// The regular amount is positive.
    /// </summary>
    public void ValidateAmount(ValidationResult result)
    {
      if (!Amount.AmountIsPositive(false))
        result.ErrorMessage = string.Format(CoreStrings.PPAInvalidAmountConfig, MatterNumber);
    }

    /// <summary>
    /// A next payment has a positive amount.
    /// </summary>
    public void ValidateNextAmount(ValidationResult result)
    {
      if (NextDate.HasValue && !NextAmount.AmountIsPositive(false))
        result.ErrorMessage = string.Format(CoreStrings.PPAInvalidAmountConfig, MatterNumber);
    }

    /// <summary>
    /// A direct deposit names the payer's institution and transit: 9 digits.
    /// </summary>
    public void ValidateDirectDepositFinanciaInstitution(ValidationResult result)
    {
      if (PPAKind == PPAKindType.DirectDeposit && !IsDigits(DirectDepositFinancialInstitution, 9, 9))
        result.ErrorMessage = string.Format(CoreStrings.PPAInvalidMatterConfig, MatterNumber);
    }

    /// <summary>
    /// A direct deposit names the payer's account: up to 12 digits.
    /// </summary>
    public void ValidateDirectDepositAccountNo(ValidationResult result)
    {
      if (PPAKind == PPAKindType.DirectDeposit && !IsDigits(DirectDepositAccountNo, 1, 12))
        result.ErrorMessage = string.Format(CoreStrings.PPAInvalidMatterConfig, MatterNumber);
    }

    /// <summary>
    /// A direct deposit names the payer: up to 30 characters.
    /// </summary>
    public void ValidateDirectDepositPayerName(ValidationResult result)
    {
      if (PPAKind == PPAKindType.DirectDeposit && (string.IsNullOrWhiteSpace(DirectDepositPayerName) || DirectDepositPayerName.Length > 30))
        result.ErrorMessage = string.Format(CoreStrings.PPAInvalidMatterConfig, MatterNumber);
    }

    private static bool IsDigits(string value, int min, int max)
    {
      return value != null && value.Length >= min && value.Length <= max && value.All(char.IsDigit);
    }

    private bool IsInPlan(DateTime date)
    {
      return (!StartDate.HasValue || StartDate.Value.Date <= date.Date) && (!EndDate.HasValue || EndDate.Value.Date >= date.Date);
    }

    /// <summary>
    /// Whether the next payment can be made: 1 its date (set and within the plan), 2 its amount
    /// (positive), 3 its matter (open, with the payer's bank data for a direct deposit); 0 all
    /// three.
    /// </summary>
    public bool CanExecutePayment(int check)
    {
      switch (check)
      {
        case 1:
          return NextDate.HasValue && IsInPlan(NextDate.Value);
        case 2:
          return NextAmount.AmountIsPositive(false);
        case 3:
          if (MatterRef == null || MatterRef.End.HasValue)
            return false;
          if (PPAKind != PPAKindType.DirectDeposit)
            return true;
          ValidationResult result = new ValidationResult();
          ValidateDirectDepositFinanciaInstitution(result);
          ValidateDirectDepositAccountNo(result);
          ValidateDirectDepositPayerName(result);
          return !result.HasError;
        default:
          return CanExecutePayment(1) && CanExecutePayment(2) && CanExecutePayment(3);
      }
    }

    #endregion

    #region Properties

    public PPAKindType PPAKind
    {
      get { return (PPAKindType)Convert.ToInt32(Attributes[PPAInfoAttributes.PPAKind] ?? 0); }
      set { SetAttribute(PPAInfoAttributes.PPAKind, (int)value); }
    }

    public int MatterId
    {
      get { return Convert.ToInt32(Attributes[PPAInfoAttributes.MatterId]); }
      set
      {
        if (SetAttribute(PPAInfoAttributes.MatterId, value))
        {
          m_MatterRef.Reset();
          NotifyPropertyChanged(nameof(MatterRef));
        }
      }
    }

    public Matter MatterRef
    {
      get { return m_MatterRef.Value; }
      set { SetObjectProperty(nameof(MatterRef), m_MatterRef, value); }
    }

    /// <summary>
    /// The plan pays a supplier (its matter is a supplier's).
    /// </summary>
    public bool IsSupplier
    {
      get { return MatterRef != null && MatterRef.MatterTypeSystemId == c_SupplierMatterTypeSystemId; }
    }

    public DateTime? StartDate
    {
      get { return Attributes[PPAInfoAttributes.StartDate] as DateTime?; }
      set { SetNullableAttribute(PPAInfoAttributes.StartDate, value); }
    }

    public DateTime? EndDate
    {
      get { return Attributes[PPAInfoAttributes.EndDate] as DateTime?; }
      set { SetNullableAttribute(PPAInfoAttributes.EndDate, value); }
    }

    /// <summary>
    /// The regular amount of each payment.
    /// </summary>
    public decimal Amount
    {
      get { return Convert.ToDecimal(Attributes[PPAInfoAttributes.Amount]); }
      set { SetAttribute(PPAInfoAttributes.Amount, value.AsAmount()); }
    }

    public DateTime? LastDate
    {
      get { return Attributes[PPAInfoAttributes.LastDate] as DateTime?; }
      set { SetNullableAttribute(PPAInfoAttributes.LastDate, value); }
    }

    public decimal? LastAmount
    {
      get { return Attributes[PPAInfoAttributes.LastAmount] == null ? (decimal?)null : Convert.ToDecimal(Attributes[PPAInfoAttributes.LastAmount]); }
      set { SetNullableAttribute(PPAInfoAttributes.LastAmount, value); }
    }

    public DateTime? NextDate
    {
      get { return Attributes[PPAInfoAttributes.NextDate] as DateTime?; }
      set { SetNullableAttribute(PPAInfoAttributes.NextDate, value); }
    }

    public decimal NextAmount
    {
      get { return Convert.ToDecimal(Attributes[PPAInfoAttributes.NextAmount]); }
      set { SetAttribute(PPAInfoAttributes.NextAmount, value.AsAmount()); }
    }

    public string Remark
    {
      get { return Attributes[PPAInfoAttributes.Remark] as string; }
      set { SetAttribute(PPAInfoAttributes.Remark, value); }
    }

    /// <summary>
    /// The payer's bank data, encrypted.
    /// </summary>
    public string CryptedInfo
    {
      get { return Attributes[PPAInfoAttributes.CryptedInfo] as string; }
      set
      {
        if (SetAttribute(PPAInfoAttributes.CryptedInfo, value))
          m_DirectDeposit = null;
      }
    }

    private DirectDepositInfo DirectDeposit
    {
      get
      {
        if (m_DirectDeposit == null)
        {
          string text = string.IsNullOrEmpty(CryptedInfo) ? null : CorePasswordEncryptor.Instance.DecryptPassword(CryptedInfo);
          m_DirectDeposit = (string.IsNullOrEmpty(text) ? null : JsonConvert.DeserializeObject<DirectDepositInfo>(text)) ?? new DirectDepositInfo();
        }
        return m_DirectDeposit;
      }
    }

    private void SetDirectDeposit(Action<DirectDepositInfo> set, string propertyName)
    {
      DirectDepositInfo info = DirectDeposit;
      set(info);
      SetAttribute(PPAInfoAttributes.CryptedInfo, CorePasswordEncryptor.Instance.EncryptPassword(JsonConvert.SerializeObject(info)), nameof(CryptedInfo));
      NotifyPropertyChanged(propertyName);
    }

    /// <summary>
    /// The payer's institution and transit numbers (direct deposit).
    /// </summary>
    public string DirectDepositFinancialInstitution
    {
      get { return DirectDeposit.FinancialInstitution; }
      set { SetDirectDeposit(x => x.FinancialInstitution = value, nameof(DirectDepositFinancialInstitution)); }
    }

    public string DirectDepositAccountNo
    {
      get { return DirectDeposit.AccountNo; }
      set { SetDirectDeposit(x => x.AccountNo = value, nameof(DirectDepositAccountNo)); }
    }

    public string DirectDepositPayerName
    {
      get { return DirectDeposit.PayerName; }
      set { SetDirectDeposit(x => x.PayerName = value, nameof(DirectDepositPayerName)); }
    }

    public MetaDataCollection MetaDataCollection
    {
      get { return m_MetaDataCollection.Value; }
    }

    private T GetMetaData<T>(bool create) where T : BaseMetaData, new()
    {
      T data = MetaDataCollection.Select(x => x.MetaDataObject).OfType<T>().FirstOrDefault();
      if (data == null && create)
      {
        data = new T();
        MetaDataCollection.Add(new MetaData(Context) { ObjectClassId = ClassId, ObjectId = Id, MetaDataObject = data });
      }
      return data;
    }

    /// <summary>
    /// The emails the confirmation of each payment is sent to.
    /// </summary>
    public ObservableItemCollection<MatterInvoiceEmail> ConfirmationEmails
    {
      get { return GetMetaData<PPAMetaData>(true).ConfirmationEmails; }
    }

    /// <summary>
    /// How the next payment is to be applied to the open invoices; null when it is applied
    /// automatically.
    /// </summary>
    public PPAAppliedDetail AppliedDetails
    {
      get { return GetMetaData<PPAAppliedDetail>(false); }
      set
      {
        MetaData current = MetaDataCollection.FirstOrDefault(x => x.MetaDataObject is PPAAppliedDetail);
        if (current != null)
        {
          if (value == null)
            MetaDataCollection.Remove(current);
          else
            current.MetaDataObject = value;
        }
        else if (value != null)
        {
          MetaDataCollection.Add(new MetaData(Context) { ObjectClassId = ClassId, ObjectId = Id, MetaDataObject = value });
        }
        IsDirty = true;
        NotifyPropertyChanged(nameof(AppliedDetails));
      }
    }

    /// <summary>
    /// The last payment the plan made: the latest direct deposit of the matter that is not
    /// cancelled; null when there is none.
    /// </summary>
    public SubLedgerTransaction LastTransaction
    {
      get
      {
        if (m_LastTransaction == null && MatterId != 0)
        {
          SubLedgerTransactionCollection transactions = new SubLedgerTransactionCollection(Context);
          Criteria criteria = new Criteria();
          criteria.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.MatterId, MatterId), Criteria.LogicalOperartors.And);
          criteria.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransMode, SubLedgerTransactionMode.DirectDeposit), Criteria.LogicalOperartors.And);
          criteria.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.IsCanceled, false), Criteria.LogicalOperartors.And);
          transactions.SortDescriptor.Add(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransDate, SortOrder.Descending);
          transactions.SortDescriptor.Add(LedgerEntity.SubLedgerTransaction, StandardAttributes.Id, SortOrder.Descending);
          transactions.MaxCount = 1;
          if (transactions.Load(criteria) == Status.Success)
            m_LastTransaction = transactions.FirstOrDefault();
        }
        return m_LastTransaction;
      }
    }

    #endregion
  }

  /// <summary>
  /// None is 0 and the others follow, so DirectDeposit is 1 and CreditCard is 2.
  /// </summary>
  public enum PPAKindType
  {
    /// <summary>
    /// Other
    /// </summary>
    None = 0,
    /// <summary>
    /// Virement Bancaire Direct
    /// </summary>
    DirectDeposit,
    /// <summary>
    /// Carte Credit
    /// </summary>
    CreditCard,

    // Other name callers give the plain kind (a new plan of set amounts, neither direct deposit
    // nor credit card).
    SetAmount = None,
  }
}
