/*
 * Holds one matter's Tec figures for the fee and outlay reports. Matter data is fetched through
 * RpMatterInfos.CreateWithCache and exposed as flat Matter-prefixed properties, alongside a list
 * of detail rows and totals that the grouping classes sum per actor, client or price mode.
 */
using System.Collections.Generic;
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Benchmark;

namespace OBVATO.Reporting
{
    public class RpTecMatterDetails
    {
        public RpTecMatterDetails(Matter matter)
        {
            Matter = RpMatterInfos.CreateWithCache(matter);
            // Details starts empty. The Tec totals, CAR and credit fields are not derived from it
            // here, so they hold only what the caller assigns.
            Details = new List<RpTecDetail>();
        }

        /// <summary>
        /// Matter is public and settable here, and replacing it changes what every Matter-prefixed
        /// property returns.
        /// </summary>
        public RpMatterInfos Matter { get; set; }
        public int MatterMatterId => Matter.MatterId;
        public string MatterMatterNumber => Matter.MatterNumber;
        public System.DateTime? MatterOpenDate => Matter.OpenDate;
        public System.DateTime? MatterEndDate => Matter.EndDate;
        public int MatterClientId => Matter.ClientId;
        public string MatterClientName => Matter.ClientName;
        public string MatterClientNumber => Matter.ClientNumber;
        public string MatterClientPhone => Matter.ClientPhone;
        public int MatterERDId => Matter.ERDId;
        public string MatterERDName => Matter.ERDName;
        public int MatterERCId => Matter.ERCId;
        public string MatterERCName => Matter.ERCName;
        public string MatterMatterDescription => Matter.MatterDescription;
        public string MatterMatterType => Matter.MatterType;
        public string MatterPriceMode => Matter.PriceMode;
        public int MatterPriceModeSystemId => Matter.PriceModeSystemId;
        public decimal MatterFlatRateAmount => Matter.FlatRateAmount;
        public System.Collections.Generic.List<RpNoteRow> MatterNotes => Matter.Notes;
        public string MatterMatterState => Matter.MatterState;
        public int MatterInfoBureauId => Matter.InfoBureauId;
        public string MatterInfoBureauIdentifiant => Matter.InfoBureauIdentifiant;


        public List<RpTecDetail> Details { get; set; }
        public decimal TecFee { get; set; }
        public decimal TecFeeJur { get; set; }
        public decimal TecOutlay { get; set; }
        public decimal TecOutlayJur { get; set; }
        /// <summary>
        /// TecTotal is stored on its own, not computed from the four parts, so the caller keeps it
        /// consistent with them.
        /// </summary>
        public decimal TecTotal { get; set; }
        public decimal CAR { get; set; }
        public bool HasCreditLimit { get; set; }
        public decimal CreditLimit { get; set; }
        public decimal CreditUsed { get; set; }
    }
}
