using System;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Reporting
{
    /// <summary>
    /// An amount applied from or to an invoice (a payment, a credit or a trust withdrawal
    /// applied to it): the other transaction (number, date, kind) and the amount, split in
    /// fees, outlays and taxes.
    /// </summary>
    public class RpInvoiceAppliedDetail
    {
        public RpInvoiceAppliedDetail(AppliedDetail detail)
        {
            if (detail == null)
                return;

            Id = detail.Id;
            Amount = detail.Amount;
            FeeAmount = detail.FeeAmount;
            OutlayAmount = detail.OutlayAmount;
            Tax1Amount = detail.Tax1Amount;
            Tax2Amount = detail.Tax2Amount;

            SubLedgerTransaction other = detail.AppliedToId != 0 ? detail.AppliedToRef : null;
            if (other != null)
            {
                TransId = other.Id;
                TransNumber = other.Number;
                TransDate = other.TransDate ?? detail.SourceTransDate;
                TransType = other.TransType.GetEnumDescription();
                Reference = other.Reference;
            }
            else
            {
                TransDate = detail.SourceTransDate;
            }
        }

        public int Id { get; set; }
        public int TransId { get; set; }
        public string TransNumber { get; set; }
        public DateTime? TransDate { get; set; }
        public string TransType { get; set; }
        public string Reference { get; set; }
        public decimal Amount { get; set; }
        public decimal FeeAmount { get; set; }
        public decimal OutlayAmount { get; set; }
        public decimal Tax1Amount { get; set; }
        public decimal Tax2Amount { get; set; }
    }
}
