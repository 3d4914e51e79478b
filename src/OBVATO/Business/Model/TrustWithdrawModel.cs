/*
 * Edits a trust withdrawal made of a header transaction and one sub-ledger detail per matter, and
 * saves it with its cheque, receipt and trust-account credit. The constructor fills defaults while
 * change tracking is paused. Save copies header values onto the cheque, receipt and ledger
 * posting, validates, then runs DoSave in a storage transaction; DoSave saves the first detail as
 * master, links the rest to it and may create client payments when the office actor is the payee.
 * Most header properties read and write through to the withdrawal or its ledger transaction, and
 * the cached payee list is rebuilt when details change.
 */
#region Using

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using OBVATO.Utilities;
using OBVATO.Utilities.Message;
using OBVATO.Utilities.ExtensionMethods;
using OBVATO.Utilities.Extensions;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataObjects.Properties;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Core.MetaData;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core;
using OBVATO.Classes;

#endregion // Using

namespace OBVATO.Business.Model
{
  public class TrustWithdrawModel:BusinessObjectModel
  {   
    #region Constructor
    /// <summary>
    /// Constructor
    /// </summary>
    public TrustWithdrawModel(TrustTransaction withdraw)
      :base(withdraw)
    {
      // Tracking is paused before any default is written, and ResumeTrackers at the end must pair
      // with this call. PauseTrackers reads GLTransactionRef and Details, so both are built lazily
      // here before the defaults below are set.
      PauseTrackers();

      // The default info bureau's actor is the office payee; it is cached because
      // IsOfficeSelected, CanProduceReceiptOnSave, CanProduceReceiptNow, Save and the
      // CheckToSelection getter all compare SelectedTo against it.
      m_ToOfficeId = BTInfoBureau.GetDefaultInfoBureau(this.Context).ActorId;

      // Setting Date writes the ledger transaction date and also pushes the value to every detail
      // model.
      if (!this.Date.HasValue)
      {
        this.Date = DateTime.Today;
      }

      // A withdrawal with no mode defaults to cheque, which makes CanProduceCheckOnSave true for a
      // new record.
      if (this.PaymentMode == SubLedgerTransactionMode.Unknown) this.PaymentMode = SubLedgerTransactionMode.Check;

      // SelectedTo == 0 is tested first; reading CheckToSelection then builds the list, which
      // always holds the office entry and already assigns the office when SelectedTo is 0, so this
      // assignment writes the same value again.
      if (this.SelectedTo == 0 && this.CheckToSelection.Any())
      {
        this.SelectedTo = m_ToOfficeId;
      }

      // When the current account is not among the offered trust accounts, the general trust
      // account wins; otherwise the account whose label sorts first is taken. Example: accounts
      // {7:"B", 3:"A"} with no general account select 3. TrustAccounts was loaded using the
      // current selection.
      if (this.TrustAccounts.Any() && !this.TrustAccounts.Any(x => x.Key == this.SelectedTrustAccount))
      {
        GLAccount gen_trust = BTGL.GetGeneralTrustAccounts(this.Context);
        if (gen_trust != null)
          this.SelectedTrustAccount = gen_trust.Id;
        else
          this.SelectedTrustAccount = this.TrustAccounts.OrderBy(x => x.Value).First().Key;
      }

      // Resumes the same trackers that were paused, so every default above was written while
      // tracking was paused.
      ResumeTrackers();
    }

    #endregion //Constructor

    #region Methods

    #region Attach - Detach

    protected override void AttachData()
    {
      base.AttachData();
    }

    protected override void DetachData()
    {
      // Clearing the cached details makes the Details getter rebuild them from the withdrawal on
      // the next read.
      this.Details = null;

      base.DetachData();
    }
    #endregion //Attach - Detach

    #region Save

    /// <summary>
    /// Copies header values onto the withdrawal, cheque, receipt and ledger transaction before
    /// validating, so validation and DoSave see the current state.
    /// </summary>
    public override Status Save()
    {
      // With no underlying data there is nothing to save, so Failed is returned without
      // validating.
      if (this.Data != null)
      {
        // A new withdrawal takes the matter of its first detail as the header matter.
        if (this.IsNew && this.Details.Count > 0)
        {
          this.Withdraw.MatterId = this.Details.First().MatterId;
        }
        // An empty comment is filled by SyncComment, which acts only on new withdrawals with at
        // least one detail that has a matter.
        if (String.IsNullOrEmpty(this.Comments))
        {
          SyncComment();
        }

        // Flags a withdrawal paid to the office only when the office is the payee and matter
        // payments apply; AutoCreateMatterPayment also reads true whenever trust payments already
        // exist.
        this.Withdraw.WithdrawToSelf = SelectedTo == m_ToOfficeId && AutoCreateMatterPayment;

        // Sum of fees and settlements over all details, negated; only its absolute value is used
        // below. Example: fees 100 and 50 plus a settlement of 25 give -175, so the trust account
        // is credited 175 and the cheque amount is 175.
        decimal amount = -this.Details.Sum(x => x.FeeAmount + x.SettlementAmount);
        // Postings are cleared first so each save rebuilds exactly one trust-account credit
        // instead of adding to earlier ones.
        this.GLTransactionRef.Postings.Clear();
        this.GLTransactionRef.ApplyAmount(GLAccountCreator.Instance.Create(this.SelectedTrustAccount, this.Context), Math.Abs(amount), GLBalanceKind.Credit, true, false);

        Check.Amount = Math.Abs(amount);

        // The cheque is drawn on the selected trust account and takes the ledger description and
        // date; a null ledger date falls back to today.
        Check.BankId = this.SelectedTrustAccount;
        Check.Comments = this.GLTransactionRef.Description;
        Check.Date = this.GLTransactionRef.TransDate.GetValueOrDefault(DateTime.Today);
        // The cheque number is cleared and the cheque marked unprinted when the withdrawal is new; a
        // number is assigned when printing.
        if (this.IsNew)
        {
          Check.Number = "";
          Check.Printed = false;
        }

        // The receipt is addressed to the payee: a physical person by first and last name, any
        // other actor by display name. When no actor is created for SelectedTo, ReceiptTo keeps
        // its previous value.
        Actor receipt_actor = ActorCreator.Instance.Create(SelectedTo, Context);
        if (receipt_actor != null)
        {
          if (receipt_actor is PhysicalActor)
          {
            this.Receipt.ReceiptTo = receipt_actor.CastTo<PhysicalActor>().FirstName + " " + receipt_actor.CastTo<PhysicalActor>().LastName;
          }
          else
          {
            this.Receipt.ReceiptTo = receipt_actor.DisplayName;
          }
        }
        // Unlike the cheque date, a missing ledger date here becomes DateTime's default value
        // rather than today.
        this.Receipt.ReceiptDate = this.GLTransactionRef.TransDate.GetValueOrDefault();
        this.Receipt.Comments = this.GLTransactionRef.Description;

        // Date and type are copied onto the withdrawal just before validation and the save.
        this.Withdraw.TransDate = this.Date;
        this.Withdraw.TransType = SubLedgerTransactionType.TrustWithdraw;

        // A validation failure returns Validation without touching storage; otherwise DoSave runs
        // through Context.Storage.Transaction and that call's status is returned.
        if (IsValid())
          return this.Context.Storage.Transaction(DoSave);
        else
          return Status.Validation;
      }
      else
      {
        return Status.Failed;
      }

    }

    /// <summary>
    /// Saves each detail in order, making the first saved one the master that later details point
    /// to, then optionally creates client payments. It stops and returns the first non-success
    /// status it meets.
    /// </summary>
    private Status DoSave()
    {
      Status status = Status.Success;

      // Both stay empty until the first detail saves; every later detail is linked to that saved
      // record and takes its number.
      TrustTransaction master = null;
      int masterId = 0;
      foreach (var detail in this.Details)
      {
        // Header values are pushed down to each detail because the details are the records that
        // get saved.
        detail.Detail.Reference = Reference;
        detail.Detail.TransDate = Date;
        detail.Detail.TransType = SubLedgerTransactionType.TrustWithdraw;
        detail.Detail.MainAccountId = this.SelectedTrustAccount;
        detail.Detail.TransMode = this.PaymentMode;

        // A detail's paid amount is the absolute sum of its fee and settlement, and its balance is
        // the negation: fee 100 and settlement 25 give TotalPayAmount 125 and Balance -125.
        detail.Detail.TotalPayAmount = Math.Abs(detail.FeeAmount + detail.SettlementAmount);
        detail.Detail.Balance = -detail.Detail.TotalPayAmount;

        // Read before Save so the invoice step below uses the state the detail had on entry.
        var is_new = detail.IsNew;

        // Only details after the first are linked; the first becomes the master itself.
        if (masterId != 0)
        {
          detail.Detail.MainTransactionId = masterId;
          detail.Detail.Number = master.Number;
        }
        status = detail.Detail.Save();
        if (status != Status.Success)
          return status;

        // The first saved detail becomes the master; its id is also written to each client payment
        // as SrcTransId, and it replaces the model's withdrawal at the end.
        if (masterId == 0)
        {
          masterId = detail.Detail.Id;
          master = detail.Detail;
        }

        // For a detail that was new, its invoice trust withdrawal records are loaded by id and
        // deactivated; they are pointed at this detail only when its fixed total is positive.
        if (is_new && detail.InvoiceTrustWithdrawalIds != null && detail.InvoiceTrustWithdrawalIds.Any())
        {
          InvoiceTrustWithdrawalCollection invWithdrawal = new InvoiceTrustWithdrawalCollection(this.Context);
          invWithdrawal.Load(new Criterion(LedgerEntity.InvoiceTrustWithdrawal, StandardAttributes.Id, detail.InvoiceTrustWithdrawalIds.ToArray()), 0, 0);
          foreach (InvoiceTrustWithdrawal item in invWithdrawal)
          {
            if (detail.FixedTotal > 0)
              item.WithdrawalId = detail.Detail.Id;
            item.IsActive = false;
          }
          invWithdrawal.Save();
        }
      }

      // Client payments are made only after every detail saved, when matter payments apply and the
      // header is still editable.
      if (status == Status.Success && AutoCreateMatterPayment && CanEditHeader)
      {
        foreach (var detail in this.Details)
        {
          // Details with a zero paid amount produce no client payment.
          if (detail.Detail.TotalPayAmount.AmountIsNotZero())
          {
            ClientTransaction client_payment = new ClientTransaction(Context);

            client_payment.Reference = Reference;
            //Cheque depuis fidéicommis -> Ajoute le paiement dans le dossier direct
            if (detail.MatterRef.Parent != null && detail.MatterRef.Parent.MatterTypeSystemId == 20)
              client_payment.MatterRef = detail.MatterRef.Parent;
            else
              client_payment.MatterRef = detail.MatterRef;

            // The payment's actor is the first client intervenor found on the matter chosen just
            // above.
            client_payment.ActorRef = BTMatter.GetIntervenorFromMatterBySystemId(client_payment.MatterRef, IntervenorRoleSystemIds.ClientsRoleIds).First().Actor;
            client_payment.TotalPayAmount = Math.Abs(detail.FeeAmount + detail.SettlementAmount);
            client_payment.Description = detail.Detail.Description;
            client_payment.Balance = -client_payment.TotalPayAmount;
            client_payment.TransDate = Withdraw.TransDate;
            client_payment.TransType = SubLedgerTransactionType.Client;
            // Cash and cheque withdrawals give the payment cheque mode, other modes use the
            // payment account instead; in every case the mode is then overwritten with
            // TrustWithdraw below.
            if (this.PaymentMode == SubLedgerTransactionMode.Cash || this.PaymentMode == SubLedgerTransactionMode.Check)
              client_payment.TransMode = SubLedgerTransactionMode.Check;
            else
              client_payment.MainAccountRef = this.PaymentAccount;

            // Only one payment carries a ledger transaction: the sole payment when exactly one
            // detail has a non-zero amount, otherwise the master's payment. With several, the
            // ledger entry is built from a copy holding the total of all details and described
            // with the matter numbers of the non-zero ones. Example: details of 100 and 60 give
            // one ledger entry of 160 on the master's payment and none on the other.
            if ((masterId == detail.Detail.Id) || this.Details.Count(x => x.Detail.TotalPayAmount.AmountIsNotZero()) == 1)
            {
              if (this.Details.Count(x => x.Detail.TotalPayAmount.AmountIsNotZero()) == 1)
                client_payment.GLTransactionRef = BTSubLedgerTransaction.CreateGLTransaction_FromPayment(client_payment);
              else
              {
                ClientTransaction gl_payment = new ClientTransaction(Context);
                gl_payment.CopyFrom(client_payment);
                gl_payment.TotalPayAmount = this.Details.Sum(x => Math.Abs(x.FeeAmount + x.SettlementAmount));
                gl_payment.Balance = -gl_payment.TotalPayAmount;
                client_payment.GLTransactionRef = BTSubLedgerTransaction.CreateGLTransaction_FromPayment(gl_payment);
                client_payment.GLTransactionRef.Description = string.Format(CoreStrings.TxtGLDescTrustWithdraw, string.Join(", ", this.Details.Where(x => x.Detail.TotalPayAmount.AmountIsNotZero()).Select(x => x.MatterNumber)));
              }
            }
            client_payment.TransMode = SubLedgerTransactionMode.TrustWithdraw;
            // Links each client payment back to the master withdrawal.
            client_payment.SrcTransId = masterId;

            status = client_payment.Save();

            if (status != Status.Success)
              return status;       
            else
            {
              // Setting HasTrustPayment makes CanEditHeader false and AutoCreateMatterPayment true
              // from now on.
              GeneratedPaymentIds.Add(client_payment.Id);
              HasTrustPayment = true;
            }
          }
        }
      }
      // The cached withdrawal becomes the first saved detail, so header properties read from it
      // afterwards.
      if (master != null)
      {
        m_Withdraw = master;
      }
      return status;
    }

    /// <summary>
    /// Appends the details' messages, indented with the bullet prefix, after the base messages.
    /// </summary>
    protected override void FillErrorMsg(List<string> errors, int errorLevel = 0)
    {
      string tabulation = "      • ";

      base.FillErrorMsg(errors, errorLevel);
      errors.Add(this.Details.GetCollectionErrorMsg(this.Details.Name, tabulation, errorLevel));
    }

    /// <summary>
    /// Details.IsValid is called whether or not the base check passed.
    /// </summary>
    public override bool IsValid()
    {
      bool is_valid = base.IsValid();
      if (!this.Details.IsValid())
      {
        is_valid = false;
      }
      return is_valid;
    }

    protected override void InitializeValidationManager()
    {
      base.InitializeValidationManager();

      // Copies the model date onto the withdrawal before asking it to validate its transaction
      // date.
      this.ValidationManager.Register("Date", x =>
        {
          this.Withdraw.TransDate = this.Date;
          this.Withdraw.ValidateTransDate(x);
        });

      // A payment account is required only when matter payments are created in a mode other than
      // cash or cheque, and it must not be locked by reconciliation at the withdrawal date; a
      // missing date is checked as DateTime's default.
      this.ValidationManager.Register("PaymentAccount", x =>
      {
        if (PaymentMode != SubLedgerTransactionMode.Cash && PaymentMode != SubLedgerTransactionMode.Check && AutoCreateMatterPayment)
        {
          if (PaymentAccount == null)
          {
            x.ErrorMessage = CoreStrings.ErrPostingAccountEmpty;
          }
          else if (BTGL.AccountLockedByConciliation(PaymentAccount.Id, this.Date.GetValueOrDefault(), this.Context))
          {
            x.ErrorMessage = String.Format(CoreStrings.ErrPostingAccountTransDateConcilied, PaymentAccount.Name.Value, this.Date);
          }
        }
      });

      // A withdrawal needs at least one detail.
      this.ValidationManager.Register("Details", x =>
      {
        if (Details.Count == 0)
        {
          x.ErrorMessage = ModelStrings.TrustAdvanceNoDetailError;
        }
      });

      this.ValidationManager.Register("SelectedTrustAccount", ValidateAccount);
    }

    /// <summary>
    /// An account id of 0 means no trust account was chosen.
    /// </summary>
    public void ValidateAccount(ValidationResult result)
    {
      if (SelectedTrustAccount == 0)
      {
        result.ErrorMessage = ModelStrings.NoTrustAccountSelected;
      }
    }
    #endregion //Save

    #region AddDetail

    /// <summary>
    /// The first detail reuses the header withdrawal itself; later ones are new transactions. Each
    /// gets the matter, the current trust account and the matter's client as actor. When the matter
    /// allows neither fees nor settlement, null is returned and no detail is added.
    /// </summary>
    public TrustWithdrawDetailItemModel AddDetail(Matter matter)
    {
      TrustTransaction detail;
      if (this.Details.Count == 0)
      {
        detail = Withdraw;
      }
      else
      {
        detail = new TrustTransaction(this.Context);
      }
      detail.MatterRef = matter;
      detail.MainAccountId = this.SelectedTrustAccount;

      Intervenor client = BTIntervenor.GetClient(matter);
      if (client != null)
        detail.ActorId = client.ActorId;

      TrustWithdrawDetailItemModel item = new TrustWithdrawDetailItemModel(detail, this.Context);
      if (item.MatterRef != null && !item.FeeAllowed && !item.SettlementAllowed)
        return null;

      this.Details.Add(item);
      return item;
    }

    #endregion //AddDetail

    #endregion //Methods

    #region Properties

    /// <summary>
    /// Ids of the client payments created by DoSave; the list is created on first read and not
    /// cleared by this class.
    /// </summary>
    private List<int> m_GeneratedPaymentIds;
    public List<int> GeneratedPaymentIds 
    {
      get
      {
        if (m_GeneratedPaymentIds == null)
        {
          m_GeneratedPaymentIds = new List<int>();
        }
        return m_GeneratedPaymentIds;
      }
    }
    #region IsDirty

    /// <summary>
    /// A ledger or detail change counts only when both the object and its tracker report dirty;
    /// either one alone does not make the model dirty.
    /// </summary>
    public override bool IsDirty
    {
      get
      {
        return base.IsDirty || ( GLTransactionRef.IsDirty && GLTransactionRef.Tracker.IsDirty)
          || Details.Any(x => x.Detail.IsDirty && x.Detail.Tracker.IsDirty);
      }
    }
    #endregion //IsDirty

    #region CanEdit

    /// <summary>
    /// The header stays editable only while the transaction is editable, no receipt or cheque
    /// number exists and no trust payment exists; saving client payments sets HasTrustPayment and
    /// locks it.
    /// </summary>
    public bool CanEditHeader
    {
      get
      {
        return BTSubLedgerTransaction.CanEditTransaction(Withdraw)
          && (this.Withdraw.Receipt == null || String.IsNullOrEmpty(this.Withdraw.Receipt.Number))
          && (this.Withdraw.Check == null || String.IsNullOrEmpty(this.Withdraw.Check.Number))
          && !this.HasTrustPayment;
      }
    }

    #endregion //CanEdit

    #region ClientName

    /// <summary>
    /// Empty when there is no matter or the matter has no client or supplier intervenor.
    /// </summary>
    public string ClientName
    {
      get
      {
        if (Withdraw.MatterRef == null)
          return string.Empty;

        Intervenor client = BTIntervenor.GetClientOrSupplier(Withdraw.MatterRef);
        return client != null ? client.Actor.DisplayName : string.Empty;
      }
    }

    #endregion //ClientName

    #region Matter

    /// <summary>
    /// Reading the matter can set the header's matter id from the first detail as a side effect.
    /// </summary>
    public Matter Matter
    {
      get
      {
        if (Withdraw.MatterRef == null && Details.Count > 0)
        {
          Withdraw.MatterId = Details.First().MatterId;
        }

        return Withdraw.MatterRef;
      }
    }

    #endregion //Matter

    #region Date

    /// <summary>
    /// Stored on the ledger transaction; a new value is pushed to every detail and announced under
    /// the name PaymentDate.
    /// </summary>
    public DateTime? Date
    {
      get
      {
        return GLTransactionRef.TransDate;
      }
      set
      {
        if (GLTransactionRef.TransDate != value)
        {
          GLTransactionRef.TransDate = value;
          foreach (var detail in Details)
          {
            detail.TrustWithdrawDate = value;
          }
          NotifyPropertyChanged("PaymentDate");
        }
      }
    }
    #endregion //Date

    #region Reference

    /// <summary>
    /// Stored on the ledger transaction; DoSave copies it to every detail and client payment.
    /// </summary>
    public string Reference
    {
      get
      {
        return this.GLTransactionRef.Reference;
      }
      set
      {
        if (this.GLTransactionRef.Reference != value)
        {
          this.GLTransactionRef.Reference = value;
          NotifyPropertyChanged("Reference");
        }
      }
    }

    #endregion //Reference

    #region PaymentMode
    /// <summary>
    /// Stored as the withdrawal's TransMode; DoSave copies it to every detail.
    /// </summary>
    public SubLedgerTransactionMode PaymentMode
    {
      get
      {
        return this.Withdraw.TransMode;
      }
      set
      {
        if (this.Withdraw.TransMode != value)
        {
          this.Withdraw.TransMode = value;
          NotifyPropertyChanged("PaymentMode");
        }
      }
    }

    /// <summary>
    /// Cash and cheque are always offered; credit card is added only when the AR mode lookup
    /// returns it. Built once and cached.
    /// </summary>
    private List<SubLedgerTransactionMode> m_AvailableModes = null;
    public List<SubLedgerTransactionMode> AvailableModes
    {
      get
      {
        if (m_AvailableModes == null)
        {
          m_AvailableModes = new List<SubLedgerTransactionMode>();
          m_AvailableModes.Add(SubLedgerTransactionMode.Cash);
          m_AvailableModes.Add(SubLedgerTransactionMode.Check);
          List<SubLedgerTransactionMode> credit_payment = BTSubLedgerTransaction.GetARTransactionMode(Context, null, new[] { SubLedgerTransactionMode.CreditCard });
          if (credit_payment.Any() && credit_payment.Contains(SubLedgerTransactionMode.CreditCard))
            m_AvailableModes.Add(SubLedgerTransactionMode.CreditCard);
        }
        return m_AvailableModes;
      }
    }

    #endregion //PaymentMode 

    #region Comments

    /// <summary>
    /// Last comment SyncComment generated; it lets SyncComment tell its own untouched text from a
    /// comment the user changed.
    /// </summary>
    private string m_AutomatizedComment;
    public string Comments
    {
      get
      {
        return this.GLTransactionRef.Description;
      }
      set
      {
        if (this.GLTransactionRef.Description != value)
        {
          this.GLTransactionRef.Description = value;

          NotifyPropertyChanged("Comments");
        }
      }
    }

    /// <summary>
    /// Acts only on a new withdrawal with a matter, and rewrites when no comment has been generated
    /// yet or the comment still equals the last generated one, so a user edit stops further
    /// updates. The prefix says settlements, fees or both, falling back to fees when neither amount
    /// is non-zero.
    /// </summary>
    public void SyncComment()
    {
      if (this.IsNew && this.Details != null && this.Details.Any(x => x.MatterRef != null))
      {
        if (String.IsNullOrEmpty(m_AutomatizedComment) || m_AutomatizedComment == this.Comments)
        {
          string[] matterNumbers = Details
            .Select(x => x.MatterNumber)
            .ToArray();
          string[] matterDescriptions = Details.Select(x => x.MatterRef != null ? x.MatterRef.Description : string.Empty)
            .ToArray();

          // Pairs numbers with descriptions by index; a detail without a matter gets an empty
          // description. Example: "M-1" and "Estate" become "M-1 / Estate", then entries are
          // joined with commas.
          for (int i = 0; i < matterNumbers.Length; i++)
          {
            matterNumbers[i] += " / " + matterDescriptions[i];
          }

          string matters = string.Join(", ", matterNumbers);
          string comments = string.Empty;

          if (this.Details.Any(x => x.SettlementAmount.AmountIsNotZero()) && this.Details.Any(x => x.FeeAmount.AmountIsNotZero()))
          {
            comments = ModelStrings.TrustWithdrawAdvanceForFeesAndSettlement;
          }
          else if (this.Details.Any(x => x.SettlementAmount.AmountIsNotZero()))
          {
            comments = ModelStrings.TrustWithdrawAdvanceForSettlement;
          }
          else
          {
            comments = ModelStrings.TrustWithdrawAdvanceForFees;
          }

          this.Comments = comments + String.Format(CoreStrings.TxtToMatters, matters);
          m_AutomatizedComment = this.Comments;
        }
      }
    }

    #endregion //Comments

    #region ReceivedFrom

    private string m_ReceivedFrom;
    public string ReceivedFrom
    {
      get
      {
        return m_ReceivedFrom;
      }
      set
      {
        if (m_ReceivedFrom != value)
        {
          m_ReceivedFrom = value;

          NotifyPropertyChanged("ReceivedFrom");
        }
      }
    }
    #endregion //ReceivedFrom

    #region SelectedTrustAccount

    /// <summary>
    /// Stored on the header withdrawal; a change also updates every detail model's MainAccountId,
    /// and DoSave writes it to each detail again before saving.
    /// </summary>
    public int SelectedTrustAccount
    {
      get
      {
        return this.Withdraw.MainAccountId;
      }
      set
      {
        if (this.Withdraw.MainAccountId != value)
        {
          this.Details.ToList().ForEach(x => { x.MainAccountId = value; });
          this.Withdraw.MainAccountId = value;

          NotifyPropertyChanged("SelectedTrustAccount");
        }
      }
    }

    #endregion //SelectedTrustAccount

    #region TrustAccounts

    /// <summary>
    /// Account id to label, loaded once on first read with the current selection passed to the
    /// lookup; the setter stores without raising a change notice.
    /// </summary>
    private Dictionary<int, string> m_TrustAccounts;
    public Dictionary<int, string> TrustAccounts
    {
      get
      {
        if (m_TrustAccounts == null)
        {
          m_TrustAccounts = BTGL.GetTrustAccounts(Context, SelectedTrustAccount);
        }
        return m_TrustAccounts;
      }
      set
      {
        if (m_TrustAccounts != value)
        {
          m_TrustAccounts = value;
        }
      }
    }
    #endregion //TrustAccounts

    #region CheckToSelection

    /// <summary>
    /// Payee choices as actor id to label; built on first read and dropped whenever details are
    /// added or removed or a detail's matter changes, so the next read rebuilds them.
    /// </summary>
    private ObservableCollection<KeyValuePair<int, string>> m_CheckToSelection;
    public ObservableCollection<KeyValuePair<int, string>> CheckToSelection
    {
      get
      {
        if (m_CheckToSelection == null)
        {
          m_CheckToSelection = new ObservableCollection<KeyValuePair<int, string>>();

          LoadSelectedTo();

          //cas exclusif des trusts données antérieurement
          if (SelectedTo == 0)
          {
            // N'est pas enregistré car la sauvegarde est executé par Details et non par l'objet
            this.Withdraw.Tracker.Pause();
            {
              SelectedTo = m_ToOfficeId; 
            }
            this.Withdraw.Tracker.Resume();
          }
        }
        return m_CheckToSelection;
      }
      set
      {
        if (m_CheckToSelection != value)
        {
          m_CheckToSelection = value;
          NotifyPropertyChanged("CheckToSelection");
        }
      }
    }

    #endregion //CheckToSelection

    #region ToOfficeId

    private int m_ToOfficeId;
    public int ToOfficeId
    {
      get
      {
        return m_ToOfficeId;
      }
      set
      {
        //Unused
      }
    }
    #endregion //ToOfficeId

    #region SelectedTo

    /// <summary>
    /// The payee is the cheque's EmittedToId, so reading it builds the cheque when missing; a
    /// change raises notices for every property derived from the payee.
    /// </summary>
    public int SelectedTo
    {
      get
      {
        return Check.EmittedToId;
      }
      set
      {
        if (Check.EmittedToId != value)
        {
          Check.EmittedToId = value;

          NotifyPropertyChanged("CanProduceReceiptNow");
          NotifyPropertyChanged("CanProduceReceiptOnSave");
          NotifyPropertyChanged("SelectedToName");
          NotifyPropertyChanged("SelectedToAddress");
          NotifyPropertyChanged("IsOfficeSelected");
          NotifyPropertyChanged("AutoCreateMatterPayment");
          NotifyPropertyChanged("SelectedTo");
        }
      }
    }

    public bool IsOfficeSelected
    {
      get 
      {
        return this.SelectedTo == this.ToOfficeId;
      }
    }

    /// <summary>
    /// Lets callers refresh CanEditSelectedTo after removing details, since that value depends on
    /// the detail count.
    /// </summary>
    public void UpdateCanEditSelectedToWhenRemoveDetails()
    {
      this.NotifyPropertyChanged("CanEditSelectedTo");
    }

    /// <summary>
    /// The payee is locked while the office is selected and the detail count is anything but one;
    /// with zero or several details the office choice cannot be changed.
    /// </summary>
    public bool CanEditSelectedTo
    {
      get
      {
        if (SelectedTo == ToOfficeId && this.Details.Count != 1)
          return false;

        return true;
      }
    }

    /// <summary>
    /// Returns null when the payee is not listed, because FirstOrDefault yields a default pair.
    /// </summary>
    public string SelectedToName
    {
      get
      {
        return CheckToSelection.FirstOrDefault(x => x.Key == this.SelectedTo).Value;
      }
    }

    /// <summary>
    /// An unlisted payee gives key 0. For a physical person the first unexpired domicile address is
    /// used, for other actors the first unexpired headquarters address; without one the display
    /// name is returned, and empty when no actor is created.
    /// </summary>
    public string SelectedToAddress
    {
      get
      {
        KeyValuePair<int, string> receipt_to = CheckToSelection.FirstOrDefault(x => x.Key == this.SelectedTo);
        Actor receipt_to_actor = ActorCreator.Instance.Create(receipt_to.Key, Context);
        if (receipt_to_actor == null)
        {
          return string.Empty;
        }
        else
        {
          Address address = null;
          if (receipt_to_actor is PhysicalActor) address = receipt_to_actor.Addresses.FirstOrDefault(x => !x.IsExpired && x.Type != null && x.Type.SystemId == PhysicalActorAddressSystemIds.Domicile);
          else address = receipt_to_actor.Addresses.FirstOrDefault(x => !x.IsExpired && x.Type != null && x.Type.SystemId == MoralActorAddressSystemIds.Headquarters);
          if (address != null) return address.FormatedAddress;
          else return receipt_to_actor.DisplayName;
        }
      }
    }
    #endregion //SelectedTo

    #region Details

    /// <summary>
    /// Built on first read from the header withdrawal when it has a matter, plus, for a saved
    /// withdrawal, every transaction whose main transaction is the header, ordered by id. The
    /// withdrawal's tracker is cleared and then paused during the build.
    /// </summary>
    private TrustWithdrawDetailCollectionModel m_Details;
    public TrustWithdrawDetailCollectionModel Details
    {
      get
      {
        if (m_Details == null)
        {
          Withdraw.Tracker.Clear();
          this.Withdraw.Tracker.Pause();

          ObservableItemCollection<TrustTransaction> trust_withdraws = new ObservableItemCollection<TrustTransaction>();

          if (Withdraw.MatterRef != null)
          {
            trust_withdraws.Add(this.Withdraw);
          }

          if (!Withdraw.IsNew)
          {

            SubLedgerTransactionCollection trust_withdraw_colletion = new SubLedgerTransactionCollection(Context);
            trust_withdraw_colletion.Load(new Criterion(LedgerEntity.TrustTransaction, TrustTransactionAttributes.MainTransaction, Withdraw.Id), 0, 0);

            foreach (TrustTransaction trust_withdraw in trust_withdraw_colletion.OfType<TrustTransaction>())
            {
              trust_withdraws.Add(trust_withdraw);
            }
          }
          else if (Withdraw.MatterRef != null)
          {
            // A new header with a matter gets a default fees description naming that matter.
            Withdraw.Description = ModelStrings.TrustWithdrawAdvanceForFees + String.Format(CoreStrings.TxtToMatter, this.Withdraw.MatterRef.Number, this.Withdraw.MatterRef.Description);
          }

          // The date and CanEditHeader are passed once at build time; later changes to them reach
          // the collection only through the Date setter.
          m_Details = new TrustWithdrawDetailCollectionModel(new ObservableItemCollection<TrustTransaction>(trust_withdraws.OrderBy(x=>x.Id)), Date, CanEditHeader, Context);


          m_Details.CollectionItemModified += detailCollection_CollectionItemModified;
          m_Details.CollectionChanged += detailCollection_CollectionChanged;

          Withdraw.Tracker.Resume();
        }
        return m_Details;
      }
      set
      {
        if (m_Details != value)
        {
          if (m_Details != null)
          {
            m_Details.GetSourceCollection().CollectionItemModified -= detailCollection_CollectionItemModified;
            m_Details.GetSourceCollection().CollectionChanged -= detailCollection_CollectionChanged;
          }

          m_Details = value;

          NotifyPropertyChanged("Details");
        }
      }
    }

    /// <summary>
    /// Adding or removing details changes the fee total and the payee lock, and may change the
    /// candidate payees, so the cached payee list is dropped.
    /// </summary>
    void detailCollection_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
      NotifyPropertyChanged("FeeAmountTotal");
      NotifyPropertyChanged("CanEditSelectedTo");

      if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add
        || e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
      {
        this.m_CheckToSelection = null;
        NotifyPropertyChanged("CheckToSelection");
      }
    }

    /// <summary>
    /// Amount edits refresh the matching totals; a matter change on the only detail also becomes
    /// the header matter, and the payee list is dropped so it is rebuilt for the new matter.
    /// </summary>
    void detailCollection_CollectionItemModified(object sender, CollectionItemModifiedEventArgs e)
    {
      if (e.PropertyName == "FeeAmount")
      {
        NotifyPropertyChanged("FeeAmountTotal");
        NotifyPropertyChanged("AmountTotal");
      }
      if (e.PropertyName == "SettlementAmount")
      {
        NotifyPropertyChanged("SettlementAmountTotal");
        NotifyPropertyChanged("AmountTotal");
      }
      if (e.PropertyName == "MatterRef")
      {
        if (Details.Count == 1 && e.ModifiedItem != null && e.ModifiedItem is TrustTransaction)
        {
          Withdraw.MatterRef = (e.ModifiedItem as TrustTransaction).MatterRef;
        }
        this.m_CheckToSelection = null;
        NotifyPropertyChanged("CheckToSelection");
      }
    }

    public decimal FeeAmountTotal
    {
      get
      {
        return Details.Sum(x => x.FeeAmount);
      }
    }

    public decimal SettlementAmountTotal
    {
      get
      {
        return Details.Sum(x => x.SettlementAmount);
      }
    }

    /// <summary>
    /// Signed sum of fees and settlements; Save credits the trust account with its absolute value.
    /// </summary>
    public decimal AmountTotal
    {
      get
      {
        return Details.Sum(x => x.FeeAmount + x.SettlementAmount);
      }
    }

    #endregion //Details

    #region AutoCreateMatterPayment

    /// <summary>
    /// The stored choice counts only while the office is the payee; once trust payments exist it
    /// reads true regardless.
    /// </summary>
    private bool m_AutoCreateMatterPayment = false;
    public bool AutoCreateMatterPayment
    {
      get
      {
        return (m_AutoCreateMatterPayment && IsOfficeSelected) || HasTrustPayment;
      }
      set
      {
        if (m_AutoCreateMatterPayment != value)
        {
          m_AutoCreateMatterPayment = value;
          NotifyPropertyChanged("AutoCreateMatterPayment");
        }
      }
    }

    #endregion //AutoCreateMatterPayment

    #region AvailablePaymentAccount

    /// <summary>
    /// Built once from the active bank accounts, keeping those whose account number converts to an
    /// integer below 2000.
    /// </summary>
    private List<GLAccount> m_AvailablePaymentAccount;
    public List<GLAccount> AvailablePaymentAccount
    {
      get
      {
        if (m_AvailablePaymentAccount == null)
        {
          m_AvailablePaymentAccount = BTGL.GetActiveBank(Context).Where(x => Convert.ToInt32(x.Number) < 2000).ToList();
        }
        return m_AvailablePaymentAccount;
      }
    }

    #endregion //AvailablePaymentAccount

    #region PaymentAccount

    private GLAccount m_PaymentAccount;

    /// <summary>
    /// Defaults lazily to the system account looked up with 105, preferring the instance already in
    /// AvailablePaymentAccount and otherwise creating it; stays null when the lookup gives no
    /// positive id.
    /// </summary>
    public GLAccount PaymentAccount
    {
      get
      {
        if (m_PaymentAccount == null)
        {
          int systemAccountId = BTGL.GetSystemAccountId(Context, 105);
          if (systemAccountId > 0)
          {
            m_PaymentAccount = AvailablePaymentAccount.FirstOrDefault(x => x.Id == systemAccountId);
            if (m_PaymentAccount == null)
              m_PaymentAccount = GLAccountCreator.Instance.Create(systemAccountId, Context);
          }
        }
        return m_PaymentAccount;
      }
      set
      {
        if (m_PaymentAccount != value)
        {
          m_PaymentAccount = value;

          NotifyPropertyChanged("PaymentAccount");
        }
      }
    }

    #endregion //PaymentAccount

    #region GLTransactionRef

    /// <summary>
    /// When the withdrawal has no ledger transaction, a disbursement is created with the
    /// withdrawal's tracking paused and the new transaction's tracker cleared before it is
    /// returned.
    /// </summary>
    public GLTransaction GLTransactionRef
    {
      get
      {
        if (Withdraw.GLTransactionRef == null)
        {
          this.Withdraw.Tracker.Pause();
          Withdraw.GLTransactionRef = new GLTransaction(Context);
          Withdraw.GLTransactionRef.TransType = GLTransactionType.Disbursement;
          this.Withdraw.GLTransactionRef.Tracker.Clear();
          this.Withdraw.Tracker.Resume();
        }
        return Withdraw.GLTransactionRef;
      }
    }
    #endregion //GLTransactionRef

    #region Receipt

    private SubLedgerTransactionReceiptModel m_Receipt;

    /// <summary>
    /// Built only once data exists, attaching an empty ReceiptInfo to the withdrawal first when
    /// none is present; it stays null while Data is null.
    /// </summary>
    public SubLedgerTransactionReceiptModel Receipt
    {
      get
      {
        if (m_Receipt == null && Data != null)
        {
          this.Withdraw.Tracker.Pause();
          if (this.Withdraw.Receipt == null)
          {
            this.Withdraw.Receipt = new ReceiptInfo();
          }
          m_Receipt = new SubLedgerTransactionReceiptModel(Withdraw, Withdraw.MetaDataCollection.GetMetaData<ReceiptInfo>(), Context);
          this.Withdraw.Tracker.Resume();

        }
        return m_Receipt;
      }
      set
      {
        if (m_Receipt != value)
        {
          m_Receipt = value;
          NotifyPropertyChanged("Receipt");
        }
      }
    }

    /// <summary>
    /// Receipts are offered only when the payee is not the office.
    /// </summary>
    public bool CanProduceReceiptOnSave
    {
      get
      {
        return Receipt.CanProduceReceiptOnSave && m_ToOfficeId != SelectedTo;
      }
    }

    public bool CanProduceReceiptNow
    {
      get
      {
        return Receipt.CanProduceReceiptNow && m_ToOfficeId != SelectedTo;
      }
    }

    #endregion //Receipt

    #region Check
    public bool IsCheckMode
    {
      get
      {
        return PaymentMode == SubLedgerTransactionMode.Check;
      }
    }

    private bool m_ProduceCheckOnSave = true;
    public bool ProduceCheckOnSave
    {
      get
      {
        // The stored choice, and only while a cheque can be produced on save.
        return m_ProduceCheckOnSave && CanProduceCheckOnSave;

      }
      set
      {
        if (m_ProduceCheckOnSave != value)
        {
          m_ProduceCheckOnSave = value;
          NotifyPropertyChanged("ProduceCheckOnSave");
        }
      }
    }

    /// <summary>
    /// Producing on save needs a new cheque-mode withdrawal and producing now needs a saved one, so
    /// the two are never both true.
    /// </summary>
    public bool CanProduceCheckOnSave
    {
      get
      {
        return this.IsNew && PaymentMode == SubLedgerTransactionMode.Check;
      }
    }

    public bool CanProduceCheckNow
    {
      get
      {
        return !this.IsNew && PaymentMode == SubLedgerTransactionMode.Check;
      }
    }

    /// <summary>
    /// Empty for a new withdrawal; afterwards "#" plus the cheque number, or the assign-number text
    /// while no number exists.
    /// </summary>
    public string PrintCheckLabel
    {
      get
      {
        if(!this.IsNew)
        {
          if(this.Withdraw.Check == null || String.IsNullOrEmpty(this.Withdraw.Check.Number))
          {
            return ModelStrings.TxtAssignNumber;
          }
          else
          {
            return "#" + this.Withdraw.Check.Number;
          }
        }
        return "";
      }
    }

    /// <summary>
    /// Builds and attaches initial cheque data on first read, with the withdrawal's tracking paused
    /// around the attach.
    /// </summary>
    public CheckInfo Check
    {
      get
      {
        CheckInfo check = Withdraw.Check;
        if (check == null)
        {
          Withdraw.Tracker.Pause();
          check = BTSubLedgerTransaction.InitializeCheckInfos(Withdraw);

          Withdraw.Check = check;
          Withdraw.Tracker.Resume();
        }

        return check;
      }
    }

    #endregion //Check

    #region Transaction

    public SubLedgerTransaction GetTransaction()
    {
      return Withdraw;
    }

    public bool IsTrust
    {
      get
      {
        return BTSubLedgerTransaction.IsTrustTransaction(Withdraw);
      }
    }

    public DateTime? CreatedOn
    {
      get
      {
        return this.Withdraw.CreatedOn;
      }
    }

    public string CreatedBy
    {
      get
      {
        return this.Withdraw.CreatedBy;
      }
    }

    public string CreatedByActor
    {
      get
      {
        return Withdraw.CreatedByActor;
      }
    }

    public DateTime? ModifiedOn
    {
      get
      {
        return this.Withdraw.ModifiedOn;
      }
    }

    public string ModifiedBy
    {
      get
      {
        return this.Withdraw.ModifiedBy;
      }
    }

    public string ModifiedByActor
    {
      get
      {
        return this.Withdraw.ModifiedByActor;
      }
    }


    private TrustTransaction m_Withdraw;
    /// <summary>
    /// The data cast to TrustTransaction and cached; it is null when Data is some other type, and
    /// DoSave replaces it with the saved master.
    /// </summary>
    internal TrustTransaction Withdraw
    {
      get
      {
        if (m_Withdraw == null)
        {
          m_Withdraw = Data as TrustTransaction;
        }
        return m_Withdraw;
      }
    }

    #endregion //Transaction

    #region HasTrustPayment

    private bool? m_HasTrustPayment;

    /// <summary>
    /// Computed lazily: false for a new withdrawal, otherwise whether it has any child
    /// transactions; DoSave sets it true after creating a payment.
    /// </summary>
    public bool HasTrustPayment
    {
      get
      {
        if (!m_HasTrustPayment.HasValue)
        {
          if (!this.IsNew)
          {
            SubLedgerTransactionCollection childs = BTSubLedgerTransaction.GetChildTransactions(this.Withdraw);
            m_HasTrustPayment = childs.Any();
          }
          else m_HasTrustPayment = false;
        }
        return m_HasTrustPayment.GetValueOrDefault();
      }
      set
      {
        if (m_HasTrustPayment != value)
        {
          m_HasTrustPayment = value;

          NotifyPropertyChanged("HasTrustPayment");
        }
      }

    }
    #endregion //HasTrustPayment

    #endregion //Properties

    #region Privates

    /// <summary>
    /// Fills the payee list with the office first, then, when the header has a matter, its client,
    /// each adverse party and each actor related to an adverse party labelled by the relation. A
    /// stored payee not found among these is added as Other so the current choice stays listed.
    /// </summary>
    private void LoadSelectedTo()
    {
      Actor office_actor = BTInfoBureau.GetDefaultInfoBureau(Context).ActorRef;
      m_CheckToSelection.Add(new KeyValuePair<int, string>(office_actor.Id, ModelStrings.TrustWithdrawOffice));

      if (this.Withdraw.MatterRef != null)
      {
        Matter matter = this.Withdraw.MatterRef;
        Intervenor client = BTIntervenor.GetClient(matter);
        if (client != null && client.Actor != null)
        {
          AddToActorName(client.Actor, ModelStrings.TrustWithdrawClient);
        }

        foreach (Intervenor adv_party in matter.Intervenors.Where(x => x.IsAdverseParty))
        {
          AddToActorName(adv_party.Actor, ModelStrings.TrustWithdrawAdverseParty);
        }

        foreach (Intervenor adv_party in matter.Intervenors.Where(x => x.IsAdverseParty))
        {
          foreach (IntervenorRelation obj in adv_party.Relations)
          {
            AddToActorName(obj.RelatedTo, obj.Relation.Value.ToString());
          }
        }
      }

      if (SelectedTo > 0 && !m_CheckToSelection.Any(x => x.Key == SelectedTo))
      {
        Actor receipt_to_actor = ActorCreator.Instance.Create(SelectedTo, Context);
        AddToActorName(receipt_to_actor, CoreStrings.TxtOther);
      }
    }

    /// <summary>
    /// Labels an actor as "prefix - name", using first and last name for a physical person; null
    /// actors and ids already listed are skipped, so an actor keeps its first label.
    /// </summary>
    public void AddToActorName(Actor actor, string prefixe)
    {
      if (actor != null)
      {
        string name = "";
        if (actor is PhysicalActor)
        {
          name = actor.CastTo<PhysicalActor>().FirstName + " " + actor.CastTo<PhysicalActor>().LastName;
        }
        else
        {
          name = actor.DisplayName;
        }
        if (!m_CheckToSelection.Any(x => x.Key == actor.Id))
          m_CheckToSelection.Add(new KeyValuePair<int, string>(actor.Id, prefixe + " - " + name));
      }
    }

    /// <summary>
    /// Pauses the header, its ledger transaction and every detail; reading GLTransactionRef and
    /// Details here creates them if needed, and ResumeTrackers mirrors the same set.
    /// </summary>
    private void PauseTrackers()
    {
      this.Withdraw.Tracker.Pause();
      if (this.GLTransactionRef != null)
      {
        this.GLTransactionRef.Tracker.Pause();
      }

      foreach (var detail in this.Details)
      {
        detail.Detail.Tracker.Pause();
      }
    }

    private void ResumeTrackers()
    {
      this.Withdraw.Tracker.Resume();
      if (this.GLTransactionRef != null)
      {
        this.GLTransactionRef.Tracker.Resume();
      }

      foreach (var detail in this.Details)
      {
        detail.Detail.Tracker.Resume();
      }
    }

    #endregion //Privates
  }
}
