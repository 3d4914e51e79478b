/*
 * Summarises a batch of matter details that share one price mode. The constructor takes the price
 * mode and its system id from the first element, sums the fee, outlay, total and CAR amounts
 * across the batch, and keeps the matters sorted by matter number.
 */
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Reporting
{
    /// <summary>
    /// Résumé d'un lot de dossiers facturés au même tarif par type de tarif
    /// </summary>
    public class RpTecPriceModeMatterDetails
    {
        public RpTecPriceModeMatterDetails()
        {
        }

        /// <summary>
        /// The input must not be empty, because First throws InvalidOperationException. The price
        /// mode is read only from the first element, so the caller must pass a batch that shares
        /// one price mode. Each Sum enumerates the input again. The matter numbers are sorted as
        /// strings, so "10" comes before "9".
        /// </summary>
        public RpTecPriceModeMatterDetails(IEnumerable<RpTecMatterDetails> amounts)
        {
            var first_amount = amounts.First();
            PriceMode = first_amount.MatterPriceMode;
            PriceModeSystemId = first_amount.MatterPriceModeSystemId;
            TecFee = amounts.Sum(x => x.TecFee);
            TecFeeJur = amounts.Sum(x => x.TecFeeJur);
            TecOutlay = amounts.Sum(x => x.TecOutlay);
            TecOutlayJur = amounts.Sum(x => x.TecOutlayJur);
            TecTotal = amounts.Sum(x => x.TecTotal);
            CAR = amounts.Sum(x => x.CAR);
            Matters = amounts.OrderBy(x => x.MatterMatterNumber).ToList();
        }

        public string PriceMode { get; set; }

        public int PriceModeSystemId { get; set; }

        public decimal TecFee { get; set; }

        public decimal TecFeeJur { get; set; }

        public decimal TecOutlay { get; set; }

        public decimal TecOutlayJur { get; set; }

        public decimal TecTotal { get; set; }

        public decimal CAR { get; set; }

        public List<RpTecMatterDetails> Matters { get; set; }
    }
}
