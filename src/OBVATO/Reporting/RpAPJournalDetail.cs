using OBVATO.Classes;
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.ValriRio.Fields;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using System;
using System.Collections.Generic;

namespace OBVATO.Reporting
{
    /// <summary>
    /// The same as the journal line, with the transaction's identifying fields added for the
    /// detailed layout.
    /// </summary>
    public class RpAPJournalDetail
    {
        public RpAPJournalDetail(SupplierTransaction trans)
        {
            // The Summary and the Transaction are each built from the same transaction, so their
            // amounts and identity always match.
            Matter = RpMatterInfos.CreateWithCache(trans.MatterId, trans.Context);
            Summary = new RpAPJournalSummary(trans);
            Transaction = new RpAPJournalTransaction(trans);
        }

        #region Matter
        internal RpMatterInfos Matter { get; set; }

        /// <summary>Identifiant</summary>
        public int MatterMatterId { get { return Matter.MatterId; } }

        /// <summary>Numéro</summary>
        public string MatterMatterNumber { get { return Matter.MatterNumber; } }

        /// <summary>Date d'ouverture du dossier</summary>
        public DateTime? MatterOpenDate { get { return Matter.OpenDate; } }

        /// <summary>Date de fermeture du dossier</summary>
        public DateTime? MatterEndDate { get { return Matter.EndDate; } }

        /// <summary>Identifiant du client</summary>
        public int MatterClientId { get { return Matter.ClientId; } }

        /// <summary>Nom du client</summary>
        public string MatterClientName { get { return Matter.ClientName; } }

        /// <summary>Numéro du client</summary>
        public string MatterClientNumber { get { return Matter.ClientNumber; } }

        /// <summary>Téléphone du client</summary>
        public string MatterClientPhone { get { return Matter.ClientPhone; } }

        /// <summary>Identifiant du responsable du dossier</summary>
        public int MatterERDId { get { return Matter.ERDId; } }

        /// <summary>Nom du responsable du dossier</summary>
        public string MatterERDName { get { return Matter.ERDName; } }

        /// <summary>Identifiant du responsable de la facturation du dossier</summary>
        public int MatterERCId { get { return Matter.ERCId; } }

        /// <summary>Nom du responsable de la facturation du dossier</summary>
        public string MatterERCName { get { return Matter.ERCName; } }

        /// <summary>Description du dossier</summary>
        public string MatterMatterDescription { get { return Matter.MatterDescription; } }

        /// <summary>Genre de dossier</summary>
        public string MatterMatterType { get { return Matter.MatterType; } }

        /// <summary>Mode d'imputation</summary>
        public string MatterPriceMode { get { return Matter.PriceMode; } }

        /// <summary>Id dossier d'imputation de type unemontant forfaitaire</summary>
        public int MatterPriceModeSystemId { get { return Matter.PriceModeSystemId; } }

        /// <summary>Montant forfaitaire</summary>
        public decimal MatterFlatRateAmount { get { return Matter.FlatRateAmount; } }

        /// <summary>Notes du dossier</summary>
        public List<RpNoteRow> MatterNotes { get { return Matter.Notes; } }

        /// <summary>État</summary>
        public string MatterMatterState { get { return Matter.MatterState; } }

        /// <summary>Numéro de Bureau de crédit</summary>
        public int MatterInfoBureauId { get { return Matter.InfoBureauId; } }

        /// <summary>Identifiant dans le bureau de crédit</summary>
        public string MatterInfoBureauIdentifiant { get { return Matter.InfoBureauIdentifiant; } }
        #endregion

        #region Summary
        internal RpAPJournalSummary Summary { get; set; }

        /// <summary>Total des honoraires facturés à un poste comptable local autre pour les frais/taxes/droits</summary>
        public decimal SummaryInvoiced { get { return Summary.Invoiced; } }

        /// <summary>Taxe de vente fédérale</summary>
        public decimal SummaryTaxGST { get { return Summary.TaxGST; } }

        /// <summary>Taxe de vente provinciale</summary>
        public decimal SummaryTaxPST { get { return Summary.TaxPST; } }

        /// <summary>Total de la facture</summary>
        public decimal SummaryInvoiceTotal { get { return Summary.InvoiceTotal; } }

        /// <summary>Intérêts des paiements reçus</summary>
        public decimal SummaryInterest { get { return Summary.Interest; } }

        /// <summary>Paiements reçus</summary>
        public decimal SummaryPayment { get { return Summary.Payment; } }

        /// <summary>Indique si des montants sont présents</summary>
        public bool SummaryIsEmpty { get { return Summary.IsEmpty; } }
        #endregion

        #region Transaction
        internal RpAPJournalTransaction Transaction { get; set; }

        /// <summary>Identifiant transaction</summary>
        public int TransactionId { get { return Transaction.Id; } }

        /// <summary>Numéro transaction</summary>
        public string TransactionTransNumber { get { return Transaction.TransNumber; } }

        /// <summary>Date transaction</summary>
        public DateTime TransactionTransDate { get { return Transaction.TransDate; } }

        /// <summary>Type transaction</summary>
        public string TransactionTransType { get { return Transaction.TransType; } }

        /// <summary>Référence transaction</summary>
        public string TransactionReference { get { return Transaction.Reference; } }

        /// <summary>Description transaction</summary>
        public string TransactionDescription { get { return Transaction.Description; } }

        /// <summary>Indique si elle est annulée</summary>
        public bool TransactionIsCanceled { get { return Transaction.IsCanceled; } }
        #endregion

    }
}
