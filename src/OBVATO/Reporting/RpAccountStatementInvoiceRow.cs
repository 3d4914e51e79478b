using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Core.BusinessTools;
using OBVATO.Utilities.Extensions;
using OBVATO.Reporting.BusinessTools;
using OBVATO.Core;

namespace OBVATO.Reporting
{
    /// <summary>
    /// Sous classe du rapport des relevés de compte 
    /// Classe intermédiaire permettant de connaitre les informations de chaque facture
    /// </summary>
    public class RpAccountStatementInvoiceRow
    {
        #region Constructors
        /// <summary>
        /// Contructeur de la classe
        /// </summary>
        /// <param name="trade">Facture à l'origine de l'instance courante</param>
        public RpAccountStatementInvoiceRow(SubLedgerTransaction trade)
        {
            // Details de la facture
            this.Id = trade.Id;
            // TransDate must have a value, otherwise .Value throws.
            this.Date = trade.TransDate.Value;
            this.Description = trade.Description;
            this.Number = trade.Number;
            this.Amount = trade.TotalTransAmount;
            this.Balance = trade.Balance;

            // Payeurs de la facture
            bool isMultiPayers;
            // isMultiPayers is set by the call and marks payers who are jointly liable for the
            // invoice.
            List<RpInvoicePayer> payers = BTRpData.GetPayerFromInvoice(trade, out isMultiPayers);

            IsSolidarityPayers = isMultiPayers;

            // Si aucun payeur de trouvé, on prend le client
            if (payers == null || payers.Count() == 0)
            {
                payers = new List<RpInvoicePayer>();

                // With no payer found, the file's client pays the full invoice amount; if the file
                // has no client either, Payers ends up empty.
                Intervenor client = trade.MatterRef.GetClient();
                if (client != null)
                {
                    RpInvoicePayer payer = new RpInvoicePayer(client);
                    payer.Amount = this.Amount;
                    payers.Add(payer);
                }
            }

            // Liste des payeurs de la facture
            this.Payers = new List<RpStatementPayor>();
            foreach (RpInvoicePayer payer in payers)
            {
                // Each payer's actor is reloaded in the invoice's context before it is copied, so
                // the row holds the actor from that context.
                payer.RefreshActor(trade.Context);
                RpStatementPayor tmp = new RpStatementPayor(payer);

                if (trade is ClientTransaction)
                {
                    // The balance per payer comes only from client transactions; for other
                    // transaction types it stays 0.
                    tmp.Balance = (trade as ClientTransaction).GetPayerBalance(tmp.Actor.Id, 0);
                }

                this.Payers.Add(tmp);
            }
        }

        /// <summary>
        /// Constructeur par défaut de la classe
        /// </summary>
        public RpAccountStatementInvoiceRow()
        {
            // Payers is never null, even on an instance built without an invoice.
            this.Payers = new List<RpStatementPayor>();
        }
        #endregion

        #region Properties
        /// <summary>
        /// Obtient ou défini l'Id de la facture
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// Obtient ou défini la date de la facture
        /// </summary>
        public DateTime? Date { get; set; }
        /// <summary>
        /// Obtient ou défini la description de la facture
        /// </summary>
        public String Description { get; set; }
        /// <summary>
        /// Obtient ou défini le numéro de la facture
        /// </summary>
        public String Number { get; set; }
        /// <summary>
        /// Obtient ou défini le montant total de la facture
        /// </summary>
        public decimal Amount { get; set; }
        /// <summary>
        /// Obtient ou défini le solde de la facture
        /// </summary>
        public decimal Balance { get; set; }
        /// <summary>
        /// Obtient ou défini si la facture a des payeurs mutlpie
        /// </summary>
        public bool IsSolidarityPayers { get; set; }
        /// <summary>
        /// Obtient ou défini la liste des payeurs de la facture
        /// </summary>
        public List<RpStatementPayor> Payers { get; set; }
        #endregion
    }    
}
