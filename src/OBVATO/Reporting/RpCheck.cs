using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.MetaData;

namespace OBVATO.Reporting
{
    /// <summary>
    /// One cheque to print, from a sub-ledger transaction and the cheque information it carries (number,
    /// payee, date, amount). A transaction without cheque information prints its own number, date and
    /// paid amount, payable to the transaction's actor.
    /// </summary>
    public class RpCheck
    {
        public RpCheck(SubLedgerTransaction transaction)
        {
            if (transaction == null)
                return;

            TransactionId = transaction.Id;
            Reference = transaction.Reference;
            Description = transaction.Description;
            Matter = new RpMatterInfos(transaction.MatterRef);

            CheckInfo check = transaction.Check;
            if (check != null)
            {
                Number = check.Number;
                Date = check.Date;
                Amount = Math.Abs(check.Amount);
                Comments = check.Comments;
                PayTo = check.EmittedToName;
                PayToAddress = check.Address;
                if (check.EmittedToId > 0)
                    SetPayee(new RpActorItem(check.EmittedToId, transaction.Context));
            }
            else
            {
                Number = transaction.Number;
                Date = transaction.TransDate;
                Amount = Math.Abs(transaction.TotalPayAmount);
                if (transaction.ActorId > 0)
                    SetPayee(new RpActorItem(transaction.ActorId.Value, transaction.Context));
            }
        }

        /// <summary>
        /// The payee's name and address fill what the cheque information leaves empty.
        /// </summary>
        private void SetPayee(RpActorItem payee)
        {
            if (string.IsNullOrEmpty(PayTo))
                PayTo = payee.FullName;
            if (string.IsNullOrEmpty(PayToAddress))
                PayToAddress = payee.FirstAddress;
        }

        public int TransactionId { get; set; }
        public string Number { get; set; }
        public DateTime? Date { get; set; }
        public decimal Amount { get; set; }
        public string PayTo { get; set; }
        public string PayToAddress { get; set; }
        public string Reference { get; set; }
        public string Description { get; set; }
        public string Comments { get; set; }
        public RpMatterInfos Matter { get; set; }
    }

    /// <summary>
    /// A cheque drawn on the trust account: the cheque of the trust transaction with the part of it that
    /// pays fees and the part that is a settlement.
    /// </summary>
    public class RpCheckTrust : RpCheck
    {
        public RpCheckTrust(TrustTransaction transaction) : base(transaction)
        {
            if (transaction == null)
                return;

            MntFee = transaction.MntFee;
            MntSettlement = transaction.MntSettlement;
        }

        public decimal MntFee { get; set; }
        public decimal MntSettlement { get; set; }
    }
}
