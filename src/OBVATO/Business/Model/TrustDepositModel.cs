/*
 * Edits a trust deposit for a matter and prepares its general-ledger entry on save. Property
 * setters write straight to the wrapped TrustTransaction and keep related values in step. The
 * payment date feeds the receipt and availability dates, the amount feeds the receipt and the
 * split, and the fee and settlement splits rebalance each other against the amount. Date, mode and
 * split changes regenerate the description, which is mirrored into the receipt comments. Lookup
 * lists and the receipt wrapper are built lazily and cached, and any defaults they assign are made
 * while the deposit's tracker is paused.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using OBVATO.Core.DataObjects;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.MetaData;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Core;

namespace OBVATO.Business.Model
{
    public class TrustDepositModel : BusinessObjectModel
    {
        private bool? m_CanEditSplit;
        private List<SubLedgerTransactionMode> m_AvailableModes;
        private string m_ReceivedByName;
        private Dictionary<int, string> m_AvailableReceivedBy;
        private Dictionary<int, string> m_TrustAccounts;
        private SubLedgerTransactionReceiptModel m_Receipt;
        private TrustTransaction m_Deposit;

        public TrustDepositModel(TrustTransaction deposit)
            : base(deposit)
        {
            // All defaults below are assigned between Pause and Resume of the deposit's tracker,
            // the same pattern the lazy getters use when they pick a default.
            deposit.Tracker.Pause();
            if (deposit.IsNew)
            {
                // Setting the date also runs the PaymentDate setter, which updates the receipt
                // date and availability and regenerates the description; the following lines then
                // set those values explicitly.
                PaymentDate = DateTime.Today;
                SplitFeeAvailability = PaymentDate.Value;
                Receipt.ReceiptDate = PaymentDate.Value;
                // Reading TrustAccounts may already select an account; if the deposit still has no
                // account reference, the account whose name sorts first is chosen.
                if (deposit.MainAccountRef == null && TrustAccounts.Any())
                {
                    deposit.MainAccountId = TrustAccounts.OrderBy(x => x.Value).First().Key;
                }
                ReceivedBy = Context.GetCurrentUserActorId();

                // Overwrites any description produced by the setters above with the date-based
                // default text.
                Comments = GetDefaultComments();
            }
            // Any deposit still holding the enum's default mode is switched to CashSandwichEntry.
            if (PaymentMode == default(SubLedgerTransactionMode)) PaymentMode = SubLedgerTransactionMode.CashSandwichEntry;
            deposit.Tracker.Resume();
        }
        public string GetDefaultComments()
        {
            // A settlement split of zero or less gives the fee wording, and a positive one gives
            // the settlement wording. When both splits are non-zero the combined wording wins, so
            // a new deposit with both at zero gets the fee wording.
            string comment = SplitSettlement <= 0 ? CoreStrings.FeeTypeName : CoreStrings.EventTypeSettlement;
            if (SplitSettlement != 0 && SplitFee != 0)
            {
                comment = ModelStrings.SplitAndFeeSettlements;
            }
            // Falls back to the current time when no payment date is set.
            return string.Format(ModelStrings.TrustDepositDefaultComment, (PaymentDate ?? DateTime.Now).ToShortFormat(Context.Culture),
                                 comment.ToLower());
        }

        public override Status Save()
        {
            if (Data != null && IsValid())
            {
                bool needUpdateGlTransaction;
                // A new deposit always gets a fresh GL transaction, so its posting is always
                // built.
                if (IsNew)
                {
                    Deposit.GLTransactionRef = new GLTransaction(Context);
                    Deposit.GLTransactionRef.TransType = GLTransactionType.TrustSponding;
                    needUpdateGlTransaction = true;
                }
                else
                {
                    // For an existing deposit the stored version is reloaded by id, and the
                    // posting is rebuilt only if amount, mode, date, main account or reference
                    // differ from it.
                    var oldDeposit = Singleton<SubLedgerTransactionCreator>.Instance.Create(Id, Context);
                    needUpdateGlTransaction = oldDeposit.TotalTransAmount.AmountNotEqual(Deposit.TotalTransAmount) ||
                                              oldDeposit.TransMode != Deposit.TransMode ||
                                              oldDeposit.TransDate != Deposit.TransDate ||
                                              oldDeposit.MainAccountId != Deposit.MainAccountId || 
                                              oldDeposit.Reference != Deposit.Reference ;
                }
                // The whole amount is recorded as an open balance and the deposit as unpaid on
                // every save.
                Deposit.Balance = Deposit.TotalTransAmount;
                Deposit.IsPaid = false;

                if (Deposit.GLTransactionRef != null &&
                    needUpdateGlTransaction)
                {
                    Deposit.GLTransactionRef.TransDate = Deposit.TransDate;
                    Deposit.GLTransactionRef.Description = CoreStrings.TransactionTypeTrustAdvance + string.Format(CoreStrings.TxtToMatter, MatterRef.Number, MatterRef.Description) +
                                               " " + string.Format(CoreStrings.FiledOn, Deposit.TransDate.Value.ToString(Context.ApplicationSettings.DateFormat));
                    Deposit.GLTransactionRef.Reference = Deposit.Reference;
                    // Postings are cleared first so that the single debit below replaces the
                    // previous entry instead of adding to it.
                    Deposit.GLTransactionRef.Postings.Clear();
                    // Cash modes debit the undeposited trust account; every other mode debits the
                    // GL account of the selected trust account. Either way the debit is the
                    // absolute amount, so -500 posts as 500.
                    if (PaymentMode == SubLedgerTransactionMode.CashSandwichEntry || PaymentMode == SubLedgerTransactionMode.CashTransaction)
                            Deposit.GLTransactionRef.ApplyAmount(BTGL.GetUndepositedTrustAccount(Context), Math.Abs(Deposit.TotalTransAmount), GLBalanceKind.Debit, true, false);
                    else Deposit.GLTransactionRef.ApplyAmount(Singleton<GLAccountCreator>.Instance.Create(SelectedTrustAccount, Context),Math.Abs(Deposit.TotalTransAmount), GLBalanceKind.Debit, true, false);
                }
                // Status.Error is returned when Data is null or either validation fails.
                if (Data.IsValid()) return Data.Save();
            }
            return Status.Error;
        }

        public string GetWarningMsg()
        {
            // Runs only the two cash rules, which are separate from the property validators
            // registered in InitializeValidationManager. Their warnings are joined with a blank
            // line between them, and an empty string means neither rule fired.
            ValidationManager manager = new ValidationManager();
            manager.RegisterBR("CashRule70", "CashRule70", ValidateCashRule70);
            manager.RegisterBR("CashRule71", "CashRule71", ValidateCashRule71);
            if (!manager.Validate(true))
            {
                return string.Join(Environment.NewLine + Environment.NewLine, manager.GetWarningMessages());
            }
            
            return "";
        }

        /// <summary>
        /// The header can be edited only when the ledger rules allow it and no receipt number has
        /// been issued yet.
        /// </summary>
        public bool CanEditHeader => BTSubLedgerTransaction.CanEditTransaction(Deposit) && (Deposit.Receipt == null || string.IsNullOrEmpty(Deposit.Receipt.Number));

        public bool CanEditSplit
        {
            get
            {
                // Computed once and cached. A new deposit can always edit its split; an existing
                // one only when the matter's trust summary shows a non-zero settlement or fee. The
                // Amount setter forces it back to true.
                if (!m_CanEditSplit.HasValue)
                {
                    if (IsNew) m_CanEditSplit = true;
                    else
                    {
                        TrustSummary summary = BTFinancial.ComputeTrustSummary(new List<int> { Deposit.MatterId }, Context, null);
                        m_CanEditSplit = summary.Settlement.AmountIsNotZero() || summary.Fee.AmountIsNotZero();
                    }
                }
                return m_CanEditSplit.GetValueOrDefault(true);
            }
            set
            {
                if (m_CanEditSplit != value)
                {
                    m_CanEditSplit = value;
                    NotifyPropertyChanged("CanEditSplit");
                }
            }
        }

        public DateTime? PaymentDate
        {
            get => Deposit.TransDate;
            set
            {
                if (Deposit.TransDate != value)
                {
                    Deposit.TransDate = value;
                    NotifyPropertyChanged("PaymentDate");
                    // A null date gives the receipt DateTime's default value.
                    Receipt.ReceiptDate = value.GetValueOrDefault();
                    // Availability only moves forward with the payment date. With availability on
                    // the 10th, a payment date of the 12th moves it to the 12th, while the 3rd
                    // leaves it on the 10th.
                    if (value.GetValueOrDefault() > SplitFeeAvailability.GetValueOrDefault()) SplitFeeAvailability = value;
                    AutoGenerateDescription();
                } 
            }
        }

        public string Reference
        {
            get => Deposit.Reference;
            set
            {
                if (Deposit.Reference != value)
                {
                    Deposit.Reference = value;
                    NotifyPropertyChanged("Reference");
                }
            }
        }

        public decimal Amount
        {
            get => Deposit.TotalTransAmount;
            set
            {
                if (Deposit.TotalTransAmount != value)
                {
                    decimal previous = Deposit.TotalTransAmount;
                    Deposit.TotalTransAmount = value;
                    Receipt.Amount = value; 
                    NotifyPropertyChanged("Amount");
                    // Whichever split held the whole previous amount follows the new amount. With
                    // fee 500 of 500, setting 800 gives fee 800 and settlement 0. With a 300/700
                    // split neither changes, and the distribution check in ValidateSplitFeeAmount
                    // reports the mismatch.
                    if (previous.Equals(SplitFee)) SplitFee = value;
                    else if (previous.Equals(SplitSettlement)) SplitSettlement = value;
                    CanEditSplit = true;
                } 
            }
        }


        public SubLedgerTransactionMode PaymentMode
        {
            get => Deposit.TransMode;
            set
            {
                if (Deposit.TransMode != value)
                {
                    Deposit.TransMode = value;
                    NotifyPropertyChanged("PaymentMode");
                    AutoGenerateDescription();
                } 
            }
        }

        public List<SubLedgerTransactionMode> AvailableModes
        {
            get
            {
                if (m_AvailableModes == null)
                {
                    m_AvailableModes = BTSubLedgerTransaction.GetARTransactionMode(Context,Context.GetCurrentInfoBureau().Id, null);
                    // The list is cached after InvoiceOnly has been taken out, so that mode is
                    // never offered for a deposit.
                    m_AvailableModes.Remove(SubLedgerTransactionMode.InvoiceOnly);
                }
                return m_AvailableModes;
            }
        }

        public Matter MatterRef => Deposit.MatterRef;

        public decimal SplitFee
        {
            get => Deposit.MntFee;
            set
            {
                if (Deposit.MntFee != value)
                {
                    Deposit.MntFee = value;
                    NotifyPropertyChanged("SplitFee");
                    // Sets the settlement to the remainder when the fee lies in the range from
                    // zero to the amount. With amount 1000, a fee of 300 sets settlement 700; that
                    // setter computes fee 300 again, finds it unchanged, and the recursion stops.
                    // Values outside the range are kept unbalanced and left to validation.
                    if (Amount > value && value >= 0 || Amount.AmountEqual(value))
                    {
                        SplitSettlement = (Amount - value);
                    }
                    AutoGenerateDescription();
                }
            }
        }

        public decimal SplitSettlement
        {
            get => Deposit.MntSettlement;
            set
            {
                if (Deposit.MntSettlement != value)
                {
                    Deposit.MntSettlement = value;
                    NotifyPropertyChanged("SplitSettlement");
                    // Mirror of the SplitFee rebalance: a settlement in range sets the fee to the
                    // remainder.
                    if (Amount > value && value >= 0 || Amount.AmountEqual(value))
                    {
                        SplitFee = (Amount - value);
                    }
                    AutoGenerateDescription();
                }
            }
        }

        public string Comments
        {
            get => Deposit.Description;
            set
            {
                if (Deposit.Description != value)
                {
                    Deposit.Description = value;
                    Receipt.Comments = value;
                    NotifyPropertyChanged("Comments");
                }
            }
        }

        public DateTime? SplitFeeAvailability
        {
            get => Deposit.DisponibilityDate;
            set
            {
                // A null value is ignored, so availability can never be cleared through this
                // property.
                if (value.HasValue && Deposit.DisponibilityDate != value.Value)
                {
                    Deposit.DisponibilityDate = value.Value;
                    NotifyPropertyChanged("SplitFeeAvailability");
                } 
            }
        }

        public string ReceivedFrom
        {
            get => Receipt.ReceiptTo;
            set
            {
                if (Receipt.ReceiptTo != value)
                {
                    Receipt.ReceiptTo = value;
                    NotifyPropertyChanged("ReceivedFrom");
                } 
            }
        }

        public int ReceivedBy
        {
            get => Receipt.EmittedById;
            set
            {
                if (Receipt.EmittedById != value)
                {
                    Receipt.EmittedById = value;
                    // Clearing the cached name makes ReceivedByName look up the new actor on its
                    // next read.
                    m_ReceivedByName = null;
                    NotifyPropertyChanged("ReceivedBy");
                    NotifyPropertyChanged("ReceivedByName");
                } 
            }
        }

        public string ReceivedByName
        {
            get
            {
                // Stays null when no actor is set or the lookup finds none, and a null result is
                // retried on every read.
                if(string.IsNullOrEmpty(m_ReceivedByName) && ReceivedBy!=0)
                {
                    var actor = Singleton<ActorCreator>.Instance.Create(ReceivedBy,Context);
                    if (actor != null)
                    {
                        m_ReceivedByName = actor.DisplayName;
                    }
                }
                return m_ReceivedByName;
            }
        }

        public Dictionary<int,string> AvailableReceivedBy
        {
            get
            {
                if (m_AvailableReceivedBy == null)
                {
                    var employees = new EmployeeCollection(Context);
                    employees.Load();
                    m_AvailableReceivedBy = new Dictionary<int, string>();
                    foreach (Employee employee in employees)
                    {
                        // Keyed by actor id, so a repeated actor id keeps the last display name.
                        m_AvailableReceivedBy[employee.ActorId] = employee.Actor.DisplayName;
                    }
                    // Defaults the receiver to the current user only when no receiver is set and
                    // that user appears in the employee list.
                    if (ReceivedBy == 0 && m_AvailableReceivedBy.ContainsKey(Context.GetCurrentUserActorId()))
                    {
                        Deposit.Tracker.Pause();
                        ReceivedBy = Context.GetCurrentUserActorId();
                        Deposit.Tracker.Resume();
                    }
                }
                return m_AvailableReceivedBy;
            }
            set
            {
                if (m_AvailableReceivedBy != value)
                {
                    m_AvailableReceivedBy = value;
                    NotifyPropertyChanged("AvailableReceivedBy");
                } 
            }
        }
        
        public int SelectedTrustAccount
        {
            get => Deposit.MainAccountId;
            set
            {
                if (Deposit.MainAccountId != value)
                {
                    Deposit.MainAccountId = value;
                    NotifyPropertyChanged("SelectedTrustAccount"); 
                } 
            }
        }
        public Dictionary<int, string> TrustAccounts
        {
            get
            {
                if (m_TrustAccounts == null)
                {
                    // The current selection is passed to the lookup. If the returned list is
                    // non-empty but lacks the selection, the account whose name sorts first is
                    // selected.
                    m_TrustAccounts = BTGL.GetTrustAccounts(Context,SelectedTrustAccount);
                    if (m_TrustAccounts.Any() &&
                        !m_TrustAccounts.Any(x => x.Key == SelectedTrustAccount))
                    {
                        Deposit.Tracker.Pause();
                        SelectedTrustAccount = m_TrustAccounts.OrderBy(x => x.Value).First().Key;
                        Deposit.Tracker.Resume();
                    }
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

        public SubLedgerTransactionReceiptModel Receipt
        {
            get
            {
                // Creates an empty ReceiptInfo on the deposit when it has none, so the wrapper
                // always has a receipt to edit; while Data is null this returns null.
                if (m_Receipt == null && Data != null)
                {
                    if (Deposit.Receipt == null)
                    {
                        Deposit.Tracker.Pause();
                        Deposit.Receipt = new ReceiptInfo();
                        Deposit.Tracker.Resume();
                    }
                    m_Receipt = new SubLedgerTransactionReceiptModel(Deposit, Deposit.MetaDataCollection.GetMetaData<ReceiptInfo>(), Context);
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

        public DateTime? CreatedOn => Deposit.CreatedOn;

        public string CreatedBy => Deposit.CreatedBy;

        public string CreatedByActor => Deposit.CreatedByActor;

        public DateTime? ModifiedOn => Deposit.ModifiedOn;

        public string ModifiedBy => Deposit.ModifiedBy;
        public string ModifiedByActor => Deposit.ModifiedByActor;
        internal TrustTransaction Deposit
        {
            get
            {
                if(m_Deposit==null)
                {
                    // Null when Data is not a TrustTransaction, and in that case the cast is
                    // retried on each read.
                    m_Deposit = Data as TrustTransaction;
                }
                return m_Deposit;
            }
        }
        protected override void InitializeValidationManager()
        {
            base.InitializeValidationManager();
            ValidationManager.Register("SelectedTrustAccount", ValidateAccount);
            ValidationManager.Register("SplitFee", ValidateSplitFeeAmount);
            ValidationManager.Register("SplitSettlement", ValidateSplitSettlementAmount);
            // Amount is validated by the deposit's own rule, not by a method of this model.
            ValidationManager.Register("Amount", Deposit.ValidateAmount);
        }

        public void ValidateAccount(ValidationResult result)
        {            
            if (SelectedTrustAccount == 0)
            {
                result.ErrorMessage = ModelStrings.NoTrustAccountSelected;
            }
        }

        public void ValidateSplitFeeAmount(ValidationResult result)
        {
            if (SplitFee.AmountIsNegative(false) || SplitFee > Amount)
            {
                result.ErrorMessage = CoreStrings.ErrLedgerTransAmountInvalid;
            }
            // Runs after the range check and replaces its message when both fail. With amount
            // 1000, fee 300 and settlement 600 the sum is 900, so the distribution error is
            // reported.
            if (!Amount.AmountEqual(SplitFee + SplitSettlement))
            {
                result.ErrorMessage = ModelStrings.TrustDepositDistNotValidError;
            }
        }

        public void ValidateSplitSettlementAmount(ValidationResult result)
        {
            if (SplitSettlement.AmountIsNegative(false) || SplitSettlement > Amount)
            {
                result.ErrorMessage = CoreStrings.ErrLedgerTransAmountInvalid;
            }
        }

        public void ValidateCashRule70(ValidationResult result)
        {
            if (PaymentMode == SubLedgerTransactionMode.CashTransaction)
            {
                // Only a warning, and only for a new cash deposit that will not produce a receipt
                // on save.
                if (IsNew && !Receipt.ProduceReceiptOnSave)
                {
                    result.ErrorLevel = (int) ValidationErrorLevel.Warning;
                    result.ErrorMessage = ModelStrings.CashAmountRule70;
                }
            }
        }

        public void ValidateCashRule71(ValidationResult result)
        {
            if (PaymentMode == SubLedgerTransactionMode.CashTransaction && IsNew)
            {
                // Adds this deposit to the cash already received for the matter. For example, 7000
                // received plus 600 gives 7600, which reaches 7500 and raises the warning.
                decimal totalSimilarCash = BTFinancial.ComputeReceivedCash(new List<int> {Deposit.MatterId}, Context) + Amount;
                if (totalSimilarCash >= new decimal(7500))
                {
                    result.ErrorLevel = (int)ValidationErrorLevel.Warning;
                    result.ErrorMessage = string.Format(ModelStrings.CashAmountRule71, totalSimilarCash.AmountToString(false));
                }
            }
        }

        protected void AutoGenerateDescription()
        {
            // Does nothing without a date or with an amount of zero or less, so the description
            // the user typed stays.
            if (PaymentDate.HasValue && Amount.AmountIsPositive(false))
            {
                string description = PaymentDate.Value.ToShortDateString();
                if (PaymentMode == SubLedgerTransactionMode.CashTransaction) description = ModelStrings.TrustDepositCashReceivedOn + description;
                else description = ModelStrings.TrustDepositReceivedOn + description;
                // The settlement suffix is also used when neither split is positive.
                if (SplitFee.AmountIsPositive(false) && SplitSettlement.AmountIsPositive(false)) description += ModelStrings.TrustDepositForFeesSettlement;
                else if (SplitFee.AmountIsPositive(false)) description += ModelStrings.TrustDepositForFees;
                else description += ModelStrings.TrustDepositForSettlement;
                // Going through Comments also copies the text into the receipt comments.
                Comments = description;
            }
        }
    }
}
