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
    /// A journal line for one supplier transaction: the matter fields from the cache, plus the
    /// amount split.
    /// </summary>
    public class RpAPJournal
    {
        public RpAPJournal(SupplierTransaction trans)
        {
            // Matter details are shared through the cache per matter and context, so many
            // transactions on one matter load them only once.
            Matter = RpMatterInfos.CreateWithCache(trans.MatterId, trans.Context);
            Summary = new RpAPJournalSummary(trans);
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
    }
}
