/*
 * Builds one report row for a cash movement, from either a client transaction or a trust
 * transaction, and flattens matter, amount, receipt, deposit and bank account data into plain
 * properties. Each constructor fills one pair of amount fields, sets IsTrust, and sets IsReceived
 * for anything that is not a withdrawal. Matter details come from a cached RpMatterInfos object
 * and are exposed through read-only pass-through properties. The combined totals add the client
 * and trust fields, so a row reports whichever pair its constructor filled.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Reporting
{
    /// <summary>
    /// Versements enfiducie et comptes bancaires
    /// </summary>
    public class RpARCashTrans
    {
        /// <summary>
        /// Client-side row: IsTrust is false and only TransReceivedAmount or TransWithdrawAmount is
        /// filled, never the Trust amount fields.
        /// </summary>
        public RpARCashTrans(ClientTransaction trans)
        {
            this.Matter = RpMatterInfos.CreateWithCache(trans.MatterId, trans.Context);

            this.IsTrust = false;

            this.TransId = trans.Id;
            this.TransDate = trans.TransDate.GetValueOrDefault();
            this.TransNumber = trans.Reference;

            // Only TrustWithdraw counts as a withdrawal and every other type is treated as a
            // receipt. Math.Abs drops the sign, so the direction is carried by which field is set;
            // for example, a total of -250 is stored as TransWithdrawAmount 250.
            if (trans.TransType == SubLedgerTransactionType.TrustWithdraw)
            {
                this.TransWithdrawAmount = Math.Abs(trans.TotalPayAmount);
            }
            else
            {
                this.TransReceivedAmount = Math.Abs(trans.TotalPayAmount);
                this.IsReceived = true;
            }

            if (trans.Receipt != null) this.ReceiptNumber = trans.Receipt.Number;

            if (trans.Deposit != null)
            {
                this.DepositId = trans.Deposit.Id;
                this.DepositDate = trans.Deposit.TransDate.GetValueOrDefault();
                this.DepositNumber = trans.Deposit.Number;

                // The bank account shown is the one on the deposit's posting with the lowest Id. A
                // deposit without postings leaves AccountNumber and AccountName null.
                var first = trans.Deposit.Postings.OrderBy(x => x.Id).FirstOrDefault();
                if (first != null)
                {
                    this.AccountNumber = first.AccountRef.Number;
                    this.AccountName = first.AccountRef.Name.Value.ToString();
                }
            }
        }

        /// <summary>
        /// Trust-side row: IsTrust is true and only the Trust amount fields are filled. A
        /// withdrawal takes TotalPayAmount, while a receipt takes TotalTransAmount.
        /// </summary>
        public RpARCashTrans(TrustTransaction trans)
        {
            this.Matter = RpMatterInfos.CreateWithCache(trans.MatterId, trans.Context);

            this.IsTrust = true;
            this.TransId = trans.Id;
            this.TransDate = trans.TransDate.GetValueOrDefault();
            this.TransNumber = trans.Reference;

            if (trans.TransType == SubLedgerTransactionType.TrustMainWithdraw)
            {
                this.TrustWithdrawAmount = Math.Abs(trans.TotalPayAmount);
            }
            else
            {
                this.TrustReceivedAmount = Math.Abs(trans.TotalTransAmount);
                this.IsReceived = true;
            }

            if (trans.MainAccountRef != null)
            {
                this.AccountNumber = trans.MainAccountRef.Number;
                this.AccountName = trans.MainAccountRef.Name.Value.ToString();
            }

            // Receipt and deposit data come from the main transaction when MainTransactionId is
            // non-zero, otherwise from this transaction itself. If the loaded object is not a
            // TrustTransaction, main is null and those fields stay empty.
            TrustTransaction main = trans;
            if (trans.MainTransactionId != 0)
            {
                main = Singleton<SubLedgerTransactionCreator>.Instance.Create(trans.MainTransactionId, trans.Context) as TrustTransaction;
            }

            if (main != null)
            {
                if (main.Receipt != null) this.ReceiptNumber = main.Receipt.Number;

                // A DepositId of zero or less means no deposit, which leaves DepositId at 0 and
                // DepositDate null.
                if (main.DepositId > 0)
                {
                    this.DepositId = main.Deposit.Id;
                    this.DepositDate = main.Deposit.TransDate.GetValueOrDefault();
                    this.DepositNumber = main.Deposit.Number;
                }
            }
        }

        /// <summary>
        /// Cached matter data behind every Matter* property below; each getter reads it without a
        /// null check.
        /// </summary>
        internal RpMatterInfos Matter { get; set; }
        public int MatterMatterId { get { return this.Matter.MatterId; } }
        public string MatterMatterNumber { get { return this.Matter.MatterNumber; } }
        public DateTime? MatterOpenDate { get { return this.Matter.OpenDate; } }
        public DateTime? MatterEndDate { get { return this.Matter.EndDate; } }
        public int MatterClientId { get { return this.Matter.ClientId; } }
        public string MatterClientName { get { return this.Matter.ClientName; } }
        public string MatterClientNumber { get { return this.Matter.ClientNumber; } }
        public string MatterClientPhone { get { return this.Matter.ClientPhone; } }
        public int MatterERDId { get { return this.Matter.ERDId; } }
        public string MatterERDName { get { return this.Matter.ERDName; } }
        public int MatterERCId { get { return this.Matter.ERCId; } }
        public string MatterERCName { get { return this.Matter.ERCName; } }
        public string MatterMatterDescription { get { return this.Matter.MatterDescription; } }
        public string MatterMatterType { get { return this.Matter.MatterType; } }
        public string MatterPriceMode { get { return this.Matter.PriceMode; } }
        public int MatterPriceModeSystemId { get { return this.Matter.PriceModeSystemId; } }
        public decimal MatterFlatRateAmount { get { return this.Matter.FlatRateAmount; } }
        public List<RpNoteRow> MatterNotes { get { return this.Matter.Notes; } }
        public string MatterMatterState { get { return this.Matter.MatterState; } }
        public int MatterInfoBureauId { get { return this.Matter.InfoBureauId; } }
        public string MatterInfoBureauIdentifiant { get { return this.Matter.InfoBureauIdentifiant; } }

        public bool IsTrust { get; set; }

        public bool IsReceived { get; set; }

        public int TransId { get; set; }

        public DateTime TransDate { get; set; }

        public string TransNumber { get; set; }

        /// <summary>
        /// Each constructor fills only the client pair or only the trust pair, so this equals
        /// whichever received amount was set; for example, a trust receipt gives 0 + 400 = 400.
        /// </summary>
        public decimal TotalReceivedAmount { get { return this.TransReceivedAmount + this.TrustReceivedAmount; } }

        public decimal TotalWithdrawAmount { get { return this.TransWithdrawAmount + this.TrustWithdrawAmount; } }

        public decimal TransReceivedAmount { get; set; }

        public decimal TransWithdrawAmount { get; set; }

        public decimal TrustReceivedAmount { get; set; }

        public decimal TrustWithdrawAmount { get; set; }

        public int DepositId { get; set; }

        public DateTime? DepositDate { get; set; }

        public string DepositNumber { get; set; }

        public string AccountNumber { get; set; }

        public string AccountName { get; set; }

        public string ReceiptNumber { get; set; }
    }
}
