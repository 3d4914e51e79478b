/*
 * Builds report data for a PPA batch: RpBatchPPA holds a batch header and its list of per-matter
 * rows. Each RpMatterBatchPPA row loads its matter through the cache and wraps the payment as a
 * journal transaction. It also records the paid amount and the transactions the payment applies
 * to. Finally it reads the matter's PPA settings to list the confirmation e-mail recipients.
 */
using System;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Reporting
{

    public class RpBatchPPA
    {
        public RpBatchPPA()
        {
            // PPA starts empty, so rows can be added without a null check.
            PPA = new List<RpMatterBatchPPA>();
        }
        public System.DateTime? CreationDate { get; set; }
        public string Number { get; set; }
        /// <summary>
        /// TotalAmount is a plain value; it is not summed from PPA here.
        /// </summary>
        public decimal TotalAmount { get; set; }
        public List<RpMatterBatchPPA> PPA { get; set; }
    }
    public class RpMatterBatchPPA
    {
        public RpMatterBatchPPA(SubLedgerTransaction payment, Context context)
        {
            Matter = RpMatterInfos.CreateWithCache((int)payment.MatterId, context);

            Transaction = new RpAPJournalTransaction(payment);

            // The absolute value is taken, so a payment total of -250 and one of 250 both show
            // 250.
            TransactionPaidMnt = System.Math.Abs(payment.TotalPayAmount);
            // Each applied detail of the payment becomes one RpTransApplied, in the same order.
            SrcAppiedTo = payment.AppliedDetails.Select(x => new RpTransApplied(x)).ToList();

            // Created before the PPA lookup, so the list is empty rather than null when the matter
            // has no PPA settings or no usable recipient.
            ConfirmationEmails = new List<RpConfirmationEmail>();

            PPAInfo ppa = OBVATO.Core.BusinessTools.Ledger.BTPPA.GetPPAInfo(context, payment.MatterId);

            if (ppa != null && ppa.ConfirmationEmails.Any())
            {
                foreach (var item in ppa.ConfirmationEmails)
                {
                    // A recipient is kept only when it names both an intervenor and an e-mail and
                    // is marked To, CC or both. Entries that fail any of these tests are skipped.
                    if (item.IntervenorId.HasValue 
                        && item.EmailId.HasValue
                        && (item.IsTo || item.IsCC))
                    {
                        Intervenor intervenor = Singleton<IntervenorCreator>.Instance.Create(item.IntervenorId.Value, context);

                        // An intervenor that comes back null is skipped without error.
                        if (intervenor != null)
                        {
                            RpConfirmationEmail confirmationEmail = new RpConfirmationEmail();
                            confirmationEmail.ActorId = intervenor.ActorId;
                            confirmationEmail.ActorName = intervenor.Actor.DisplayName;

                            // The e-mail is matched by Id among the addresses of the intervenor's
                            // actor. If the Id is not among them, no entry is added for this
                            // recipient.
                            Email email = intervenor.Actor.Emails.FirstOrDefault(x => x.Id == item.EmailId.Value);

                            if (email != null)
                            {
                                confirmationEmail.Email = email.Address;
                                confirmationEmail.SendTo = item.IsTo;
                                confirmationEmail.SendCc = item.IsCC;

                                ConfirmationEmails.Add(confirmationEmail);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Set once by the constructor, so the Matter read-through properties below never see null.
        /// </summary>
        private RpMatterInfos Matter { get; set; }
        public int MatterMatterId { get { return Matter.MatterId; } }
        public string MatterMatterNumber { get { return Matter.MatterNumber; } }
        public Nullable<System.DateTime> MatterOpenDate { get { return Matter.OpenDate; } }
        public Nullable<System.DateTime> MatterEndDate { get { return Matter.EndDate; } }
        public int MatterClientId { get { return Matter.ClientId; } }
        public string MatterClientName { get { return Matter.ClientName; } }
        public string MatterClientNumber { get { return Matter.ClientNumber; } }
        public string MatterClientPhone { get { return Matter.ClientPhone; } }
        public int MatterERDId { get { return Matter.ERDId; } }
        public string MatterERDName { get { return Matter.ERDName; } }
        public int MatterERCId { get { return Matter.ERCId; } }
        public string MatterERCName { get { return Matter.ERCName; } }
        public string MatterMatterDescription { get { return Matter.MatterDescription; } }
        public string MatterMatterType { get { return Matter.MatterType; } }
        public string MatterPriceMode { get { return Matter.PriceMode; } }
        public int MatterPriceModeSystemId { get { return Matter.PriceModeSystemId; } }
        public decimal MatterFlatRateAmount { get { return Matter.FlatRateAmount; } }
        public System.Collections.Generic.List<RpNoteRow> MatterNotes { get { return Matter.Notes; } }
        public string MatterMatterState { get { return Matter.MatterState; } }
        public int MatterInfoBureauId { get { return Matter.InfoBureauId; } }
        public string MatterInfoBureauIdentifiant { get { return Matter.InfoBureauIdentifiant; } }
        public string MatterInvoiceNote { get { return Matter.MatterInvoiceNote; } }

        private RpAPJournalTransaction Transaction { get; set; }
        public int TransactionId { get { return Transaction.Id; } }
        public string TransactionTransNumber { get { return Transaction.TransNumber; } }
        public System.DateTime TransactionTransDate { get { return Transaction.TransDate; } }
        public string TransactionTransType { get { return Transaction.TransType; } }
        public string TransactionReference { get { return Transaction.Reference; } }
        public string TransactionDescription { get { return Transaction.Description; } }
        public bool TransactionIsCanceled { get { return Transaction.IsCanceled; } }

        public decimal TransactionPaidMnt { get; set; }
        /// <summary>
        /// Language is not set by the constructor and stays null until assigned.
        /// </summary>
        public string Language { get; set; }
        public System.Collections.Generic.List<RpTransApplied> SrcAppiedTo { get; set; }
        public List<RpConfirmationEmail> ConfirmationEmails { get; set; }
    }

    /// <summary>
    /// One confirmation recipient: the actor's id and display name, the chosen address, and the To
    /// and CC flags copied from the PPA entry. Both flags can be true.
    /// </summary>
    public class RpConfirmationEmail
    {
        public int ActorId { get; set; }
        public string ActorName { get; set; }
        public string Email { get; set; }
        public bool SendTo { get; set; }
        public bool SendCc { get; set; }
    }
}
