/*
 * Holds one matter's aging row: cached matter information, ten bucket amounts, a total, CAR and
 * credit-limit fields. The Matter-prefixed properties read through to RpMatterInfos and fall back
 * to 0, an empty string, null or an empty list when Matter is null. Because of these fallbacks,
 * rows built without a matter can still be grouped and sorted by the actor-level classes, which
 * read these properties and sum the amounts.
 */
using System;
using System.Collections.Generic;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Reporting
{
    /// <summary>
    /// Résumé de comptabilité âgée d'un dossier
    /// </summary>
    public class RpTecMatterAgingItem
    {
        /// <summary>
        /// Matter stays null here, so every pass-through property returns its fallback value.
        /// </summary>
        public RpTecMatterAgingItem()
        {
        }

        /// <summary>
        /// Matter information comes from RpMatterInfos.CreateWithCache. The amounts are left at
        /// zero for the caller to fill.
        /// </summary>
        public RpTecMatterAgingItem(Matter matter)
        {
            this.Matter = RpMatterInfos.CreateWithCache(matter);
        }

        public RpMatterInfos Matter { get; set; }

        /// <summary>
        /// The fallback to 0 has a side effect: rows with no Matter all share client id 0, so
        /// RpTecActorClientAgingItem groups them into a single client.
        /// </summary>
        public int MatterMatterId { get => this.Matter != null ? this.Matter.MatterId : 0; }

        /// <summary>
        /// The empty-string fallback sorts ahead of real numbers when rows are ordered by matter
        /// number.
        /// </summary>
        public string MatterMatterNumber { get => this.Matter != null ? this.Matter.MatterNumber : ""; }

        public DateTime? MatterOpenDate { get => this.Matter != null ? this.Matter.OpenDate : null; }

        public DateTime? MatterEndDate { get => this.Matter != null ? this.Matter.EndDate : null; }

        public int MatterClientId { get => this.Matter != null ? this.Matter.ClientId : 0; }

        public string MatterClientName { get => this.Matter != null ? this.Matter.ClientName : ""; }

        public string MatterClientNumber { get => this.Matter != null ? this.Matter.ClientNumber : ""; }

        public string MatterClientPhone { get => this.Matter != null ? this.Matter.ClientPhone : ""; }

        public int MatterERDId { get => this.Matter != null ? this.Matter.ERDId : 0; }

        public string MatterERDName { get => this.Matter != null ? this.Matter.ERDName : ""; }

        public int MatterERCId { get => this.Matter != null ? this.Matter.ERCId : 0; }

        public string MatterERCName { get => this.Matter != null ? this.Matter.ERCName : ""; }

        public string MatterMatterDescription { get => this.Matter != null ? this.Matter.MatterDescription : ""; }

        public string MatterMatterType { get => this.Matter != null ? this.Matter.MatterType : ""; }

        public string MatterPriceMode { get => this.Matter != null ? this.Matter.PriceMode : ""; }

        public int MatterPriceModeSystemId { get => this.Matter != null ? this.Matter.PriceModeSystemId : 0; }

        public decimal MatterFlatRateAmount { get => this.Matter != null ? this.Matter.FlatRateAmount : 0; }

        /// <summary>
        /// When Matter is null, each read returns a new empty list, so items added to the result
        /// are lost on the next read.
        /// </summary>
        public List<RpNoteRow> MatterNotes { get => this.Matter != null ? this.Matter.Notes : new List<RpNoteRow>(); }

        public string MatterMatterState { get => this.Matter != null ? this.Matter.MatterState : ""; }

        public int MatterInfoBureauId { get => this.Matter != null ? this.Matter.InfoBureauId : 0; }

        public string MatterInfoBureauIdentifiant { get => this.Matter != null ? this.Matter.InfoBureauIdentifiant : ""; }

        /// <summary>
        /// None of the buckets, AgingTotal or CAR are computed in this class; whoever builds the
        /// row sets them.
        /// </summary>
        public decimal Aging_0 { get; set; }

        public decimal Aging_1 { get; set; }

        public decimal Aging_2 { get; set; }

        public decimal Aging_3 { get; set; }

        public decimal Aging_4 { get; set; }

        public decimal Aging_5 { get; set; }

        public decimal Aging_6 { get; set; }

        public decimal Aging_7 { get; set; }

        public decimal Aging_8 { get; set; }

        public decimal Aging_9 { get; set; }

        public decimal AgingTotal { get; set; }

        /// <summary>
        /// Only the ten buckets are checked; AgingTotal, CAR and the credit fields play no part.
        /// </summary>
        public bool AgingIsEmpty { get => this.Aging_0.AmountIsZero() && this.Aging_1.AmountIsZero() && this.Aging_2.AmountIsZero() && this.Aging_3.AmountIsZero() && this.Aging_4.AmountIsZero() && this.Aging_5.AmountIsZero() && this.Aging_6.AmountIsZero() && this.Aging_7.AmountIsZero() && this.Aging_8.AmountIsZero() && this.Aging_9.AmountIsZero(); }

        public decimal CAR { get; set; }

        /// <summary>
        /// These three credit values are plain settable data, and nothing here derives them or
        /// checks them against each other.
        /// </summary>
        public bool HasCreditLimit { get; set; }

        public decimal CreditLimit { get; set; }

        public decimal CreditUsed { get; set; }
    }
}
