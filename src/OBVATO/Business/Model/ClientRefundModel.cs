/*
 * Edits a client refund stored as a sub-ledger transaction and keeps its GL transaction,
 * description, cheque and receipt in step. The refund is shown as a positive Amount and stored
 * negated in TotalPayAmount. Save either builds the GL transaction for a new refund or resyncs the
 * postings of an existing one, then validates the model and the data before saving. Description,
 * UserDescription and the delimiter all read and write the GL transaction's description, so a user
 * memo and generated text share one string. The cheque and receipt flags depend on IsNew and the
 * payment mode, and a numbered cheque or receipt locks the header.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using OBVATO.Utilities;
using OBVATO.Core;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Core.MetaData;
using OBVATO.Core.DataObjects.Validation;
using OBVATO.Core.Tools.Mail;
using OBVATO.Core.BusinessTools;
using System.IO;
using OBVATO.Core.DataObjects.Reporting;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Helpers;
using OBVATO.RENBEDOR.DataObjects;
using OBVATO.Core.MultiEntities;
using System.Globalization;
using OBVATO.Classes;

namespace OBVATO.Business.Model
{
    public class ClientRefundModel : PaymentModel
    {
        public ClientRefundModel(SubLedgerTransaction payment)
            : base(payment)
        {
            Banks = BTGL.GetBanks(Context);

            // A payment without a GL transaction gets an empty one typed ClientPayment. Without
            // it, Description would return empty text and drop edits. For a new refund, Save
            // replaces this object.
            if (GLTransaction == null)
            {
                Payment.GLTransactionRef = new GLTransaction(Context);
                Payment.GLTransactionRef.TransType = GLTransactionType.ClientPayment;
            }          
        }
        #region Méthodes

        /// <summary>
        /// Returns ModelIsNull without data, WrongDataError when model or data validation fails,
        /// and otherwise the status from Data.Save. The GL work runs before validation, so a failed
        /// validation still leaves the rebuilt postings and recomputed balance in memory.
        /// </summary>
        public override Status Save()
        {
            if (Data != null)
            {
                // A new refund gets a balance, a freshly built GL transaction and a combined
                // description. An existing refund is compared with its stored copy, and its
                // postings are resynced only when the main account or the amount changed.
                if (IsNew)
                {
                    // Balance starts at the full refund: with Amount 150, TotalPayAmount is -150
                    // and Balance becomes 150.
                    Payment.Balance = -Payment.TotalPayAmount;

                    // Sauvegarde la description avant l'enregistrement des comptes
                    string description = Description;

                    // Ajouter la transaction comptable associée
                    Payment.GLTransactionRef = BTSubLedgerTransaction.CreateGLTransaction(Payment);
                    // Description reads through GLTransactionRef, which was just replaced, so the
                    // text captured beforehand is copied back; otherwise the typed memo would be
                    // lost.
                    Payment.GLTransactionRef.Description = description;

                    // Resynchronise la description utilisateur dans la description de la comptabilité
                    SyncDescriptionBeforeSave(UserDescription, UseUserDescription, Description + " / " + BTSubLedgerTransaction.GetGLEntryDescription(Payment, false, true));
                }
                else if (Payment.GLTransactionRef != null)
                {
                    // Sauvegarder la description utilisateur dans la description de la comptabilité
                    SyncDescriptionBeforeSave(UserDescription, UseUserDescription);

                    // Chargement de la transaction sans les modifications éventuelles apportées à l'objet en cours d'édition
                    SubLedgerTransaction previousTr = SubLedgerTransactionCreator.Instance.Create(Id, Context);

                    // Resynchroniser le compte bancaire si nécessaire
                    if (previousTr.MainAccountId != Payment.MainAccountId || previousTr.TotalPayAmount.AmountNotEqual(Payment.TotalPayAmount))
                    {
                        // N'est que pour connaître le mapping des comptes, la description n'a pas d'importance
                        GLTransaction trans = BTSubLedgerTransaction.CreateGLTransaction(Payment);

                        // Effacer les lignes non requises et modifier les autres
                        BTSubLedgerTransaction.SyncGLTransaction(Payment.GLTransactionRef, trans.Postings);

                        // Recalcul du solde, puisque le montant a pu être modifié
                        Payment.ComputeBalance();
                    }
                }

                if (IsValid() == true)
                {
                    if (Data.IsValid() == true)
                    {
                        Status status = Data.Save();

                        // Raised after saving, whatever status the save returned, so bindings
                        // re-read GLTransactionNumber.
                        NotifyPropertyChanged("GLTransactionNumber");

                        // Sauvegarder la transaction 
                        return status;
                    }
                }

                return Status.WrongDataError;
            }

            return Status.ModelIsNull;
        }
 
        /// <summary>
        /// Recupérer le reçu de dépôt
        /// </summary>
        /// <returns>Le reçu de dépôt</returns>
        public ReceiptModel GetReceipt()
        {
            MetaData metaReceipt = Payment.MetaDataCollection.GetMetaData<ReceiptInfo>();

            if (metaReceipt == null)
            {
                ReceiptInfo r = new ReceiptInfo();
                // Falls back to today when the payment has no date, and to an empty EmittedBy when
                // there is no current user.
                r.Date = Payment.TransDate.GetValueOrDefault(DateTime.Today);
                r.Comments = Payment.Description;
                r.EmittedBy = Context.GetCurrentUser() != null ? Context.GetCurrentUser().DisplayName : "";
                r.ReceiptTo = "";
                r.Amount = Amount;
                r.TransactionMode = (int)Payment.TransMode;

                metaReceipt = new MetaData(Context);
                metaReceipt.MetaDataObject = r;

                // Synchroniser avec la transaction en cours
                metaReceipt.SyncWithRelatedObject(Payment);
            }

            return new SubLedgerTransactionReceiptModel(Payment, metaReceipt, Context);
        }

        #endregion

        #region Propriétés exposées

        /// <summary>
        /// Shown positive but stored negated: setting 200 stores -200. Re-entering the same figure
        /// raises no notifications, and AmountUndistributed is notified alongside Amount.
        /// </summary>
        public override decimal Amount
        {
            get
            {
                return -Payment.TotalPayAmount;
            }
            set
            {
                if (Payment.TotalPayAmount != -value)
                {
                    Payment.TotalPayAmount = -value;
                    NotifyPropertyChanged("Amount");
                    NotifyPropertyChanged("AmountUndistributed");
                }
            }
        }


        private string m_GLAccountName;
        /// <summary>
        /// Nom du compte bancaire
        /// </summary>
        public string GLAccountName
        {
            get
            {
                return m_GLAccountName;
            }
            set
            {
                if (m_GLAccountName != value)
                {
                    m_GLAccountName = value;
                    NotifyPropertyChanged("GLAccountName");
                }
            }
        }

        private bool m_ProduceReceiptOnSave;
        /// <summary>
        /// Crée le reçu lors de l'enregistrement
        /// </summary>
        public bool ProduceReceiptOnSave
        {
            get
            {
                return m_ProduceReceiptOnSave;
            }
            set
            {
                if (m_ProduceReceiptOnSave != value)
                {
                    m_ProduceReceiptOnSave = value;
                    NotifyPropertyChanged("ProduceReceiptOnSave");
                }
            }
        }

        /// <summary>
        /// Peut crér le reçu lors de l'enregistrement
        /// </summary>
        public bool CanProduceReceiptOnSave
        {
            // Receipt creation on save is offered only before the first save, and
            // CanProduceReceiptNow takes over after it, so exactly one of the two is true.
            get
            {
                return IsNew;
            }
        }

        /// <summary>
        /// Peut crér le reçu maintenant
        /// </summary>
        public bool CanProduceReceiptNow
        {
            get
            {
                return !IsNew;
            }
        }

        /// <summary>
        /// Label pour imprimer le reçu
        /// </summary>
        public string PrintReceiptLabel
        {
            get
            {
                if (CanProduceReceiptNow)
                {
                    if (Payment.Receipt == null)
                        return "Créer un reçu";
                    else
                        return "Reçu #" + Payment.Receipt.Number;
                }

                return "";
            }
        }

        /// <summary>
        /// Defaults to true, so a new cheque refund produces its cheque on save unless the user
        /// clears the flag. The setter keeps the value even while it is masked.
        /// </summary>
        private bool m_ProduceCheckOnSave = true;
        /// <summary>
        /// Crée le chèque lors de l'enregistrement
        /// </summary>
        public bool ProduceCheckOnSave
        {
            get
            {
                // Returns the stored flag only when a cheque can be produced, so it is false
                // for a saved refund or a payment mode other than cheque.
                return CanProduceCheckOnSave && m_ProduceCheckOnSave;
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
        /// Peut crér le chèque lors de l'enregistrement
        /// </summary>
        public bool CanProduceCheckOnSave
        {
            get
            {
                return IsNew && PaymentMode == SubLedgerTransactionMode.Check;
            }
        }

        /// <summary>
        /// Peut crér le chèque maintenant
        /// </summary>
        public bool CanPrintCheckNow
        {
            get
            {
                return !IsNew && PaymentMode == SubLedgerTransactionMode.Check;
            }
        }

        /// <summary>
        /// Label pour imprimer le chèque
        /// </summary>
        public string PrintCheckLabel
        {
            get
            {
                // Empty for a new refund. A saved one with no cheque or an empty number shows the
                // assign-number text, otherwise "#" plus the number; the payment mode is not
                // tested here.
                if (!IsNew)
                {
                    if (Payment.Check == null || String.IsNullOrEmpty(Payment.Check.Number))
                        return ModelStrings.TxtAssignNumber;
                    else
                        return "#" + Payment.Check.Number;
                }

                return "";
            }
        }

        /// <summary>
        /// Récupérer le chèque de dépôt
        /// </summary>
        /// <returns>Le chèque de dépôt</returns>
        public CheckInfo GetCheck()
        {
            // Created on the first call and stored on the payment, so later calls and
            // ComputeCanEditHeader see the same instance.
            CheckInfo cInfo = Payment.Check;

            if (cInfo == null)
            {
                cInfo = BTSubLedgerTransaction.InitializeCheckInfos(Payment);
                Payment.Check = cInfo;
            }

            return cInfo;
        }

        /// <summary>
        /// Peut modifier des affectations
        /// </summary>
        public override bool CanEditApplied
        {
            get
            {
                // A new refund can always edit applications; a saved one needs Modify permission
                // on the LedgerTrustFamily feature.
                return IsNew || PermissionManager.Instance.HasAccess(FeatureIds.LedgerTrustFamily, PermissionActionIds.Modify, Context);
            }
        }

        protected override bool ComputeCanEditHeader
        {
            get
            {
                // On top of the base rules, the header locks as soon as the cheque or the receipt
                // has a non-empty number. For example, a receipt numbered 12 makes this false even
                // when there is no cheque.
                return base.ComputeCanEditHeader && ((Payment.Check == null || String.IsNullOrEmpty(Payment.Check.Number)) && (Payment.Receipt == null || String.IsNullOrEmpty(Payment.Receipt.Number)));
            }
        }

        protected override void InitializeValidationManager()
        {
            // The base registrations come first. This model then adds a system-accounts rule
            // checked for the Refund type and a SelectedBank validator.
            base.InitializeValidationManager();

            // Register to call the method
            ValidationManager.RegisterBR("", "SystemAccounts", delegate(ValidationResult x) { ValidateSystemAccountsRule(x, Context, SubLedgerTransactionType.Refund); });

            ValidationManager.Register("SelectedBank", ValidateSelectedBank);
        }
        #endregion

        #region sets and gets
        /// <summary>
        /// Description or memo
        /// </summary>
        public string Description
        {
            get
            {
                // The text lives only on the GL transaction, so without one the getter gives empty
                // text and the setter ignores the assignment.
                if (GLTransaction == null)
                    return string.Empty;

                return GLTransaction.Description;
            }
            set
            {
                if (GLTransaction == null)
                    return;

                if (GLTransaction.Description != value)
                {
                    GLTransaction.Description = value;
                    NotifyPropertyChanged("Description");
                }
            }
        }

        /// <summary>
        /// Only the part before the first delimiter is the user's memo; it is trimmed. Empty when
        /// user descriptions are off or Description is empty.
        /// </summary>
        public string UserDescription
        {
            get
            {
                if (!UseUserDescription)
                    return string.Empty;

                string str = Description;
                if (!string.IsNullOrEmpty(str))
                {
                    return str.Split(new string[] { UserDescriptionDelimeter }, StringSplitOptions.None).First().Trim();
                }
                return string.Empty;
            }
            set
            {
                // Keeps the delimiter and everything after its last occurrence, then puts the new
                // memo in front. With delimiter D, "Old D tail" set to "New" becomes "New D tail".
                // With no delimiter in the text, only the memo remains. Does nothing when user
                // descriptions are off or there is no delimiter.
                if (UseUserDescription && !string.IsNullOrEmpty(UserDescriptionDelimeter))
                {
                    string originalStr = string.Empty;
                    string str = Description;
                    if (!string.IsNullOrEmpty(str))
                    {
                        string[] str2 = str.Split(new string[] { UserDescriptionDelimeter }, StringSplitOptions.None);
                        if (str2.Length > 1)
                        {
                            originalStr = UserDescriptionDelimeter + str2.Last();
                        }
                    }
                    Description = string.Format("{0} {1}", string.IsNullOrEmpty(value) ? string.Empty : value, originalStr);
                }
            }          
        }

        protected override string UserDescriptionDelimeter
        {
            get
            {
                // With a reference, the delimiter is "/ " plus the reference label: the French
                // form if it appears after the first character of Description, otherwise the
                // English one. The no-cheque label is chosen the same way once a cheque was
                // produced. Null otherwise, which disables the UserDescription setter.
                if (!string.IsNullOrEmpty(Reference))
                {
                    string reference = CoreStrings.ResourceManager.GetString("ReferenceDescriptionDelimeter", CultureInfo.GetCultureInfo("fr-FR"));
                    if (Description.IndexOf("/ " + reference) > 0)
                    {
                        return "/ " + reference; //Fr
                    }
                    else
                    {
                        return "/ " + CoreStrings.ResourceManager.GetString("ReferenceDescriptionDelimeter", CultureInfo.GetCultureInfo("en-US")); //en
                    }
                }
                else if (CheckAlreadyProduced)
                {
                    string reference = CoreStrings.ResourceManager.GetString("NoCheck", CultureInfo.GetCultureInfo("fr-FR")) + " : ";
                    if (Description.IndexOf("/ " + reference) > 0)
                    {
                        return "/ " + reference; //Fr
                    }
                    else
                    {
                        return "/ " + CoreStrings.ResourceManager.GetString("NoCheck", CultureInfo.GetCultureInfo("en-US")) + " :"; //en
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Read afresh on each access, because Save can replace Payment.GLTransactionRef.
        /// </summary>
        internal GLTransaction GLTransaction
        {
            get
            {
                return Payment.GLTransactionRef;
            }
        }

        #endregion
    }
}
