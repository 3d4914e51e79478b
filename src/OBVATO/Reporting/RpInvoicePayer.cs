using OBVATO.Business.Model;
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.MetaData;
using OBVATO.Reporting.BusinessTools;

namespace OBVATO.Reporting
{
    /// <summary>
    /// A payer of an invoice as the invoice and statement reports print it: its actor, the
    /// respondent to the attention of whom it is written, the share asked of it (a fixed amount
    /// PayAmount and/or a percentage PayPercent of what remains) and the amount it owes. The
    /// invoice keeps its payers in its report data (JSON), read back with the parameterless
    /// constructor.
    /// </summary>
    public class RpInvoicePayer
    {
        #region Constructors

        public RpInvoicePayer()
        {
        }

        /// <summary>
        /// A payer of the matter: its actor, and the share its ledger data on the matter asks.
        /// </summary>
        public RpInvoicePayer(Intervenor intervenor)
        {
            if (intervenor == null)
                return;

            Actor = new RpActorItem(intervenor.Actor);
            ReferenceNumber = intervenor.ReferenceNumber;

            IntervenorLedgerBaseMetaData ledger = intervenor.IntervenorLedgerMetaData?.MetaDataObject as IntervenorLedgerBaseMetaData;
            if (ledger != null)
            {
                PayAmount = ledger.InvoiceAmountValue;
                PayPercent = ledger.InvoicePercentValue;
            }
        }

        /// <summary>
        /// A payer chosen when the invoice is made.
        /// </summary>
        public RpInvoicePayer(InvoicePayers payer)
        {
            if (payer == null)
                return;

            Actor = new RpActorItem(payer.Actor);
            PayAmount = payer.PayAmount;
            PayPercent = payer.PayPercent;
            ReferenceNumber = payer.ReferenceNumber;
            IncludeInHeader = payer.IsClient;

            if (payer.Respondant != null)
            {
                RepondantName = BTRpData.GetFirstAndLastName(payer.Respondant, false);
                RepondantWithTitle = BTRpData.GetFirstAndLastName(payer.Respondant, true);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Reads the actor again in this context (a payer read from the report data of an invoice
        /// holds only what was saved of it).
        /// </summary>
        public void RefreshActor(Context context)
        {
            if (Actor == null || Actor.Id == 0 || context == null)
                return;

            RpActorItem refreshed = new RpActorItem(Actor.Id, context);
            if (refreshed.Id != 0)
                Actor = refreshed;
        }

        #endregion

        #region Properties

        public RpActorItem Actor { get; set; }

        public int ActorId
        {
            get { return Actor != null ? Actor.Id : 0; }
        }

        public string ActorName
        {
            get { return Actor?.FullName; }
        }

        public string ReferenceNumber { get; set; }

        /// <summary>
        /// The respondent's first and last name, without and with the title.
        /// </summary>
        public string RepondantName { get; set; }

        public string RepondantWithTitle { get; set; }

        /// <summary>
        /// Whether the payer is named in the header of the invoice (the client is).
        /// </summary>
        public bool IncludeInHeader { get; set; }

        /// <summary>
        /// The fixed amount asked of the payer (taken first).
        /// </summary>
        public decimal? PayAmount { get; set; }

        /// <summary>
        /// The percentage asked of the payer, of what remains after the fixed amounts.
        /// </summary>
        public decimal? PayPercent { get; set; }

        /// <summary>
        /// The amount the payer owes on the invoice.
        /// </summary>
        public decimal Amount { get; set; }

        #endregion
    }
}
