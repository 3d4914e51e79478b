/*
 * Supplies report rows for a GL transaction tied to a supplier-side sub-ledger transaction. The
 * main class extends the GL transaction row with a formatted label, payment and purchase flags,
 * check and mode data, the documents a payment or refund was applied to, and the activities linked
 * to the sub-ledger transaction. The two smaller classes each copy one applied detail or one
 * activity into flat report properties.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Extensions;
using OBVATO.Reporting.Resources;
using OBVATO.Core.Filter;

namespace  OBVATO.Reporting
{
    public class RpGLTransactionApplied : RpGLTransaction
    {

        #region Constructor / Destructor / Initialization
        /// <summary>
        /// With a null trans only SrcAppiedTo is set, to an empty list; the label, mode, check
        /// number, flags and Activities keep their defaults.
        /// </summary>
        public RpGLTransactionApplied(GLTransaction data, SubLedgerTransaction trans)
            : base(data)
        {
            SrcAppiedTo = new List<RpTransApplied>();
            // Only payments and refunds contribute applied details here; each becomes one row
            // describing the transaction it was applied to.
            if (trans != null && (trans.TransType == SubLedgerTransactionType.SupplierPayment || trans.TransType == SubLedgerTransactionType.SupplierRefund))
            {
                SrcAppiedTo.AddRange(trans.AppliedDetails.Select(x => new RpTransApplied(x)));
            }

            if (trans != null)
            {
                TransLabel = JCReportingStrings.SupplierPaymentMatter;

                // Purchases and credits count as fully paid when their payment and transaction
                // totals match in size regardless of sign, e.g. 250 against -250. Refunds and
                // every type outside the four named ones are always flagged as payments, and those
                // other types keep the generic supplier payment label.
                if (trans.TransType == SubLedgerTransactionType.SupplierPurchase)
                {
                    IsPurchase = true;
                    if (Math.Abs(trans.TotalPayAmount) == Math.Abs(trans.TotalTransAmount))
                    {
                        TransLabel = JCReportingStrings.SupplierPurchasePaymentMatter;
                        IsPmnt = true;
                    }
                    else
                        TransLabel = JCReportingStrings.SupplierPurchaseMatter;
                }
                else if (trans.TransType == SubLedgerTransactionType.SupplierCredit)
                {
                    IsPurchase = true;
                    if (Math.Abs(trans.TotalPayAmount) == Math.Abs(trans.TotalTransAmount))
                    {
                        TransLabel = JCReportingStrings.SupplierCreditRefundMatter;
                        IsPmnt = true;
                    }
                    else
                        TransLabel = JCReportingStrings.SupplierCreditMatter;
                }
                else if (trans.TransType == SubLedgerTransactionType.SupplierRefund)
                {
                    TransLabel = JCReportingStrings.SupplierRefundMatter;
                    IsPmnt = true;
                }
                else
                    IsPmnt = true;

                // Every label variant is formatted with the matter number as its argument.
                TransLabel = string.Format(TransLabel, trans.MatterRef.Number);
                TransMode = trans.TransModeString;
                if (trans.Check != null)
                    CheckNumber = trans.Check.Number;


                // Activities are matched by a SrcTransId equal to the sub-ledger transaction's id,
                // not the GL transaction's.
                ActivityCollection links = new ActivityCollection(data.Context);
                Criteria critLinks = new Criteria();
                critLinks.Add(new Criterion(EventEntity.Activity,
                    ActivityAttributes.SrcTransId, trans.Id, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
                links.Load(critLinks);

                Activities = links.Select(x => new RpTransActivity(x)).ToList();
            }
        }

        #endregion Constructor / Destructor / Initialization

        #region Properties

        public List<RpTransApplied> SrcAppiedTo { get; set; }
        public List<RpTransActivity> Activities { get; set; }

        public string CheckNumber { get; set; }
        public string TransLabel { get; set; }
        public string TransMode { get; set; }

        public bool IsPmnt { get; set; }
        public bool IsPurchase { get; set; }

        #endregion
    }

    public class RpTransApplied
    {
        #region Constructor / Destructor / Initialization
        public RpTransApplied(AppliedDetail applied)
        {
            Id = applied.AppliedToRef.Id;
            TransNumber = applied.AppliedToRef.Number;
            // A missing date becomes DateTime.MinValue.
            TransDate = applied.AppliedToRef.TransDate.GetValueOrDefault();
            TransType = applied.AppliedToRef.TransType.GetEnumDescription();
            AppliedAmount = applied.Amount;
            // TransAmount adds the target transaction's payment total to its transaction total.
            TransAmount = applied.AppliedToRef.TotalTransAmount + applied.AppliedToRef.TotalPayAmount;
            // Reference and GLNumber stay null when the target has no GL transaction.
            if (applied.AppliedToRef.GLTransactionRef != null)
            {
                Reference = applied.AppliedToRef.GLTransactionRef.Reference;
                GLNumber = applied.AppliedToRef.GLTransactionRef.Number;
            }
        }

        #endregion Constructor / Destructor / Initialization

        #region Properties

        public int Id { get; set; }

        public string TransNumber { get; set; }

        public DateTime TransDate { get; set; }

        public string TransType { get; set; }

        public string Reference { get; set; }

        public string GLNumber { get; set; }

        public decimal AppliedAmount { get; set; }

        public decimal TransAmount { get; set; }

        #endregion
    }

    public class RpTransActivity
    {

        #region Constructor / Destructor / Initialization
        public RpTransActivity(Activity activity)
        {
            Id = activity.Id;
            // Matter data here is fetched through the cache with only the activity's context,
            // unlike the trust detail rows.
            Matter = RpMatterInfos.CreateWithCache(activity.MatterId, activity.Context);
            DefCode = activity.Definition.Code;
            Amount = activity.Amount.GetValueOrDefault();
        }

        #endregion Constructor / Destructor / Initialization

        #region Properties
        public int Id { get; set; }
        /// <summary>
        /// Internal, so outside the assembly the matter is reached only through the forwarding
        /// properties below, which read it on each access.
        /// </summary>
        internal RpMatterInfos Matter { get; set; }
        public int MatterMatterId
        {
            get { return Matter.MatterId; }
        }

        public string MatterMatterNumber
        {
            get { return Matter.MatterNumber; }
        }

        public int MatterClientId
        {
            get { return Matter.ClientId; }
        }

        public string MatterClientName
        {
            get { return Matter.ClientName; }
        }

        public string MatterClientNumber
        {
            get { return Matter.ClientNumber; }
        }

        public string MatterMatterDescription
        {
            get { return Matter.MatterDescription; }
        }
        public string DefCode { get; set; }
        public decimal Amount { get; set; }

        #endregion
    }
}
