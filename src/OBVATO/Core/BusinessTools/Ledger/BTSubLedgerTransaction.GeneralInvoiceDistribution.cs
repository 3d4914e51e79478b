/*
 * Splits invoice, radiation and credit amounts among actors as sub-ledger distribution rows, and
 * builds general-ledger entries for provisions and credits. General invoices collect time entries
 * per actor and per matter. They then spread pricing differences by each actor's share of billed
 * hour value, and give any part that can't be shared to the matter's ERD actor. Radiations and
 * credits build their rows from the Distribution rows already stored on the invoices they apply
 * to. The GL builders post debit and credit lines through ApplyAmount, and GetCreditType picks fee
 * and disbursement accounts from a classification's ranked account links, else from a system
 * account.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Extensions;
using OBVATO.Classes;
using OBVATO.Core.Filter;
using OBVATO.Utilities;
using OBVATO.Core.MetaData;

namespace OBVATO.Core.BusinessTools.Ledger
{
    public static partial class BTSubLedgerTransaction
    {
        #region UpdateDistribution

        /// <summary>
        /// Rebuilds invoice.Distribution from scratch. Activities are grouped by matter, each group
        /// builds per-actor rows in a scratch list, and those rows are merged into the invoice by
        /// ActorId. An actor who worked on several matters ends with one row holding the summed
        /// hours, hour value and adjustment.
        /// </summary>
        public static void UpdateDistribution_ForGeneralInvoice(ClientTransaction invoice, IEnumerable<Activity> activities)
        {
            invoice.Distribution.Clear();

            // Adjusted and reversed WIP activities are not priced from time entries: their whole
            // amount joins the matter's pool, which is later spread by hour value. A definition
            // absent from the context just leaves its id out.
            List<int> pricedActivityIds = new List<int>();
            ActivityDefinition definition;
            definition = BTActivityDefinition.GetActivityDefinition((int)SystemActivityDefinitionEnum.AdjustedWIP, invoice.Context);
            if (definition != null)
                pricedActivityIds.Add(definition.Id);
            definition = BTActivityDefinition.GetActivityDefinition((int)SystemActivityDefinitionEnum.ReversedWIP, invoice.Context);
            if (definition != null)
                pricedActivityIds.Add(definition.Id);

            // Free-hour and free-reserved-matter activities are treated like the priced ones
            // above; both lists feed amountToAjustedFlat.
            List<int> freeActivityIds = new List<int>();
            definition = BTActivityDefinition.GetActivityDefinition((int)SystemActivityDefinitionEnum.FreeHour, invoice.Context);
            if (definition != null)
                freeActivityIds.Add(definition.Id);
            definition = BTActivityDefinition.GetActivityDefinition((int)SystemActivityDefinitionEnum.FreeReservedMatter, invoice.Context);
            if (definition != null)
                freeActivityIds.Add(definition.Id);

            var targetActivities = new List<Activity>();
            // The invoice's own matter plus its direct child matters decide which activities are
            // considered.
            var targetMatters = new List<int> { invoice.MatterId };
            targetMatters.AddRange(invoice.MatterRef.Childs.Select(x => x.Id));
            var invoiceActivities = GetInvoiceAdjustedActivities(invoice.MatterRef, targetMatters, activities);

            targetActivities.AddRange(invoiceActivities);

            // Outlays are filtered out before grouping, so every activity in a group is a fee
            // activity.
            foreach (var activitiesByMatter in targetActivities.Where(x => !x.Definition.IsOutlay).ToList().GroupBy(x => x.MatterId))
            {
                // amountToAjustedFlat pools differences not tied to a specific actor's time.
                // amountToAjustedTimHour receives that pool when the group has no hour value to
                // weigh it by, and goes to the ERD actor.
                Decimal amountToAjustedFlat = 0;
                Decimal amountToAjustedTimHour = 0;
                // Scratch per-actor rows for this matter only; they are merged into
                // invoice.Distribution at the end of the group.
                List<SubLedgerDistribution> timeDistributions = new List<SubLedgerDistribution>();

                foreach (var activity in activitiesByMatter)
                {
                    // A null Amount counts as zero, which sends the activity down the unbilled
                    // branch that writes off its time value.
                    var feeAmount = activity.Amount ?? 0;
                    if (feeAmount.AmountIsNotZero())
                    {
                        if (pricedActivityIds.Contains(activity.DefinitionId))
                        {
                            amountToAjustedFlat = amountToAjustedFlat + feeAmount;
                        }
                        else if (freeActivityIds.Contains(activity.DefinitionId))
                        {
                            amountToAjustedFlat = amountToAjustedFlat + feeAmount;
                        }
                        else if (!activity.Definition.IsOutlay)
                        {
                            // For ordinary fee activities the difference is billed Amount minus
                            // the computed amount, for example computed 200 and billed 150 gives
                            // -50. On a flat-rate matter the new amount is forced to the old one,
                            // giving zero, except on CancelWIP, where it becomes 0 so the whole
                            // computed amount is reversed.
                            var oldComputedAmount = activity.ComputedAmount;
                            var newComputedAmount = activity.Amount ?? 0;

                            if (PricingModeIds.IsFlatRate(activity.Matter.PricingModeSystemId))
                            {
                                newComputedAmount = invoice.TransType == SubLedgerTransactionType.CancelWIP ? 0 : oldComputedAmount;
                            }

                            var difAmount = newComputedAmount - oldComputedAmount;

                            // Without time entries there is no actor to charge, so the difference
                            // goes to the matter pool.
                            if (activity.TimeEntries.Count == 0)
                            {
                                amountToAjustedFlat = amountToAjustedFlat + difAmount;
                            }
                            else
                            {
                                // Each actor's hour value is the sum of ElapsedTime * FeeRate over
                                // their entries on this activity.
                                foreach (var timesByActors in activity.TimeEntries.GroupBy(x => x.ActorId))
                                {
                                    var detailTime = timesByActors.First();
                                    var distribution = timeDistributions.FirstOrDefault(x => x.ActorId == detailTime.ActorId);
                                    if (distribution == null)
                                    {
                                        distribution = new SubLedgerDistribution(invoice.Context);
                                        distribution.ActorId = detailTime.ActorId;
                                        distribution.TransactionRef = invoice;
                                        timeDistributions.Add(distribution);
                                    }

                                    distribution.BilledHour += timesByActors.Sum(x => x.ElapsedTime);
                                    distribution.BilledHourMnt += timesByActors.Sum(x => x.ElapsedTime * x.FeeRate);

                                    if (difAmount.AmountIsNotZero())
                                    {
                                        if (!PricingModeIds.IsFlatRate(activity.Matter.PricingModeSystemId))
                                        {
                                            // With no computed amount to weigh against, the
                                            // difference is split evenly across distinct actors:
                                            // 90 with three actors gives 30 each. Otherwise it is
                                            // split by hour value over the computed amount: -50 *
                                            // 120 / 200 gives -30 for an actor worth 120.
                                            if (oldComputedAmount.AmountIsZero())
                                                distribution.BilledAjustementMnt += (difAmount / activity.TimeEntries.Select(x => x.ActorId).Distinct().Count());
                                            else
                                                distribution.BilledAjustementMnt += (difAmount * (timesByActors.Sum(x => x.ElapsedTime * x.FeeRate)) / oldComputedAmount);
                                        }
                                        else if (invoice.TransType == SubLedgerTransactionType.CancelWIP)
                                        {
                                            // Flat-rate matters reach here only on CancelWIP,
                                            // where difAmount is minus the computed amount, so
                                            // each actor's adjustment is minus their own hour
                                            // value.
                                            distribution.BilledAjustementMnt += (difAmount * (timesByActors.Sum(x => x.ElapsedTime * x.FeeRate)) / oldComputedAmount);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else if (!activity.Definition.IsOutlay)
                    {
                        // A zero amount means nothing was billed. Entries with elapsed time still
                        // record hours and value, and on non-flat matters the adjustment subtracts
                        // that full value, so the actor nets to zero. Zero-elapsed entries are
                        // skipped and create no rows.
                        foreach (var timesByActors in activity.TimeEntries.Where(x => x.ElapsedTime != 0).GroupBy(x => x.ActorId))
                        {
                            var detailTime = timesByActors.First();
                            var distribution = timeDistributions.FirstOrDefault(x => x.ActorId == detailTime.ActorId);
                            if (distribution == null)
                            {
                                distribution = new SubLedgerDistribution(invoice.Context);
                                distribution.ActorId = detailTime.ActorId;
                                distribution.TransactionRef = invoice;
                                timeDistributions.Add(distribution);
                            }

                            distribution.BilledHour += timesByActors.Sum(x => x.ElapsedTime);
                            distribution.BilledHourMnt += timesByActors.Sum(x => x.ElapsedTime * x.FeeRate);

                            if (!PricingModeIds.IsFlatRate(activity.Matter.PricingModeSystemId))
                                distribution.BilledAjustementMnt -= timesByActors.Sum(x => x.ElapsedTime * x.FeeRate);
                        }
                    }
                }

                // totalDist, the group's total hour value, is the denominator used to spread the
                // pool.
                var totalDist = timeDistributions.Sum(x => x.BilledHourMnt);
                var totalFlat = activitiesByMatter.Where(x => PricingModeIds.IsFlatRate(x.Matter.PricingModeSystemId)).Sum(x => x.ComputedAmount);

                // On every other transaction type the group's flat-rate computed amounts are taken
                // off the pool. On CancelWIP the flat-rate reversal was already recorded per
                // activity above.
                if (invoice.TransType != SubLedgerTransactionType.CancelWIP)
                {
                    amountToAjustedFlat -= totalFlat;
                }

                if (amountToAjustedFlat.AmountIsNotZero())
                {
                    // With no hour value to weigh by, the pool can't be shared and is moved to the
                    // ERD actor.
                    if (totalDist.AmountIsZero())
                    {
                        amountToAjustedTimHour += amountToAjustedFlat;
                    }
                    else
                    {
                        // Each row gets a share in proportion to its hour value, rounded with
                        // AsAmount: a pool of 100 with actors worth 300 and 100 gives 75 and 25.
                        foreach (var distribution in timeDistributions)
                        {
                            distribution.BilledAjustementMnt += (amountToAjustedFlat * (distribution.BilledHourMnt / totalDist)).AsAmount();
                        }
                    }
                }

                if (amountToAjustedTimHour.AmountIsNotZero())
                {
                    // The ERD is taken from the first activity's matter. A matter with no ERD
                    // leaves the pool unassigned.
                    var erd = BTIntervenor.GetERD(activitiesByMatter.First().Matter);
                    if (erd != null)
                    {
                        // The ERD actor reuses their row if they also logged time on this matter;
                        // otherwise they get a row holding only the adjustment.
                        var toAjustedDist = timeDistributions.FirstOrDefault(x => x.ActorId == erd.ActorId);
                        if (toAjustedDist == null)
                        {
                            toAjustedDist = new SubLedgerDistribution(invoice.Context);
                            toAjustedDist.ActorId = erd.ActorId;
                            toAjustedDist.TransactionRef = invoice;
                            timeDistributions.Add(toAjustedDist);
                        }

                        toAjustedDist.BilledAjustementMnt += amountToAjustedTimHour;
                    }
                }

                foreach (var item in timeDistributions)
                {
                    // Rows are merged into the invoice by ActorId, summing across matters.
                    var realDist = invoice.Distribution.FirstOrDefault(x => x.ActorId == item.ActorId);
                    if (realDist == null)
                    {
                        realDist = new SubLedgerDistribution(invoice.Context);
                        realDist.ActorId = item.ActorId;
                        realDist.TransactionRef = invoice;
                        invoice.Distribution.Add(realDist);
                    }

                    realDist.BilledAjustementMnt += item.BilledAjustementMnt;
                    realDist.BilledHour += item.BilledHour;
                    realDist.BilledHourMnt += item.BilledHourMnt;
                }
            }

            // BilledHourMnt is rounded once per actor after all matters are merged;
            // BilledAjustementMnt is not rounded here.
            foreach (var distribution in invoice.Distribution)
            {
                distribution.BilledHourMnt = (distribution.BilledHourMnt.AsAmount());
            }
        }

        /// <summary>
        /// Provisional invoices carry no distribution; any existing rows are removed.
        /// </summary>
        public static void UpdateDistribution_ForProvisionnalInvoice(ClientTransaction invoice, IEnumerable<Activity> activities)
        {
            invoice.Distribution.Clear();
        }

        /// <summary>
        /// Each applied invoice contributes its distribution rows weighted by the applied fee
        /// share. For example, 250 applied against an invoice with 1000 in fees gives a ratio of
        /// 0.25, so an actor with TotalMnt 400 there receives 100, stored as -100.
        /// </summary>
        public static void UpdateDistribution_ForRadiation(ClientTransaction trans)
        {
            var distrib = new Dictionary<int, Decimal>();

            // Details are filtered on Amount but weighted by FeeAmount, so a detail with no fee
            // portion contributes a zero ratio.
            foreach (AppliedDetail pi in trans.AppliedDetails.Where(x => x.Amount.AmountIsNotZero() && x.AppliedToRef is ClientTransaction))
            {
                ClientTransaction invoice = pi.AppliedToRef as ClientTransaction;

                // An invoice with zero fees is skipped, which also keeps the ratio's divisor
                // nonzero.
                if (invoice.AllFees.AmountIsNotZero())
                {
                    // Math.Abs keeps the ratio positive whatever signs the amounts carry.
                    var ratio = Math.Abs(pi.FeeAmount / invoice.AllFees);

                    foreach (SubLedgerDistribution fee in invoice.Distribution)
                    {
                        if (!distrib.Keys.Contains(fee.ActorId))
                        {
                            distrib[fee.ActorId] = 0;
                        }
                        distrib[fee.ActorId] = distrib[fee.ActorId] + (ratio * fee.TotalMnt);
                    }
                }
            }

            // Rows are cleared only after every total is computed. Each total is rounded and
            // negated into BilledAjustementMnt, the only amount set on the new rows.
            trans.Distribution.Clear();
            foreach (var pair in distrib)
            {
                SubLedgerDistribution item = new SubLedgerDistribution(trans.Context);
                item.ActorId = pair.Key;
                item.BilledAjustementMnt = -pair.Value.AsAmount();
                item.TransactionRef = trans;

                trans.Distribution.Add(item);
            }
        }

        /// <summary>
        /// Works like the radiation case, but the part of the credit's fees not applied to any
        /// invoice goes to the matter's ERD actor. A final step then assigns the gap between the
        /// rounded rows and the credit's absolute fees. For example, fees of 500 with 300 applied
        /// to an invoice holding 600 in fees gives a ratio of 0.5, and the remaining 200 goes to
        /// the ERD.
        /// </summary>
        public static void UpdateDistribution_ForCredit(ClientTransaction trans)
        {
            // temp_amount starts as the credit's absolute fees and loses each applied fee amount,
            // leaving the unapplied portion.
            var temp_amount = Math.Abs(trans.AllFees);
            var distrib = new Dictionary<int, Decimal>();

            foreach (AppliedDetail pi in trans.AppliedDetails.Where(x => x.FeeAmount.AmountIsNotZero() && x.AppliedToRef is ClientTransaction))
            {
                ClientTransaction invoice = pi.AppliedToRef as ClientTransaction;

                if (invoice.AllFees.AmountIsNotZero())
                {
                    var ratio = Math.Abs(pi.FeeAmount / invoice.AllFees);
                    temp_amount -= Math.Abs(pi.FeeAmount);

                    foreach (SubLedgerDistribution fee in invoice.Distribution)
                    {
                        if (!distrib.Keys.Contains(fee.ActorId))
                        {
                            distrib[fee.ActorId] = 0;
                        }
                        distrib[fee.ActorId] = distrib[fee.ActorId] + (ratio * fee.TotalMnt);
                    }
                }
            }

            // erdActorId stays 0 when the matter has no ERD, so the positive check below skips the
            // unapplied portion.
            int erdActorId = 0;
            var erd = BTIntervenor.GetERD(trans.MatterRef);
            if (erd != null)
                erdActorId = erd.ActorId;

            if (temp_amount.AmountIsNotZero() && erdActorId > 0)
            {
                if (!distrib.Keys.Contains(erdActorId))
                {
                    distrib[erdActorId] = 0;
                }

                distrib[erdActorId] = distrib[erdActorId] + temp_amount;
            }

            // Each actor's total is rounded before the gap is measured, so the gap includes the
            // rounding differences.
            foreach (var pair in distrib.ToList())
            {
                distrib[pair.Key] = pair.Value.AsAmount();
            }

            // temp_amount is reused as the gap between the credit's absolute fees and the rounded
            // rows; when there was no ERD, it also holds the unapplied portion.
            temp_amount = Math.Abs(trans.AllFees) - distrib.Sum(x => x.Value);

            if (temp_amount.AmountIsNotZero() && distrib.Any())
            {
                // When the ERD has no row (no ERD, or everything was applied to invoices), the
                // first actor in the dictionary absorbs the gap.
                if (!distrib.Keys.Contains(erdActorId))
                    erdActorId = distrib.First().Key;

                distrib[erdActorId] = distrib[erdActorId] + temp_amount;

            }

            // Rows are written negated into BilledAjustementMnt, as for radiation.
            trans.Distribution.Clear();
            foreach (var pair in distrib)
            {
                SubLedgerDistribution item = new SubLedgerDistribution(trans.Context);
                item.ActorId = pair.Key;
                item.BilledAjustementMnt = -pair.Value.AsAmount();
                item.TransactionRef = trans;

                trans.Distribution.Add(item);
            }
        }

        #endregion

        #region --- CreateGLTransaction 

        /// <summary>
        /// Posts a provision against the matter's receivable. A zero or positive total credits the
        /// receivable and debits the provision account. A negative total swaps both sides. Both
        /// cases use the absolute total and the matter's InfoBureauId.
        /// </summary>
        public static GLTransaction CreateGLTransaction_FromProvision(SubLedgerTransaction trans)
        {
            // The transaction must exist and be a Provision before any of its fields are read.
            Preconditions.Create()
                    .Requires(trans != null, "SubLedgerTransaction is not defined")
                    .Requires(trans.TransType == SubLedgerTransactionType.Provision, "SubLedgerTransaction type is invalid")
                    .Check();

            GLTransaction gl = new GLTransaction(trans.Context);

            gl.TransType = GLTransactionType.AR_Provision;
            gl.TransDate = trans.TransDate;

            // The intervenor is the supplier for supplier matters and the client otherwise; it is
            // read only to name the actor in the reversal description.
            Intervenor intervenor = null;
            if (trans.MatterRef.MatterTypeSystemId == MatterTypeSystemIds.Supplier)
            {
                intervenor = BTIntervenor.GetSupplier(trans.MatterRef);
            }
            else
            {
                intervenor = BTIntervenor.GetClient(trans.MatterRef);
            }

            if (trans.TotalTransAmount.AmountIsPositive(includeZero: true))
            {
                gl.Description = GetGLEntryDescription(trans);

                gl.ApplyAmount(SystemAccounts.Ar, trans.MatterRef.InfoBureauId, Math.Abs(trans.TotalTransAmount), GLBalanceKind.Credit, true);
                gl.ApplyAmount(SystemAccounts.Provision, trans.MatterRef.InfoBureauId, Math.Abs(trans.TotalTransAmount), GLBalanceKind.Debit, true);
            }
            else
            {
                gl.Description = string.Format(CoreStrings.TxtGLDescClientReverseBadDept, trans.MatterRef.Number, intervenor.Actor.DisplayName);

                gl.ApplyAmount(SystemAccounts.Ar, trans.MatterRef.InfoBureauId, Math.Abs(trans.TotalTransAmount), GLBalanceKind.Debit, true);
                gl.ApplyAmount(SystemAccounts.Provision, trans.MatterRef.InfoBureauId, Math.Abs(trans.TotalTransAmount), GLBalanceKind.Credit, true);
            }

            return gl;
        }

        /// <summary>
        /// Builds the GL entry for a credit. The receivable is credited for the full total, and fees,
        /// disbursements and each tax are debited. Fees and disbursements use the accounts chosen
        /// by the credit's classification.
        /// </summary>
        public static GLTransaction CreateGLTransaction_FromCredit(SubLedgerTransaction trans)
        {
            Preconditions.Create()
                .Requires(trans != null, "SubLedgerTransaction is not defined")
                .Requires(trans.TransType == SubLedgerTransactionType.Credit, "SubLedgerTransaction type is invalid")
                .Check();

            Context ctx = trans.Context;

            // Fee, disbursement and tax amounts are read through the ClientTransaction type of the
            // same object.
            ClientTransaction client_trans = trans as ClientTransaction;

            GLTransaction gl = new GLTransaction(trans.Context);

            gl.TransType = GLTransactionType.AR_Credit;
            gl.TransDate = trans.TransDate;

            Intervenor client = null;
            Intervenor supplier = null;
            if (trans.MatterRef.MatterTypeSystemId == MatterTypeSystemIds.Supplier)
            {
                supplier = BTIntervenor.GetSupplier(trans.MatterRef);
            }
            else
            {
                client = BTIntervenor.GetClient(trans.MatterRef);
            }

            gl.Description = GetGLEntryDescription(trans);

            gl.Reference = trans.Reference;
            // The receivable is credited with the absolute total, and the GL entry takes the
            // sub-ledger Reference.
            gl.ApplyAmount(SystemAccounts.Ar, trans.MatterRef.InfoBureauId, Math.Abs(trans.TotalTransAmount), GLBalanceKind.Credit, true);

            if (client_trans.AllFees.AmountIsNotZero())
            {
                // Fees and disbursements are debited with the negated stored amount rather than
                // its absolute value, so stored negative fees post a positive debit. Each goes to
                // the account GetCreditType resolves for the credit's TypeId.
                gl.ApplyAmount(GetCreditType(trans.Context, trans.TypeId, SystemAccounts.FeesCredit, trans.MatterRef.InfoBureauId), -(client_trans.AllFees), GLBalanceKind.Debit, true);
            }

            if (client_trans.AllDisburse.AmountIsNotZero())
            {
                gl.ApplyAmount(GetCreditType(trans.Context, trans.TypeId, SystemAccounts.DisbursementCredit, trans.MatterRef.InfoBureauId), -(client_trans.AllDisburse), GLBalanceKind.Debit, true);
            }

            // Each tax is debited at its absolute computed value to that tax's ReceivedGLAccount;
            // no Taxes object means no tax lines.
            if (client_trans.Taxes != null)
            {
                foreach (TaxDetails tax in client_trans.Taxes.Taxes)
                {
                    var glAccount = tax.GetTax(ctx).ReceivedGLAccount;
                    gl.ApplyAmount(glAccount, Math.Abs(tax.ComputedTax), GLBalanceKind.Debit, true);
                }
            }

            return gl;
        }

        /// <summary>
        /// Resolves the account from the classification item for typeId. It falls back to the
        /// system account for systemAccountId, scoped by infoBureauId, when the item fails to load,
        /// is inactive, has no GL account links, has no link of the matching rank, or points to an
        /// account that isn't found.
        /// </summary>
        public static GLAccount GetCreditType(Context context, int typeId, int systemAccountId, int? infoBureauId)
        {
            ClassificationItem clItem = new ClassificationItem(typeId, context);
            if (clItem.Load() != Status.Success || !clItem.IsActive)
            {
                return BTGL.GetSystemAccount(context, systemAccountId, infoBureauId);
            }

            // Only links from this classification item to GLAccount objects are loaded.
            ClassificationItemLinkCollection links = new ClassificationItemLinkCollection(context);
            Criteria filters = new Criteria();
            filters.Add(new Criterion(ListEntity.ClassificationItemLink, ClassificationItemLinkAttributes.ClassificationItemId, clItem.Id));
            filters.Add(new Criterion(ListEntity.ClassificationItemLink, ClassificationItemLinkAttributes.ObjectClassId, ClassIds.Get(typeof(GLAccount))));

            if (links.Load(filters) != Status.Success || links.Count == 0)
            {
                return BTGL.GetSystemAccount(context, systemAccountId, infoBureauId);
            }

            // Rank 1 links give the fees account and rank 2 the disbursement account, and the
            // first matching link wins. Any other systemAccountId matches neither rank, leaves
            // accountId at 0 and falls back.
            int accountId = 0;
            foreach (ClassificationItemLink link in links)
            {
                if (link.Rank == 1 && systemAccountId == SystemAccounts.FeesCredit)
                {
                    accountId = link.ObjectId;
                    break;
                }
                else if (link.Rank == 2 && systemAccountId == SystemAccounts.DisbursementCredit)
                {
                    accountId = link.ObjectId;
                    break;
                }
            }

            if (accountId != 0)
            {
                // infoBureauId plays no part when a linked account is found.
                GLAccount account = BTGL.GetAccountById(accountId, context);
                if (account != null)
                {
                    return account;
                }
            }

            return BTGL.GetSystemAccount(context, systemAccountId, infoBureauId);
        }
        #endregion
    }
}
