using System;
using OBVATO.Utilities.Extensions;
using OBVATO.Core.DataObjects;
using OBVATO.Reporting.BusinessTools;
using OBVATO.Reporting.Resources;
using OBVATO.Core.DTO.Stats;
using OBVATO.Core.Types;

namespace OBVATO.Reporting
{
    /// <summary>
    /// Sous classe du rapport des relevés de compte 
    /// classe intermédiaire pour afficher les information des modification "détaillées" aux client et aux dossiers
    /// </summary>
    public class RpAccountStatementTransactionRow
    {   
        #region Constructors
        /// <summary>
        /// Constructeur de la class
        /// </summary>
        /// <param name="trade">Transaction client</param>
        public RpAccountStatementTransactionRow(SubLedgerTransaction trade)
        {
            this.Id = trade.Id;
            // TransDate must have a value; .Value throws on a transaction with no date.
            this.Date = trade.TransDate.Value;
            this.Description = trade.Description;
            this.Number = trade.Number;
            this.TransType = trade.TransType.GetEnumDescription();

            // Si on a une facture payée avec le débiteur
            if (trade.TransType == SubLedgerTransactionType.MultiPayment)
            {
                // A payment by a payor is shown as an ordinary invoice payment, with the payor's
                // name added only when the client transaction is flagged ByPayor.
                this.TransType = SubLedgerTransactionType.Payment.GetEnumDescription();

                if (trade is ClientTransaction)
                {
                    ClientTransaction paymentTrans = trade as ClientTransaction;
                    if (paymentTrans.ByPayor)
                        this.TransType = string.Format(JCReportingStrings.TransFrom, this.TransType, paymentTrans.ActorRef.GetFirstAndLastName(false));
                }
            }

            this.Amount = trade.TotalTransAmount;
            this.PaidAmount = trade.TotalPayAmount;
            this.Balance = trade.Balance;
        }

        /// <summary>
        /// contructeur par défaut de la class
        /// </summary>
        public RpAccountStatementTransactionRow() { }
        #endregion

        #region Properties
        /// <summary>
        /// Obtient ou défini l'id de la ressource
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// Obtient ou défini la date de transaction
        /// </summary>
        public DateTime? Date { get; set; }
        /// <summary>
        /// Obtient ou défini la description de transaction
        /// </summary>
        public String Description { get; set; }
        /// <summary>
        /// Obtient ou défini le numéro de facture
        /// </summary>
        public String Number { get; set; }
        /// <summary>
        /// Obtient ou défini le type de transaction
        /// </summary>
        public String TransType { get; set; }
        /// <summary>
        /// Obtient ou défini le montant total de la facture payé
        /// </summary>
        public decimal Amount { get; set; }
        /// <summary>
        /// Obtient ou défini le montant total payé sur la transaction
        /// </summary>
        public decimal PaidAmount { get; set; }
        /// <summary>
        /// Obtient ou défini le solde de la transaction
        /// </summary>
        public decimal Balance { get; set; }
        /// <summary>
        /// Obtient ou défini la normalisation du solde de la transaction
        /// </summary>
        public decimal Normalized
        {
            get
            {
                // Example: an amount of 500 with 200 paid gives 300, whatever Balance holds.
                return Amount - PaidAmount;
            }
        }

        /// <summary>
        /// Obtient ou défini la somme cumulative du montant normalisé par transaction
        /// </summary>
        public decimal Normalized_SumRunning { get; set; }
        #endregion
    }
}
