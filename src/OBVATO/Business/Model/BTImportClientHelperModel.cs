/*
 * Builds ledger transactions and their editing models for a matter. The kinds covered are trust
 * withdrawals and deposits, client transactions, payments with an optional applied detail, an
 * opening balance, invoice and credit-note models, supplier credits and purchases, and a zeroed
 * invoice made from one activity. Each static method makes a new transaction bound to the matter's
 * Context and fills in its fields. Three of them call Save and return its Status; the others
 * return the object without calling Save, so the caller can finish it. The methods share no state,
 * and several fall back to DateTime.Now when no date is given.
 */
namespace OBVATO.Business.Model {
    using OBVATO.Core.DataObjects;
    using OBVATO.Utilities;
    using OBVATO.Utilities.Extensions;
    using OBVATO.Utilities.Logging;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public static class BTImportClientHelperModel {
        /// <summary>
        /// Builds an unsaved PaymentFromTrust withdrawal model for the matter's client. GetClient
        /// is given transaction.MatterRef, read after MatterId is set in the initializer.
        /// </summary>
        public static BusinessObjectModel GenerateAvanceUtilise(Matter matter, DateTime transDate, int accountId, decimal amountAsPositive) {
            TrustTransaction transaction = new TrustTransaction(matter.Context) {
                MatterId = matter.Id
            };
            Intervenor client = OBVATO.Core.BusinessTools.BTIntervenor.GetClient(transaction.MatterRef);
            TrustTransaction transaction2 = transaction;
            // A matter with no client leaves ActorId null instead of failing.
            int? nullable3 = (client == null) ? ((int?)null) : ((int?)client.ActorId);
            transaction2.ActorId = nullable3;
            transaction.TransMode = SubLedgerTransactionMode.DirectDeposit;
            transaction.TransDate = (DateTime?)transDate;
            transaction.MainAccountId = accountId;
            BusinessObjectModel model = null;
            // The amount is negated once, before it is copied to both fields, so an input of 200
            // stores -200 as TotalPayAmount and as MntSettlement. A negative input would come out
            // positive.
            amountAsPositive = -amountAsPositive;
            transaction.TotalPayAmount = amountAsPositive;
            transaction.TransType = SubLedgerTransactionType.PaymentFromTrust;
            transaction.MntSettlement = amountAsPositive;
            // The casts hold because model was just created as a TrustWithdrawModel.
            // PaymentAccount is read from the transaction after MainAccountId was set to
            // accountId.
            model = new TrustWithdrawModel(transaction);
            (model as TrustWithdrawModel).Date = (DateTime?)transDate;
            (model as TrustWithdrawModel).PaymentAccount = transaction.MainAccountRef;
            return model;
        }

        /// <summary>
        /// Deposit counterpart of GenerateAvanceUtilise. The amount keeps its sign and goes to
        /// TotalTransAmount and MntSettlement with type TrustInvoicePayment.
        /// </summary>
        public static BusinessObjectModel GenerateAvanceRecu(Matter matter, DateTime transDate, int accountId, decimal amount) {
            TrustTransaction transaction = new TrustTransaction(matter.Context) {
                MatterId = matter.Id
            };
            Intervenor client = OBVATO.Core.BusinessTools.BTIntervenor.GetClient(transaction.MatterRef);
            TrustTransaction transaction2 = transaction;
            int? nullable3 = (client == null) ? ((int?)null) : ((int?)client.ActorId);
            transaction2.ActorId = nullable3;
            transaction.TransMode = SubLedgerTransactionMode.DirectDeposit;
            transaction.TransDate = (DateTime?)transDate;
            transaction.MainAccountId = accountId;
            BusinessObjectModel model = null;
            transaction.TransType = SubLedgerTransactionType.TrustInvoicePayment;
            transaction.TotalTransAmount = amount;
            transaction.MntSettlement = amount;
            // PaymentMode is assigned twice and the later Credit value wins, while
            // transaction.TransMode stays DirectDeposit. SplitFeeAvailability copies PaymentDate,
            // so it equals transDate.
            model = new TrustDepositModel(transaction);
            (model as TrustDepositModel).PaymentDate = (DateTime?)transDate;
            (model as TrustDepositModel).PaymentMode = SubLedgerTransactionMode.DirectDeposit;
            (model as TrustDepositModel).SplitFeeAvailability = (model as TrustDepositModel).PaymentDate;
            (model as TrustDepositModel).PaymentMode = OBVATO.Core.DataObjects.SubLedgerTransactionMode.Credit;
            return model;
        }

        /// <summary>
        /// Saves a client transaction of the given type with Balance and TotalPayAmount both equal
        /// to amount. No actor is set, and Save's Status is returned unchanged.
        /// </summary>
        public static Status CreateClientTrans(SubLedgerTransactionType type, Matter matter, DateTime date, decimal amount, string desc) {
            ClientTransaction transaction = new ClientTransaction(matter.Context) {
                Description = desc,
                MatterId = matter.Id,
                TransType = type,
                TransDate = new DateTime?(date),
                Balance = amount,
                TotalPayAmount = amount
            };
            return transaction.Save();
        }

        /// <summary>
        /// Saves a Payment first and only then, when appliedTo is given, an AppliedDetail linking
        /// the whole amount to it. Status.None is treated as success at each step.
        /// </summary>
        public static Status CreatePayment(Matter matter, DateTime date, decimal amount, string desc, SubLedgerTransaction appliedTo) {
            ClientTransaction transaction = new ClientTransaction(matter.Context) {
                Description = desc,
                MatterId = matter.Id,
                TransType = SubLedgerTransactionType.Payment,
                TransDate = new DateTime?(date),
                Balance = amount,
                TotalPayAmount = amount
            };
            Status status = transaction.Save();
            if (status == Status.None) {
                if (appliedTo == null) {
                    return Status.None;
                }
                // SourceId reads the payment's Id after its Save, so this detail cannot be built
                // before the payment is saved.
                AppliedDetail detail = new AppliedDetail(matter.Context) {
                    SourceTransDate = transaction.TransDate,
                    SourceId = transaction.Id,
                    AppliedToId = appliedTo.Id,
                    Amount = amount
                };
                status = detail.Save();
                if (status == Status.None) {
                    return Status.None;
                }
            }
            // The status of the save that did not return Status.None is returned; a null
            // target returns Status.None right after the payment is saved.
            return status;
        }

        /// <summary>
        /// Saves an opening-balance transaction for the actor, dated one day before now and
        /// numbered "OUV". The sign of amount picks the type: -500 becomes a CreditNote, while 500
        /// or 0 stays an Invoice.
        /// </summary>
        public static Status GenerateSoldeOuverture(Matter existingMatter, Actor actor, decimal amount) {
            // The initializer's TransType is provisional; the AmountIsNegative check below
            // overwrites it.
            SubLedgerTransaction transaction = new ClientTransaction(existingMatter.Context) {
                MatterRef = existingMatter,
                ActorId = new int?(actor.Id),
                TransDate = new DateTime?(DateTime.Now.AddDays(-1.0)),
                TransType = SubLedgerTransactionType.Invoice,
                Number = "OUV",
                TotalTransAmount = amount,
                Description = "Implantation des soldes d'ouverture",
                TransMode = OBVATO.Core.DataObjects.SubLedgerTransactionMode.Debit
            };
            if (transaction.TotalTransAmount.AmountIsNegative(false)) {
                transaction.TransType = SubLedgerTransactionType.CreditNote;
            } else {
                transaction.TransType = SubLedgerTransactionType.Invoice;
            }
            // The full amount is passed as the amount before taxes, with zero as the second fee
            // value, before the invoice distribution is updated.
            decimal amountBeforeTaxes = transaction.TotalTransAmount;
            transaction.CastTo<ClientTransaction>().SetFees(amountBeforeTaxes, decimal.Zero, null, null);
            OBVATO.Core.BusinessTools.Ledger.BTSubLedgerTransaction.UpdateDistribution_ForInvoice(transaction.CastTo<ClientTransaction>(), null);
            // Reference copies Number, so it is "OUV".
            transaction.Reference = transaction.Number;
            // ComputeBalance runs after fees and distribution are set and just before Save.
            transaction.ComputeBalance();
            return transaction.Save();
        }

        /// <summary>
        /// Returns an unsaved ClientAccountInvoice model. Tax amounts are assigned only when
        /// supplied, so a null tps or tvq leaves whatever value the model already holds.
        /// </summary>
        public static ClientInvoiceAccountingModel GenerateInscriptionFacture(Matter existingMatter, DateTime transDate, int accountId, decimal amount, decimal? tps = new decimal?(), decimal? tvq = new decimal?()) {
            Context context = existingMatter.Context;
            ClientTransaction transaction = new ClientTransaction(context) {
                MatterId = existingMatter.Id,
                TransType = SubLedgerTransactionType.ClientAccountInvoice
            };
            ClientInvoiceAccountingModel model = new ClientInvoiceAccountingModel(transaction) {
                TransDate = new DateTime?(transDate),
                TransMode = SubLedgerTransactionMode.Debit
            };
            if (tps.HasValue) {
                model.TPSTaxAmount = tps;
            }
            if (tvq.HasValue) {
                model.TVQTaxAmount = tvq;
            }
            // Clearing first makes the single credit of amount to accountId the model's only
            // posting, whatever the constructor put there.
            model.Postings.Clear();
            PostingCollectionItemModel item = new PostingCollectionItemModel(new GLPosting(context) {
                AccountId = accountId
            }) {
                AsCredit = amount
            };
            model.Postings.Add(item);
            return model;
        }

        /// <summary>
        /// Returns an unsaved credit-note model dated now when date is null. When autoApply is
        /// true, the model's AutoApply runs on it.
        /// </summary>
        public static ClientCreditNoteModel GenerateCreditNote(Matter existingMatter, string desc, decimal amount, bool autoApply, DateTime? date, int index = 0) {
            ClientTransaction transaction = new ClientTransaction(existingMatter.Context) {
                MatterId = existingMatter.Id,
                Description = desc,
                TransType = SubLedgerTransactionType.CreditNote,
                TransDate = new DateTime?(date.GetValueOrDefault(DateTime.Now))
            };
            ClientCreditNoteModel model = new ClientCreditNoteModel(transaction) {
                Amount = amount
            };
            if (autoApply) {
                ClientAppliedDetailCollectionModel appliedDetails = model.AppliedDetails;
                model.AutoApply();
            }
            return model;
        }

        /// <summary>
        /// Returns an unsaved supplier credit model. Amount and both taxes are made non-negative
        /// first, so -80 becomes 80. The bank account found for glAccountNum receives one credit
        /// posting of amount.
        /// </summary>
        public static SupplierCreditModel CreateSupplierCredit(Logger log, Matter suppMatter, Matter matter, DateTime? date, decimal amount, decimal tps, decimal tvq, string desc, string glAccountNum, ActivityDefinition invoicedActivityDef, Actor invoicedSuppActor = null, bool isPayment = false) {
            if (amount.AmountIsNegative(true)) {
                amount = -amount;
            }
            if (tps.AmountIsNegative(true)) {
                tps = -tps;
            }
            if (tvq.AmountIsNegative(true)) {
                tvq = -tvq;
            }
            // SelectedBank is resolved from glAccountNum and then reused as the posting's
            // AccountId, so both name the same account.
            SupplierCreditModel model = new SupplierCreditModel(OBVATO.Core.BusinessTools.Ledger.BTLedgerSupplier.CreateCreditTransaction(suppMatter, isPayment), isPayment) {
                TransDate = new DateTime?(date.GetValueOrDefault(DateTime.Now)),
                Description = desc,
                SelectedBank = OBVATO.Core.BusinessTools.Ledger.BTGL.GetAccount(glAccountNum, matter.Context).Id
            };
            GLPosting posting = new GLPosting(matter.Context) {
                AccountId = model.SelectedBank,
                InfoBureauId = suppMatter.InfoBureauId
            };
            TaxGroup supplierTax = OBVATO.Core.BusinessTools.Ledger.BTTax.GetTaxGroup(suppMatter, null);
            PostingCollectionItemModel item = new PostingCollectionItemModel(posting) {
                AsCredit = amount
            };
            model.Postings.Add(item);
            // TPS is always set. A nonzero tvq goes to TVQ only if the supplier tax group has an
            // item for which IsGSTOrHST is false; otherwise it is folded into TPS, so tps 5 and
            // tvq 9.98 give 14.98.
            model.TPSTaxAmount = new decimal?(tps);
            if (tvq.AmountIsNotZero()) {
                TaxGroupItem item2 = model.SupplierTaxGroup.Taxes.FirstOrDefault<TaxGroupItem>(x => !OBVATO.Core.BusinessTools.Ledger.BTTax.IsGSTOrHST(x.Tax.SystemId));
                if (item2 == null) {
                    model.TPSTaxAmount = new decimal?(tps + tvq);
                } else {
                    model.TVQTaxAmount = new decimal?(tvq);
                }
            }
            // Without an activity definition no invoiced activity is added. The activity's amount
            // is the negated, already positive amount (80 becomes -80). Its date follows the
            // model's TransDate, and an actor is set only when invoicedSuppActor is given.
            if (invoicedActivityDef != null) {
                Activity activity = OBVATO.Core.BusinessTools.BTActivity.CreateActivity(Singleton<MatterCreator>.Instance.Create(matter.Id, matter.Context), matter.Context);
                activity.StartTime = model.TransDate.GetValueOrDefault(DateTime.Now);
                activity.DefinitionId = invoicedActivityDef.Id;
                activity.Amount = new decimal?(-amount);
                activity.Description = invoicedActivityDef.Code;
                activity.MatterId = matter.Id;
                if (invoicedSuppActor != null) {
                    model.InvoicedActivities.Add(new ActivityCollectionItemModel(activity) {
                        ActorId = new int?(invoicedSuppActor.Id)
                    });
                } else {
                    model.InvoicedActivities.Add(new ActivityCollectionItemModel(activity));
                }
            }
            return model;
        }

        /// <summary>
        /// Purchase counterpart of CreateSupplierCredit. Here the signs are kept, the posting is a
        /// debit, and the activity amount is taken from the model's TotalBeforeTax instead of from
        /// amount.
        /// </summary>
        public static SupplierPurchaseModel CreateSupplierPurchase(Logger log, Matter suppMatter, Matter matter, DateTime? date, decimal amount, decimal tps, decimal tvq, string desc, string glAccountNum, ActivityDefinition invoicedActivityDef, Actor invoicedSuppActor = null, bool isPayment = false) {
            SupplierPurchaseModel model = new SupplierPurchaseModel(OBVATO.Core.BusinessTools.Ledger.BTLedgerSupplier.CreatePurchaseTransaction(suppMatter, isPayment), isPayment) {
                TransDate = new DateTime?(date.GetValueOrDefault(DateTime.Now)),
                Description = desc,
                SelectedBank = OBVATO.Core.BusinessTools.Ledger.BTGL.GetAccount(glAccountNum, matter.Context).Id
            };
            GLPosting posting = new GLPosting(matter.Context) {
                AccountId = model.SelectedBank,
                InfoBureauId = suppMatter.InfoBureauId
            };
            TaxGroup supplierTax = OBVATO.Core.BusinessTools.Ledger.BTTax.GetTaxGroup(suppMatter, null);
            PostingCollectionItemModel item = new PostingCollectionItemModel(posting) {
                AsDebit = amount
            };
            model.Postings.Add(item);
            // Same tax routing as in CreateSupplierCredit: tvq goes to TVQ when a tax item fails
            // IsGSTOrHST, else it is added into TPS.
            model.TPSTaxAmount = new decimal?(tps);
            if (tvq.AmountIsNotZero()) {
                TaxGroupItem item2 = model.SupplierTaxGroup.Taxes.FirstOrDefault<TaxGroupItem>(x => !OBVATO.Core.BusinessTools.Ledger.BTTax.IsGSTOrHST(x.Tax.SystemId));
                if (item2 == null) {
                    model.TPSTaxAmount = new decimal?(tps + tvq);
                } else {
                    model.TVQTaxAmount = new decimal?(tvq);
                }
            }
            if (invoicedActivityDef != null) {
                Activity activity = OBVATO.Core.BusinessTools.BTActivity.CreateActivity(Singleton<MatterCreator>.Instance.Create(matter.Id, matter.Context), matter.Context);
                activity.StartTime = model.TransDate.GetValueOrDefault(DateTime.Now);
                activity.DefinitionId = invoicedActivityDef.Id;
                // TotalBeforeTax is read after the posting and tax amounts are set, so it depends
                // on those values.
                activity.Amount = new decimal?(model.TotalBeforeTax);
                activity.Description = invoicedActivityDef.Code;
                activity.MatterId = matter.Id;
                if (invoicedSuppActor != null) {
                    model.InvoicedActivities.Add(new ActivityCollectionItemModel(activity) {
                        ActorId = new int?(invoicedSuppActor.Id)
                    });
                } else {
                    model.InvoicedActivities.Add(new ActivityCollectionItemModel(activity));
                }
            }
            // When both taxes are zero, both amounts are set explicitly to zero. This is the only
            // path that sets TVQ when tvq is zero, since the nonzero branch above is skipped.
            if ((tps == decimal.Zero) && (tvq == decimal.Zero)) {
                SupplierPurchaseModel local6 = model;
                decimal zero = new decimal();
                local6.TPSTaxAmount = new decimal?(zero);
                SupplierPurchaseModel local7 = model;
                zero = new decimal();
                local7.TVQTaxAmount = new decimal?(zero);
            }
            return model;
        }

        /// <summary>
        /// Builds an invoice from this single activity, dated at its StartTime, then forces Number
        /// to reference, zeroes Balance and TotalTransAmount and marks it paid. The result is
        /// returned without a Save in this method.
        /// </summary>
        public static ClientTransaction CancelWIP(Activity activity, Matter matter, string reference, decimal totalTransAmount) {
            ClientTransaction transaction = OBVATO.Core.BusinessTools.Ledger.BTSubLedgerTransaction.CreateInvoiceFromActivities(activity.Context, matter, new List<Activity> { activity }, activity.StartTime, reference, null, true, false);
            transaction.Number = reference;
            transaction.Balance = decimal.Zero;
            transaction.TotalTransAmount = decimal.Zero;
            transaction.IsPaid = true;
            return transaction;
        }
    }
}
