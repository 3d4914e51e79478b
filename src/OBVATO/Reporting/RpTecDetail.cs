/*
 * Turns one activity into a single dated amount, classed as fee or outlay and as juridic or not,
 * with flags for which taxes apply.
 */
using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.BusinessTools.Ledger;
using System.Linq;

namespace OBVATO.Reporting
{
    public class RpTecDetail
    {
        public RpTecDetail(Activity data)
        {
            Date = data.StartTime;
            // A missing amount counts as zero.
            Total = data.Amount.GetValueOrDefault();

            // Without a definition, IsFee and IsJuridic both stay false, so the whole Total lands
            // in TecOutlay.
            if (data.Definition != null)
            {
                IsFee = !data.Definition.IsOutlay;
                IsJuridic = !data.Definition.IsLegalFees;

                if (data.Definition.IsTaxable)
                {
                    var matter = data.Matter;
                    var taxDivision = BTTax.GetTaxDivision(data.Context, matter);
                    var taxGrp = BTTax.GetTaxGroup(data.Definition.TaxGroupType, taxDivision, data.Context);

                    if (taxGrp != null && taxGrp.Type.SystemId != Classes.TaxGroupTypeId.NoTax)
                    {
                        // Both flags can be true when the group mixes a GST or HST tax with
                        // another tax.
                        Gst = taxGrp.Taxes.Any(x => BTTax.IsGSTOrHST(x.Tax.SystemId));
                        Pst = taxGrp.Taxes.Any(x => !BTTax.IsGSTOrHST(x.Tax.SystemId));
                    }
                }
            }
        }

        public System.DateTime Date { get; set; }
        public bool Gst { get; set; }
        public bool Pst { get; set; }
        public decimal Total { get; set; }
        public bool IsFee { get; set; }
        public bool IsJuridic { get; set; }
        /// <summary>
        /// Exactly one of these four returns Total and the other three return zero.
        /// </summary>
        public decimal TecFee => IsFee && !IsJuridic ? Total : decimal.Zero;
        public decimal TecFeeJur => IsFee && IsJuridic ? Total : decimal.Zero;
        public decimal TecOutlay => !IsFee && !IsJuridic ? Total : decimal.Zero;
        public decimal TecOutlayJur => !IsFee && IsJuridic ? Total : decimal.Zero;
    }
}
