/*
 * Records a returned cheque as a debit client transaction that reverses a chosen deposited cheque,
 * with an optional fee charged to the client account. The user picks a cheque from Payments, which
 * is loaded lazily for the matter; picking one rewrites the description, and changing the matter
 * clears the choice and the list. Save validates and then runs SubmitTransaction. For a new
 * return, that method merges a split global payment, detaches the original payment, links an
 * immutable reversing application, builds the GL entry and saves. It then saves a separate fee
 * transaction when a fee is set.
 */
using System;
using System.Linq;
using OBVATO.Utilities;
using OBVATO.Core.DataObjects;
using OBVATO.Core.MetaData;
using OBVATO.Core.DataObjects.Validation;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Tools.Mail;
using OBVATO.Core.DataObjects.Reporting;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Utilities.Helpers;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Business.Model
{
    public class NSFCheckModel : PaymentModel
    {
        /// <summary>
        /// Tracking is paused while TransMode is reset, so the reset is not recorded as a change;
        /// SubmitTransaction sets Debit for a new return.
        /// </summary>
        public NSFCheckModel(SubLedgerTransaction transaction) : base(transaction)
        {
            transaction.Tracker.Pause();
            transaction.TransMode = default(SubLedgerTransactionMode);
            transaction.Tracker.Resume();

            // Répartition initiale
            if (!transaction.IsNew)
            {
                // A saved return recovers its cheque from the first application's target, which is
                // the reversing link SubmitTransaction created.
                var appliedDetail = transaction.AppliedDetails.FirstOrDefault();
  
                // Relier le chèque
                if (appliedDetail != null)
                    m_SelectedGLDepotCheck = new GLDepotCheckCollectionItemModel(appliedDetail.AppliedToRef);
            }
        }

        decimal m_FeesChargedToClientAccount = 0;

        GLDepotCheckCollectionItemModel m_SelectedGLDepotCheck;

        GLDepotCheckCollectionModel m_Payments;

        #region Propriétés exposées

        /// <summary>
        /// Applications, cheque choice and fee are editable only before the first save.
        /// </summary>
        public override bool CanEditApplied
        {
            get
            {
                return IsNew;
            }
        }

        public bool CanSelectCheck
        {
            get
            {
                return IsNew;
            }
        }
        public bool CanChargeFee
        {
            get
            {
                return IsNew;
            }
        }       
        public decimal FeesChargedToClientAccount
        {
            get
            {
                return m_FeesChargedToClientAccount;
            }
            set
            {
                if (m_FeesChargedToClientAccount != value)
                {
                    m_FeesChargedToClientAccount = value;
                    NotifyPropertyChanged("FeesChargedToClientAccount");
                }
            }
        }       
        public string Description
        {
            get
            {
                return Transaction.Description;
            }
            set
            {
                if (Transaction.Description != value)
                {
                    Transaction.Description = value;
                    NotifyPropertyChanged("Description");
                }
            }
        }
            public DateTime? ReturnDate
        {
            get
            {
                return Transaction.TransDate;
            }
            set
            {
                if (Transaction.TransDate != value)
                {
                    Transaction.TransDate = value;
                    NotifyPropertyChanged("ReturnDate");
                }
            }
        }       
        public string SelectedGLDepotCheckNumber
        {
            get
            {
                if (SelectedGLDepotCheck != null)
                    return SelectedGLDepotCheck.Reference;
                else
                    return string.Empty;
            }
        }    
        /// <summary>
        /// Notifies the object and its number, then overwrites Description with the default text
        /// for the new cheque. Clearing the choice to null keeps the current description.
        /// </summary>
        public GLDepotCheckCollectionItemModel SelectedGLDepotCheck
        {
            get
            {
                return m_SelectedGLDepotCheck;
            }
            set
            {
                if (m_SelectedGLDepotCheck != value)
                {
                    m_SelectedGLDepotCheck = value;
                    NotifyPropertyChanged("SelectedGLDepotCheck");
                    NotifyPropertyChanged("SelectedGLDepotCheckNumber");
                    SetDefaultDescription();
                }
            }
        }
        /// <summary>
        /// Loaded on first access with the cheques available for the transaction's matter. The list
        /// is cached until the matter changes or the data is detached.
        /// </summary>
        public GLDepotCheckCollectionModel Payments
        {
            get
            {
                if (m_Payments == null)
                {
                    var payments = BTSubLedgerTransaction.LoadAvailableChecksForNSFCheck(new int[] { Transaction.MatterId }, Context);

                    m_Payments = new GLDepotCheckCollectionModel(payments);
                }
                return m_Payments;
            }
        }
        #endregion

        #region Methodes

        /// <summary>
        /// Runs inside the delegate given to Context.Storage.Transaction. The first non-Ok save
        /// status is returned from the delegate, and the remaining steps are skipped.
        /// </summary>
        private Status SubmitTransaction()
        {
            return Context.Storage.Transaction(() =>
            {
                Status status = Status.Ok;

                // Réaffecté les montants de la transaction principale
                Transaction.TransDate = ReturnDate;

                if (IsNew)
                {
                    // The return mirrors the cheque negatively: a 250 cheque gives -250.
                    Transaction.TotalPayAmount = -SelectedGLDepotCheck.Amount;

                    Transaction.TransMode = SubLedgerTransactionMode.Debit;

                    AppliedDetail ap;

                    // For example, payment number 1042 gives the return number 1042-X.
                    Transaction.Number = SelectedGLDepotCheck.Payment.Number + "-X";

                    // Il s'agit d'un paiement global
                    if (SelectedGLDepotCheck.Payment.TransType == SubLedgerTransactionType.GlobalPayment)
                    {
                        // A global payment spread over several linked transactions is merged. The
                        // kept payment takes their sum (100 and 150 give 250) and this return's
                        // matter, and every other linked transaction is deleted.
                        var paymentTransactions = BTSubLedgerTransaction.GetLinkedTransactions(SelectedGLDepotCheck.Payment);

                        if (paymentTransactions.Count() > 1)
                        {
                            SelectedGLDepotCheck.Payment.TotalPayAmount = paymentTransactions.Sum(x => x.TotalPayAmount);

                            SelectedGLDepotCheck.Payment.MatterId = Transaction.MatterId;
                        }

                        foreach (var tr in paymentTransactions.Where(x => x.Id != SelectedGLDepotCheck.Payment.Id))
                            tr.Delete();
                    }


                    // Retirer la relation au paiement original
                    SelectedGLDepotCheck.Payment.AppliedDetails.Clear();

                    // Sauvegarder le paiement modifié            
                    status = SelectedGLDepotCheck.Save();
                    // The original payment, stripped of its applications, must save first;
                    // otherwise nothing of the return is saved.
                    if (status != Status.Ok)
                        return status;

                    // Ajouter l'affectation inversée
                    ap = new AppliedDetail(Context);
                    // Links this return to the cheque's payment for the full negative amount and
                    // marks the application Immutable.
                    ap.SourceRef = Transaction;
                    ap.AppliedToRef = SelectedGLDepotCheck.GetPayment();
                    ap.Amount = Transaction.TotalPayAmount;
                    ap.Immutable = true;
                    Transaction.AppliedDetails.Add(ap);

                    // Créer une transaction comptable associée
                    Transaction.GLTransactionRef = BTSubLedgerTransaction.CreateGLTransaction(Transaction);
                }
                else
                {
                    // A saved return only has its GL description regenerated.
                    if (Transaction.GLTransactionRef != null)
                    {
                        // Resynchronise la description avec la dernière version disponible
                        Transaction.GLTransactionRef.Description = BTSubLedgerTransaction.GetGLEntryDescription(Transaction);
                    }
                }

                // Sauvegarder la transaction 
                status = Transaction.Save();
                if (status != Status.Ok)
                    return status;

                // Raised once the main save succeeds, before any fee is charged.
                NotifyPropertyChanged("GLTransactionNumber");

                #region Honoraires facturés au client

                // A non-zero fee creates a separate Fees debit on the same actor, matter and date,
                // with its own GL transaction; its save status becomes the result.
                if (FeesChargedToClientAccount.AmountIsNotZero())
                {
                    ClientTransaction trans = new ClientTransaction(Context);
                    trans.ActorId = Transaction.ActorId;
                    trans.MatterId = Transaction.MatterId;
                    trans.TransType = SubLedgerTransactionType.Fees;
                    trans.TransDate = Transaction.TransDate;
                    trans.TransMode = SubLedgerTransactionMode.Debit;
                    trans.SetFees(0, FeesChargedToClientAccount, null);
                    trans.GLTransactionRef = BTSubLedgerTransaction.CreateGLTransaction(trans);

                    // Associer la description du retour au chèque
                    Intervenor client = null;

                    // Recherche le fournisseur du dossier
                    if (Transaction.MatterRef.MatterTypeSystemId == 14) //Fournisseur
                        client = BTIntervenor.GetSupplier(Transaction.MatterRef);
                    else
                        client = BTIntervenor.GetClient(Transaction.MatterRef); 

                    trans.GLTransactionRef.Description = String.Format(CoreStrings.TxtGLDescChargeNSF, Transaction.MatterRef.Number, client.Actor.DisplayName, trans.Description);

                    status = trans.Save();
                }

                #endregion

                return status;
            }, true, true);
        }

        protected override void AttachData()
        {
            base.AttachData();
            
            // Notifies with a null name, so listeners are told about the model as a whole.
            NotifyPropertyChanged(null);
        }
        /// <summary>
        /// Fields are cleared directly rather than through setters, so no notifications fire and
        /// the description is kept.
        /// </summary>
        protected override void DetachData()
        {
            base.DetachData();

            if (m_Payments != null)
                m_Payments = null;

            m_SelectedGLDepotCheck = null;
            m_FeesChargedToClientAccount = 0;
        }

        protected override void InitializeValidationManager()
        {
            base.InitializeValidationManager();

            // Register to call the method
            ValidationManager.RegisterBR("", "SystemAccounts", delegate(ValidationResult x) { ValidateSystemAccountsRule(x, Context, SubLedgerTransactionType.Return); });

            // The base PaymentDate validation is replaced by ReturnDate, checked by the overridden
            // ValidateTransDate.
            ValidationManager.UnRegister("PaymentDate");

            // Register to call the method
            ValidationManager.Register("ReturnDate", ValidateTransDate);
            ValidationManager.Register("SelectedGLDepotCheckNumber", ValidateCheckNumber);
        }

            protected override void ValidateTransDate(ValidationResult result)
        {
            // Errors come first: a missing date or one outside the extended allowed range, then a
            // date before the cheque's own date. Only if both pass does a date outside the regular
            // range give a closed-period warning.
            DateRange range = BTGL.GetAllowedTransactionDate(Context, true);

            if (!ReturnDate.HasValue || !range.Include(ReturnDate, true, true))
            {
                string rangeMessage = CoreStringsHelper.GetRangeValidationString(range, Context);
                result.ErrorMessage = string.IsNullOrEmpty(rangeMessage) ? "" : rangeMessage + Environment.NewLine;
            }
            else if (SelectedGLDepotCheck != null && SelectedGLDepotCheck.TransDate > ReturnDate)
                result.ErrorMessage = ModelStrings.ErrorNSFDateBeforeTrans;
            else if (!BTGL.GetAllowedTransactionDate(Context).Include(ReturnDate, true, true))
            {
                result.ErrorMessage = CoreStrings.WarningTransClosedPeriod;
                result.ErrorLevel = (int)ValidationErrorLevel.Warning;
            }
        }
        private void ValidateCheckNumber(ValidationResult result)
        {
            // No cheque is an error. A global payment with several linked transactions is only a
            // warning; SubmitTransaction merges those transactions on save.
            if (SelectedGLDepotCheck == null)
                result.ErrorMessage = ModelStrings.ErrorNSFUndefinededTrans;
            else if (SelectedGLDepotCheck.Payment.TransType == SubLedgerTransactionType.GlobalPayment)
            {
                var paymentTransactions = BTSubLedgerTransaction.GetLinkedTransactions(SelectedGLDepotCheck.Payment);

                if (paymentTransactions.Count() > 1)
                {
                    result.ErrorMessage = ModelStrings.WarningNSFMultiPayment;
                    result.ErrorLevel = (int)ValidationErrorLevel.Warning;
                }
            }

        }
            /// <summary>
            /// Left empty, so no undistributed-amount check runs here; the amount always comes from
            /// the selected cheque.
            /// </summary>
            protected override void ValidateAmountUndistributed(ValidationResult result)
        {
        }

        /// <summary>
        /// Effectue les modifications
        /// </summary>
        public override Status Save()
        {            
            if (IsValid() == true)
            {
                return SubmitTransaction();
            }

            return Status.WrongDataError;
        }
        public override void OnDataPropertyChanged(string propertyName)
        {
            // A new matter clears the selected cheque and empties the description. Payments is
            // notified only if a list had been loaded.
            if (propertyName == "MatterId")
            {
                SelectedGLDepotCheck = null;
                Description = string.Empty;

                if (m_Payments != null)
                {
                    m_Payments = null;
                    NotifyPropertyChanged("Payments");
                }
            }
        }

        internal ClientTransaction Transaction
        {
            get
            {
                return Data as ClientTransaction;
            }
        }

        private void SetDefaultDescription()
        {
            if (SelectedGLDepotCheck != null)
                Description = String.Format(ModelStrings.NSFCheckDescriptionDefault, SelectedGLDepotCheck.Reference, SelectedGLDepotCheck.Amount.AmountToString(true));
        }

        #endregion
    }
}
