/*
 * Copies the receipt data attached to a sub-ledger transaction into flat fields for a printable
 * receipt that can carry a logo. When the transaction has no receipt, every field keeps its
 * default value. The matter and the office shown on the receipt both come from the transaction's
 * matter, while the number, kind, reason, people, date, comments and amount come from the receipt
 * itself.
 */
using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.MetaData;
using OBVATO.Utilities.Extensions;
using Newtonsoft.Json;
using System.Runtime.Serialization;
using OBVATO.Core;

namespace OBVATO.Reporting
{
    public class RpReceipt : IReportWithLogo
    {
        public RpReceipt(SubLedgerTransaction data)
        {
            LoadData(data);
        }

        public string Number { get; set; }
        public RpMatterInfos Matter { get; set; }
        public string ReceiptKind { get; set; }
        public string ReceiptWhy { get; set; }
        public string EmittedBy { get; set; }
        public string ReceiptTo { get; set; }
        public DateTime ReceiptDate { get; set; }
        public RpActorItem Office { get; set; }
        public string Comments { get; set; }
        public decimal Amount { get; set; }
        public bool IsCheck { get; set; }
        public bool IsCash { get; set; }
        public string TransactionMode { get; set; }

        #region IReportWithLogo

        /// <summary>
        /// Logo and HasLogo are not filled by this class; the attributes keep the raw image bytes
        /// out of both data-contract and JSON serialization.
        /// </summary>
        [IgnoreDataMember, JsonIgnore]
        public byte[] Logo { get; set; }

        [IgnoreDataMember, JsonIgnore]
        public bool HasLogo { get; set; }

        #endregion
        private void LoadData(SubLedgerTransaction data)
        {
            var info = data.Receipt;
            if (info != null)
            {
                Number = info.Number;
                // Both the matter block and the office come from the transaction's matter; the
                // office is built from the matter's InfoBureauRef.
                Matter = new RpMatterInfos(data.MatterRef);
                ReceiptKind = info.Kind;
                ReceiptWhy = info.Reason;
                EmittedBy = info.EmittedBy;
                ReceiptTo = info.ReceiptTo;
                ReceiptDate = info.Date;
                Office = new RpActorItem(data.MatterRef.InfoBureauRef, false);
                Comments = info.Comments;
                Amount = info.Amount;
                // The stored integer mode is cast back to SubLedgerTransactionMode so the report
                // shows the enum's description rather than a number.
                var type = (SubLedgerTransactionMode)info.TransactionMode;
                TransactionMode = type.GetEnumDescription();
            }
        }
    }
}
