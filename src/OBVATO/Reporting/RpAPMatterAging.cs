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
    /// Intervals carries the labels for the aging buckets, which the report pairs with Aging_0
    /// through Aging_9 on each item.
    /// </summary>
    public class RpAPMatterAging
    {
        public List<RpAPMatterAgingItem> AgingItems { get; set; }
        public List<string> Intervals { get; set; }
    }
    public class RpAPMatterAgingItem
    {
        /// <summary>
        /// The matter details are built directly here and are not read through the cache.
        /// </summary>
        public RpAPMatterAgingItem(Matter matter)
        {
            Matter = new RpMatterInfos(matter);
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

        /// <summary>
        /// Interval Dernière date de combien de jour aujourd'hui
        /// </summary>
        public decimal Aging_0 { get; set; }

        /// <summary>
        /// Interval Dernière date de combien de jour aujourd'hui
        /// </summary>
        public decimal Aging_1 { get; set; }

        /// <summary>
        /// Interval Dernière date de combien de jour aujourd'hui
        /// </summary>
        public decimal Aging_2 { get; set; }

        /// <summary>
        /// Interval Dernière date de combien de jour aujourd'hui
        /// </summary>
        public decimal Aging_3 { get; set; }

        /// <summary>
        /// Interval Dernière date de combien de jour aujourd'hui
        /// </summary>
        public decimal Aging_4 { get; set; }

        /// <summary>
        /// Interval Dernière date de combien de jour aujourd'hui
        /// </summary>
        public decimal Aging_5 { get; set; }

        /// <summary>
        /// Interval Dernière date de combien de jour aujourd'hui
        /// </summary>
        public decimal Aging_6 { get; set; }

        /// <summary>
        /// Interval Dernière date de combien de jour aujourd'hui
        /// </summary>
        public decimal Aging_7 { get; set; }

        /// <summary>
        /// Interval Dernière date de combien de jour aujourd'hui
        /// </summary>
        public decimal Aging_8 { get; set; }

        /// <summary>
        /// Interval Dernière date de combien de jour aujourd'hui
        /// </summary>
        public decimal Aging_9 { get; set; }

        /// <summary>Total</summary>
        public decimal AgingTotal { get; set; }

        /// <summary>
        /// True when all ten buckets are zero. AgingTotal is not checked, so it can differ from the
        /// buckets without changing this result.
        /// </summary>
        public bool AgingIsEmpty { get {
                return this.Aging_0.AmountIsZero() &&
                       this.Aging_1.AmountIsZero() &&
                       this.Aging_2.AmountIsZero() &&
                       this.Aging_3.AmountIsZero() &&
                       this.Aging_4.AmountIsZero() &&
                       this.Aging_5.AmountIsZero() &&
                       this.Aging_6.AmountIsZero() &&
                       this.Aging_7.AmountIsZero() &&
                       this.Aging_8.AmountIsZero() &&
                       this.Aging_9.AmountIsZero();
            } }

        /// <summary>Date du dernier paiement du compte client</summary>
        public DateTime? LastPay { get; set; }

        /// <summary>Date de la dernière facture</summary>
        public DateTime? LastInvoice { get; set; }
    }
}
