/*
 * Ledger schema step after LedgerSchema_1_24 that adds payor records to existing sub-ledger
 * transactions of six types. Ids are fetched, grouped by Partition(1000) and loaded one group at a
 * time. Each transaction that is not canceled and has a nonzero total gets amounts per actor from
 * the payers in its JSON report data; otherwise the matter's client takes the whole total. These
 * amounts become transaction payors and are then spread, in proportion, over the applied details
 * pointing to or from the transaction. The first non-Ok save status ends the run.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using static OBVATO.Core.Filter.Criterion;


namespace OBVATO.Core.DataObjects
{
    public sealed class LedgerSchema_1_25 : Schema
    {
        public LedgerSchema_1_25()
            : base("ledger")
        {
            AddParent("LedgerSchema_1_24");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        { return new DALedgerSchema_1_25(storage); }

        protected override Status Migrate(DbStorage storage, IJCProgress progress)
        {
            // If no transaction gets processed, this base status is what the method returns;
            // otherwise later saves replace it.
            Status ret = base.Migrate(storage, progress);

            var context = new Context();
            context.Storage = storage;
            context.CurrentUserCode = "jcupdate";
            context.Mode = ContextMode.Migration;
            
            var txTypes = new[] {SubLedgerTransactionType.Invoice
                                ,SubLedgerTransactionType.InvoiceAccounting
                                ,SubLedgerTransactionType.ProvisionalInvoice
                                ,SubLedgerTransactionType.Credit
                                ,SubLedgerTransactionType.CreditAccounting
                                ,SubLedgerTransactionType.Interest
                                };

            var subLedgerTransactionCollection = new SubLedgerTransactionCollection(context);

            // Only ids are read first; each group from Partition(1000) is then loaded by id with
            // an IN criterion.
            foreach (var ids in subLedgerTransactionCollection.GetIds(
                                            criteria: new Criterion(LedgerEntity.SubLedgerTransaction, 
                                                                 SubLedgerTransactionAttributes.TransType,
                                                                 txTypes, Operators.In)).Partition(1000))
            {
                var subLedgerTransactions = new SubLedgerTransactionCollection(context);
                subLedgerTransactions.Load(new Criterion(LedgerEntity.SubLedgerTransaction, 
                                                         StandardAttributes.Id, ids.ToArray(), Operators.In));

                foreach (var tx in subLedgerTransactions.Where(x => !x.IsCanceled && x.TotalTransAmount.AmountIsNotZero()))
                {
                    // Actor id to that actor's share; filled once, then worn down as each applied
                    // detail takes its part.
                    var clientAmountsByActorId = new Dictionary<int, decimal>();
 
                    var invoiceData = tx.Invoice;
                    if (invoiceData != null && !string.IsNullOrEmpty(invoiceData.ReportData))
                    {
                        var reportInfos = JsonConvert.DeserializeObject<Schema_RpClientInvoice>(invoiceData.ReportData);
                        // Report payers count only when Options is missing or IsSolidarityPayers
                        // is false; otherwise the matter client fallback below is used.
                        if (reportInfos != null && reportInfos.Payers != null && (reportInfos.Options == null || !reportInfos.Options.IsSolidarityPayers))
                        {
                            foreach (var payer in reportInfos.Payers)
                            {
                                // Payers whose actor cannot be created are dropped, and a repeated
                                // actor id overwrites the earlier amount instead of adding to it.
                                var actor = Singleton<ActorCachedCreator>.Instance.Create(payer.Actor.Id, context);
                                if (actor != null)
                                {
                                    clientAmountsByActorId[actor.Id] = payer.Amount;
                                }
                            }
                        }
                    }

                    // With no usable payer, the matter's client, if found, takes the full
                    // transaction total; with no client, nothing is added to Payors.
                    if (clientAmountsByActorId.Count == 0)
                    {
                        // determined the payor from matter when no info is found from report
                        var payerIntervenor = BTIntervenor.GetClient(tx.MatterRef);
                        if (payerIntervenor != null)
                        { clientAmountsByActorId[payerIntervenor.ActorId] = tx.TotalTransAmount; }
                    }

                    foreach (var pair in clientAmountsByActorId)
                    {
                        var payor = new SubLedgerTransactionPayor(context);
                        payor.ActorId = pair.Key;
                        payor.TransactionId = tx.Id;
                        payor.Amount = pair.Value;
                        tx.Payors.Add(payor);
                    }

                    // A failed payor save skips the applied details for this transaction and is
                    // returned below.
                    ret = tx.Payors.Save();
                    if (ret == Status.Ok)
                    {
                        var appliedDetails = new AppliedDetailCollection(context);
                        appliedDetails.Load(new Criteria()
                                        .Add(new Criterion(LedgerEntity.AppliedDetail, AppliedDetailAttributes.AppliedToId, tx.Id))
                                        .Add(new Criterion(LedgerEntity.AppliedDetail, AppliedDetailAttributes.SourceId, tx.Id), Criteria.LogicalOperartors.Or));

                        foreach (var ad in appliedDetails)
                        {
                            // Recomputed for each detail because every pass lowers the remaining
                            // shares; a zero total leaves the detail without payors and unsaved.
                            var totalAmount = clientAmountsByActorId.Sum(x => Math.Abs(x.Value));
                            if (!totalAmount.AmountIsZero())
                            {
                                // Example: shares 60 and 40 give a total of 100. A detail of 50
                                // has ratio 0.5, so it gets payors of 30 and 20, leaving 30 and
                                // 20. A next detail of 50 then has ratio 1 and takes 30 and 20,
                                // leaving 0 and 0.
                                var ratio = Math.Abs(ad.Amount / totalAmount);
                                // ToList takes a snapshot, so writing remainders back into the
                                // dictionary inside the loop does not disturb enumeration; actors
                                // already at zero are skipped.
                                foreach (var pair in clientAmountsByActorId.Where(x => x.Value.AmountIsNotZero()).ToList())
                                {
                                    var payor = new AppliedDetailPayor(context);
                                    payor.AppliedDetailId = ad.Id;
                                    payor.TransactionId = tx.Id;
                                    payor.ActorId = pair.Key;

                                    // When this transaction is the detail's source, the share is
                                    // negated, giving the payor amount the opposite sign.
                                    decimal clientAmount = (ad.SourceId == tx.Id) ? -pair.Value : pair.Value;

                                    payor.Amount = (clientAmount * ratio).AsAmount();
                                    // The remainder is built from absolute values, so later
                                    // details see it without the share's original sign.
                                    clientAmountsByActorId[pair.Key] = Math.Abs(clientAmount) - Math.Abs(payor.Amount);

                                    ad.Payors.Add(payor);
                                }

                                ret = ad.Payors.Save();
                            }
                        }
                    }

                    // A non-Ok status stops the migration at once and is returned, leaving later
                    // transactions untouched.
                    if (ret != Status.Ok)
                    { return ret; }
                }
            }

            return ret;
        }

        OBVATO.Utilities.Logging.Logger m_logger;
        private OBVATO.Utilities.Logging.Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = OBVATO.Utilities.Logging.Logger.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType.FullName);
                return m_logger;
            }
        }

        /// <summary>
        /// Mirrors only the part of the invoice ReportData JSON this step reads; JsonConvert's
        /// default settings ignore other properties.
        /// </summary>
        private class Schema_RpClientInvoice
        {
            public List<Schema_RpInvoicePayer> Payers { get; set; }
            public Schema_RpInvoiceOptions Options { get; set; }
        }

        public class Schema_RpInvoicePayer
        {
            public Schema_RpActorItem Actor { get; set; }
            public decimal Amount { get; set; }
        }

        public class Schema_RpActorItem
        {
            public int Id { get; set; }
        }

        public class Schema_RpInvoiceOptions
        {
            public bool PrintFeeAmount { get; set; }
            public bool PrintZero { get; set; }
            public bool PrintEmployeeInitial { get; set; }
            public bool PrintActivityTime { get; set; }
            public bool PrintTotalTime { get; set; }
            public bool PrintPreviousBalance { get; set; }
            public bool PrintFeeDate { get; set; }
            public bool PrintOutlayDate { get; set; }
            public bool PrintVentilation { get; set; }
            public bool PrintCumulative { get; set; }
            public bool PrintAdvance { get; set; }
            public decimal ChargeFeePercentage { get; set; }
            public decimal FeeMajorationPercentage { get; set; }
            public bool IsSolidarityPayers { get; set; }
            public bool GroupAllFee { get; set; }
            public bool GroupAllOutlay { get; set; }
        }
    }
}
