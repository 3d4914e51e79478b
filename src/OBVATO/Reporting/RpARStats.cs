/*
 * Builds one report row from a client transaction and one of its distributions, copying plain
 * numbers and resolving the matter and actor through cached report objects. Matter and actor data
 * are exposed as flattened read-only properties that the report binds to directly.
 */
using System;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Reporting
{
    /// <summary>
    /// One row of the receivables statistics: a client transaction of a matter and the share of it that
    /// its distribution gives to one actor (billed hours, their amount, the adjustment and the total).
    /// </summary>
    public class RpARStats
    {
        public RpARStats(ClientTransaction transaction, SubLedgerDistribution distribution)
        {
            // Both lookups use the transaction's context, so the distribution's actor is read in
            // the same context as the transaction.
            Matter = RpMatterInfos.CreateWithCache(transaction.MatterId, transaction.Context);
            Actor = RpActor.CreateWithCache(distribution.ActorId, transaction.Context);

            TransactionId = transaction.Id;
            TransactionNumber = transaction.Number;
            TransactionDate = transaction.TransDate;
            TransactionType = transaction.TransType.GetEnumDescription();
            // The whole transaction total, repeated on every row of that transaction; summing it
            // over the rows of two actors counts it twice, while TotalMnt holds each actor's
            // share.
            TransactionAmount = transaction.TotalTransAmount;

            BilledHour = distribution.BilledHour;
            BilledHourMnt = distribution.BilledHourMnt;
            BilledAjustementMnt = distribution.BilledAjustementMnt;
            TotalMnt = distribution.TotalMnt;
        }

        internal RpMatterInfos Matter { get; set; }
        /// <summary>
        /// These read Matter without a null check, so they depend on CreateWithCache returning an
        /// object.
        /// </summary>
        public int MatterMatterId => Matter.MatterId;
        public string MatterMatterNumber => Matter.MatterNumber;
        public string MatterMatterDescription => Matter.MatterDescription;
        public string MatterClientName => Matter.ClientName;
        public string MatterERDName => Matter.ERDName;
        public string MatterERCName => Matter.ERCName;

        internal RpActor Actor { get; set; }
        /// <summary>
        /// A null Actor yields id 0 and empty strings instead of an exception.
        /// </summary>
        public int ActorId => Actor != null ? Actor.Id : 0;
        public string ActorFullName => Actor != null ? Actor.FullName : string.Empty;
        public string ActorInitial => Actor != null ? Actor.Initial : string.Empty;

        public int TransactionId { get; set; }
        public string TransactionNumber { get; set; }
        public DateTime? TransactionDate { get; set; }
        public string TransactionType { get; set; }
        public decimal TransactionAmount { get; set; }

        public decimal BilledHour { get; set; }
        public decimal BilledHourMnt { get; set; }
        public decimal BilledAjustementMnt { get; set; }
        public decimal TotalMnt { get; set; }
    }
}
