/*
 * Turns a batch of PPAInfo schedules into sub-ledger payments, general-ledger postings and a
 * payment text file. Both Generate methods follow the same path. They check the ledger module's
 * PPA account and file matter, then validate the batch with BTCpa005. They build one payment per
 * schedule in NextDate-then-MatterId order and group those payments into GL transactions. They
 * render the file text, update each schedule, write the file, and save every object plus the
 * incremented file counter in one storage transaction. ValidatePPA runs the same checks but
 * returns errors as text, and GetPPAInfo loads or starts a matter's schedule.
 */
using OBVATO.Classes;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Core.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace OBVATO.Core.BusinessTools.Ledger
{
    /// <summary>
    /// Stateless helpers; every call reads its configuration from the LedgerModule of the passed
    /// context, so nothing is shared between calls.
    /// </summary>
    public static class BTPPA
    {
        /// <summary>
        /// Client side of the batch: each schedule becomes a ClientTransaction payment applied to
        /// the matter's unpaid invoices, and each NextDate group becomes one AR_PPA GL transaction.
        /// Returns the stored document only in the ApiWeb environment, otherwise null, and throws
        /// on any configuration, validation or save failure.
        /// </summary>
        public static JaltetroDoc GenerateClientPPA(Context context, IEnumerable<PPAInfo> ppas)
        {
            JaltetroDoc result = null;
            string message = "";
            // Collects every object to persist in creation order: all payments first, then GL
            // transactions, then updated schedules. The save loop relies on that order.
            List<BusinessObject> transactions = new List<BusinessObject>();
            LedgerModule ledger = LedgerModule.GetLedgerModule(context);
            GLAccount account = BTGL.GetAccount(ledger.PPALedgerAccount, context);
            if (account == null)
            {
                throw new Exception("Invalid PPALedgerAccount");
            }

            // The matter id is kept as a string in the ledger module, so a non-numeric value is
            // rejected here before any work is done.
            int matterId = 0;
            if (!int.TryParse(ledger.PPAFileMatterId, out matterId))
            {
                throw new Exception("Invalid PPAFileMatterId"); ;
            }

            // The matter owns the generated file: it gives the disk folder and the document's
            // parent.
            var matter = Singleton<MatterCreator>.Instance.Create(matterId, context);

            if (matter == null)
            {
                throw new Exception("Invalid PPAFileMatterId"); ;
            }

            // The counter is only read here; it is stored as fileNo + 1 inside the save
            // transaction, so a batch that throws earlier does not use up a number.
            var fileNo = ledger.GetPPANextFileNo();

            // Every date and number formatted inside this block uses the office culture; the save
            // that follows runs after the override is disposed.
            using (new OverrideCurrentUICulture(BTInfoBureau.GetOfficeCulture(context)))
            {
                // Pads to four digits, e.g. file number 7 gives "0007"; values of 10000 and up
                // keep all their digits.
                string fileNoFormatted = fileNo.ToString("0000");
                string bacthPrefix = string.Format(CoreStrings.TxtPPABatch, fileNoFormatted);

                // The whole batch is checked before any transaction is built, so a rejected batch
                // leaves nothing half-made.
                if (!BTCpa005.IsValid(context, ppas, out message))
                {
                    throw new Exception(message);
                }

                int i = 1;

                var subLedbatchDescription = string.Format(CoreStrings.TxtPPASubLedgerDescription, DateTime.Today.ToShortDateString());
                // The sort fixes the sequence numbers and file order: the earliest NextDate gets
                // "-1", and ties are broken by MatterId. ToList keeps the same PPATuple objects so
                // Payment can be set on them below and read by the later steps.
                var tuple = ppas.OrderBy(x => x.NextDate).ThenBy(x => x.MatterId).Select(x => new PPATuple(x)).ToList();

                foreach (var item in tuple)
                {
                    var info = item.PPA;
                    // Post-increment gives 1, 2, 3…, so with file number 12 the third payment is
                    // numbered like the batch prefix for "0012" followed by "-3".
                    var number = bacthPrefix + "-" + i++;

                    var clientTransaction = new ClientTransaction(context)
                    {
                        TransDate = new DateTime?(DateTime.Today).GetNewest(info.NextDate),
                        TransMode = SubLedgerTransactionMode.DirectDeposit,
                        TransType = SubLedgerTransactionType.Payment,
                        TotalPayAmount = info.NextAmount,
                        TotalTransAmount = 0m,
                        Taxes = null,
                        Number = number,
                        Reference = number,
                        Description = subLedbatchDescription,
                        Balance = -info.NextAmount,
                        MatterRef = info.MatterRef,
                        ActorRef = BTIntervenor.GetClient(info.MatterRef)?.Actor,
                        MainAccountRef = account
                    };

                    // Only unpaid invoice-type transactions of this payment's own matter are
                    // candidates for the payment.
                    var availables = BTSubLedgerTransaction.GetNotPaid(BTSubLedgerTransaction.InvoiceTransactionTypes, new[] { clientTransaction.MatterId }, 0, context);

                    if (availables != null)
                    {
                        // The key is yyyyMMdd plus the id left-padded with zeros to 20 characters,
                        // so string order equals date order, then numeric id order. For example,
                        // id 42 sorts before id 130 on the same day.
                        foreach (var entry in availables.OrderBy(x => x.TransDate.GetValueOrDefault().ToString("yyyyMMdd") + x.Id.ToString().PadLeft(20, '0')))
                        {
                            // Skips an invoice that already has a detail, so a repeated entry from
                            // GetNotPaid cannot be applied twice.
                            if (clientTransaction.AppliedDetails.Any(x => x.AppliedToId == entry.Id))
                            {
                                continue;
                            }

                            // Each open invoice gets a zero-amount placeholder in oldest-first
                            // order; AutoApplyPayment below works on these details to spread the
                            // payment.
                            var applied = new AppliedDetail(context)
                            {
                                AppliedToRef = entry,
                                Amount = 0m,
                                SourceRef = clientTransaction,
                            };
                            clientTransaction.AppliedDetails.Add(applied);
                        }
                    }

                    // Runs even when no invoices were found, leaving the payment with no applied
                    // details.
                    BTSubLedgerTransaction.AutoApplyPayment(clientTransaction);

                    if (!clientTransaction.IsValid())
                    {
                        throw new Exception("Les données ne sont pas valides - ClientTransaction : " + String.Join(Environment.NewLine, clientTransaction.ValidationManager.GetErrorMessages()));
                    }

                    // Kept on the tuple so the GL grouping and the file content can read this
                    // payment's matter, amount and number.
                    item.Payment = clientTransaction;
                    transactions.Add(clientTransaction);
                }

                // One GL transaction per distinct scheduled NextDate, so schedules due on the same
                // day share a single posting.
                foreach (var entry in tuple.GroupBy(x => x.PPA.NextDate))
                {
                    // All members of the group share NextDate, so the first one is enough to date
                    // the transaction.
                    var PPA = entry.First().PPA;

                    var gltrans = new GLTransaction(context)
                    {
                        TransType = GLTransactionType.AR_PPA,
                        TransDate = new DateTime?(DateTime.Today).GetNewest(PPA.NextDate),
                        Description = string.Format(CoreStrings.TxtPPAGLDescription, bacthPrefix),
                        Reference = bacthPrefix
                    };

                    // When the posting date was moved away from the scheduled date, the scheduled
                    // date is appended in parentheses so it stays visible.
                    if (gltrans.TransDate != PPA.NextDate)
                    {
                        gltrans.Description += String.Format(" ({0})", (PPA.NextDate ?? DateTime.Today).ToShortDateString());
                    }

                    // Records the batch prefix, the number of payments and their total with two
                    // decimals, e.g. 3 payments totalling 1234.5 are shown as "1234.50".
                    gltrans.Notes.Add(new Note(context)
                    {
                        Value = string.Format(CoreStrings.TxtPPAGLNote, bacthPrefix, entry.Count(), entry.Sum(x => x.PPA.NextAmount).ToString("0.00")),
                        Date = DateTime.Today
                    });

                    // Receivables are credited per InfoBureauId of the matter. For example,
                    // payments of 100 and 50 in one bureau and 25 in another give credits of 150
                    // and 25.
                    foreach (var key in entry.GroupBy(x => x.Payment.MatterRef.InfoBureauId))
                    {
                        decimal amag = key.Sum(x => x.Payment.TotalPayAmount);
                        gltrans.ApplyAmount(GLAccount.AccountNumber.AccountsReceivable, key.Key, Math.Abs(amag), GLBalanceKind.Credit, true, false);
                    }

                    decimal amount = Math.Abs(entry.Sum(x => x.Payment.TotalPayAmount));
                    // The PPA account is debited with the group total, which matches the bureau
                    // credits above: 175 in the example.
                    gltrans.ApplyAmount(account, amount, GLBalanceKind.Debit, false, false);

                    if (!gltrans.IsValid())
                    {
                        throw new Exception("Les données ne sont pas valides - GLtransaction : " + String.Join(Environment.NewLine, gltrans.ValidationManager.GetErrorMessages()));
                    }

                    transactions.Add(gltrans);
                }

                var fileContent = BTCpa005.GetFileContent(context, tuple.Select(x => new Tuple<PPAInfo, string>(x.PPA, x.Payment.Number)), fileNoFormatted);

                // After the file content is built, each schedule is advanced to its next month, or
                // closed once it would pass EndDate.
                foreach (var PPAInfo in tuple)
                {
                    // Reloads a fresh copy by id so only the schedule fields change on the object
                    // that gets saved; LastAmount comes from that stored copy's NextAmount.
                    var newPPAInfo = Singleton<PPAInfoCreator>.Instance.Create(PPAInfo.PPA.Id, context);
                    newPPAInfo.LastAmount = new Decimal?(newPPAInfo.NextAmount);
                    newPPAInfo.LastDate = newPPAInfo.NextDate;

                    // Counted from the batch's in-memory NextDate; AddMonths clamps the day, so a
                    // 31st lands on the last day of a shorter month.
                    newPPAInfo.NextDate = new DateTime?(PPAInfo.PPA.NextDate.Value.AddMonths(1));
                    if (newPPAInfo.NextDate.Value > newPPAInfo.EndDate)
                    {
                        newPPAInfo.NextDate = new DateTime?();
                    }
                    // The next instalment goes back to the schedule's regular Amount.
                    newPPAInfo.NextAmount = PPAInfo.PPA.Amount;

                    if (!newPPAInfo.IsValid())
                    {
                        throw new Exception("Les données ne sont pas valides - PPAInfo : " + String.Join(Environment.NewLine, newPPAInfo.ValidationManager.GetErrorMessages()));
                    }

                    transactions.Add(newPPAInfo);
                }

                // The time stamp to the second keeps file names of separate batches with the same
                // prefix apart.
                string name = bacthPrefix + "-" + DateTime.Now.ToString("yyyy-MM-dd-HHmmss") + ".txt";

                // Only the file-system branch uses this folder; the web branch stores the content
                // as a document attached to the matter instead.
                string filePath = new JCJaltetroPathBuilder(context).GetBusinessObjectPath(matter);
                if (context.Environment == ContextEnvironment.ApiWeb)
                {
                    using (MemoryStream mstream = new MemoryStream())
                    using (TextWriter writer = new StreamWriter(mstream, Encoding.GetEncoding(1252)))
                    {
                        writer.Write(fileContent);
                        writer.Flush();
                        // The writer is flushed before the stream is rewound, so the document gets
                        // the whole content.
                        mstream.Position = 0;
                        BTJaltetro.CreateJALTETRODoc(out result, matter, name, mstream, "", JaltetroDocSavingMethod.LocalCopy, "WEB");
                    }
                }
                else
                {
                    // Outside ApiWeb the file goes straight to the matter's folder and result
                    // stays null.
                    name = Path.Combine(filePath, name);
                    using (FileStream fstream = new FileStream(name, FileMode.OpenOrCreate, FileAccess.Write))
                    using (TextWriter writer = new StreamWriter(fstream, Encoding.GetEncoding(1252)))
                    {
                        writer.Write(fileContent);
                        writer.Flush();
                    }
                }
            }

            // save Documents and transactions in same database transactions
            if (context.Storage.Transaction(() =>
                {
                    // Holds the id of the first saved sub-ledger transaction; it stays 0 until
                    // that save, so the first payment itself gets no SrcTransId.
                    int id = 0;
                    DataObjects.Status saveResult = DataObjects.Status.Success;
                    foreach (var entry in transactions)
                    {
                        if (id > 0)
                        {
                            if (entry is SubLedgerTransaction)
                            {
                                // Every later payment in the batch is linked back to the first
                                // payment through SrcTransId.
                                entry.CastTo<SubLedgerTransaction>().SrcTransId = id;
                            }

                            if (entry is GLTransaction)
                            {
                                // Every GL transaction points at the first payment as its
                                // reference object, typed as a ClientTransaction.
                                entry.CastTo<GLTransaction>().RefObjectId = id;
                                entry.CastTo<GLTransaction>().RefObjectClassId = ClassIds.Get(typeof(ClientTransaction));
                            }
                        }
                        // The first failing save stops the loop, and its status becomes the result
                        // of the whole storage transaction.
                        saveResult = entry.Save();
                        if (saveResult != DataObjects.Status.Success)
                        {
                            return saveResult;
                        }

                        if (id == 0 && entry is SubLedgerTransaction)
                        {
                            id = entry.Id;
                        }
                    }
                    // The counter is moved forward in the same transaction, so the file number is
                    // only consumed when every save succeeded.
                    if (!ledger.SetPPANextFileNo(fileNo + 1))
                    {
                        return DataObjects.Status.InvalidArguments;
                    }
                    return DataObjects.Status.Success;
                }) != DataObjects.Status.Success)
            {
                // The stored web document was created before the save, so it is removed again when
                // the save fails; the caller then gets an exception, not a document.
                if (result != null)
                {
                    result.Delete();
                    result = null;
                }
                throw new Exception("Erreur lors de la sauvegarde");
            }
            return result;
        }

        /// <summary>
        /// Supplier side of the batch: payments are SupplierTransactions, the GL side is AP_PPA
        /// with the debit and credit sides swapped, a separate credit file counter is used, and
        /// schedules are cleared instead of advanced. The saved payments are returned through
        /// outTransactions.
        /// </summary>
        public static JaltetroDoc GenerateSupplierPPA(Context context, IEnumerable<PPAInfo> ppas, out IEnumerable<SubLedgerTransaction> outTransactions)
        {
            // Stays null if the method throws; it is set only after a successful save.
            outTransactions = null;
            JaltetroDoc result = null;
            string message = "";
            List<BusinessObject> transactions = new List<BusinessObject>();
            LedgerModule ledger = LedgerModule.GetLedgerModule(context);
            GLAccount account = BTGL.GetAccount(ledger.PPALedgerAccount, context);
            if (account == null)
            {
                throw new Exception("Invalid PPALedgerAccount");
            }

            int matterId = 0;
            if (!int.TryParse(ledger.PPAFileMatterId, out matterId))
            {
                throw new Exception("Invalid PPAFileMatterId"); ;
            }

            var matter = Singleton<MatterCreator>.Instance.Create(matterId, context);

            if (matter == null)
            {
                throw new Exception("Invalid PPAFileMatterId"); ;
            }

            // Supplier batches use their own counter, which is stored again below with
            // SetPPACreditNextFileNo.
            var fileNo = ledger.GetPPACreditNextFileNo();
            using (new OverrideCurrentUICulture(BTInfoBureau.GetOfficeCulture(context)))
            {
                string fileNoFormatted = fileNo.ToString("0000");
                string bacthPrefix = string.Format(CoreStrings.TxtPPABatch, fileNoFormatted);

                if (!BTCpa005.IsValid(context, ppas, out message))
                {
                    throw new Exception(message);
                }

                int i = 1;

                var subLedbatchDescription = string.Format(CoreStrings.TxtSPASubLedgerDescription, DateTime.Today.ToShortDateString());
                var tuple = ppas.OrderBy(x => x.NextDate).ThenBy(x => x.MatterId).Select(x => new PPATuple(x)).ToList();

                foreach (var item in tuple)
                {
                    var info = item.PPA;
                    var number = bacthPrefix + "-" + i++;

                    var supplierTransaction = new SupplierTransaction(context)
                    {
                        TransDate = new DateTime?(DateTime.Today).GetNewest(info.NextDate),
                        TransMode = SubLedgerTransactionMode.DirectDeposit,
                        TransType = SubLedgerTransactionType.SupplierPayment,
                        TotalPayAmount = info.NextAmount,
                        TotalTransAmount = 0m,
                        Taxes = null,
                        Number = number,
                        Reference = number,
                        Description = subLedbatchDescription,
                        Balance = -info.NextAmount,
                        MatterRef = info.MatterRef,
                        ActorRef = BTIntervenor.GetClient(info.MatterRef)?.Actor,
                        MainAccountRef = account
                    };

                    // The candidate transactions are those types that
                    // GetAppliableToTransactionType allows for a supplier payment, limited to this
                    // matter.
                    var availables = BTSubLedgerTransaction.GetNotPaid(BTSubLedgerTransaction.GetAppliableToTransactionType(supplierTransaction.TransType), new[] { supplierTransaction.MatterId }, 0, context);

                    if (availables != null)
                    {
                        // A stored application plan is reused only when its Amount equals this
                        // payment, its Date equals NextDate, and every positive planned line fits
                        // in an open transaction's balance.
                        bool exactCountIsAvailable = false;
                        if (info.AppliedDetails != null && info.AppliedDetails.Amount.AmountEqual(info.NextAmount) && info.AppliedDetails.Date == info.NextDate && info.AppliedDetails.ApplicableTransactions != null)
                        {
                            // For example, a planned 100 against a transaction with balance 80, or
                            // against an id missing from the open list, makes the check false and
                            // falls back to automatic application.
                            exactCountIsAvailable = info.AppliedDetails.ApplicableTransactions.Where(x => x.AppliedAmount.AmountIsPositive(false)).All(x =>
                            {
                                var source = availables.FirstOrDefault(y => y.Id == x.AppliedToId);
                                return source != null && source.Balance >= x.AppliedAmount;
                            });
                        }
                        if (exactCountIsAvailable)
                        {
                            foreach (var entry in info.AppliedDetails.ApplicableTransactions.Where(x => x.AppliedAmount.AmountIsPositive(false)))
                            {
                                var applied = new AppliedDetail(context)
                                {
                                    AppliedToRef = availables.FirstOrDefault(y => y.Id == entry.AppliedToId),
                                    Amount = entry.AppliedAmount,
                                    SourceRef = supplierTransaction,
                                };
                                // Planned lines keep their stored amounts instead of starting at
                                // zero like the automatic path.
                                applied.SpreadAmountByRatio(true);
                                supplierTransaction.AppliedDetails.Add(applied);
                            }
                        }
                        else
                        {
                            // Same oldest-first, id-tiebreak placeholder list as the client batch,
                            // used when there is no usable plan.
                            foreach (var entry in availables.OrderBy(x => x.TransDate.GetValueOrDefault().ToString("yyyyMMdd") + x.Id.ToString().PadLeft(20, '0')))
                            {
                                if (supplierTransaction.AppliedDetails.Any(x => x.AppliedToId == entry.Id))
                                {
                                    continue;
                                }

                                var applied = new AppliedDetail(context)
                                {
                                    AppliedToRef = entry,
                                    Amount = 0m,
                                    SourceRef = supplierTransaction,
                                };
                                supplierTransaction.AppliedDetails.Add(applied);
                            }
                            BTSubLedgerTransaction.AutoApplyPayment(supplierTransaction);
                        }
                    }

                    if (!supplierTransaction.IsValid())
                    {
                        throw new Exception("Les données ne sont pas valides - ClientTransaction : " + String.Join(Environment.NewLine, supplierTransaction.ValidationManager.GetErrorMessages()));
                    }

                    item.Payment = supplierTransaction;
                    transactions.Add(supplierTransaction);
                }

                // Groups by the computed posting date, not by NextDate, so schedules whose dates
                // resolve to the same TransDate share one GL transaction.
                foreach (var entry in tuple.GroupBy(x => new DateTime?(DateTime.Today).GetNewest(x.PPA.NextDate)))
                {
                    var PPA = entry.First().PPA;

                    var gltrans = new GLTransaction(context)
                    {
                        TransType = GLTransactionType.AP_PPA,
                        TransDate = new DateTime?(DateTime.Today).GetNewest(PPA.NextDate),
                        Description = string.Format(CoreStrings.TxtSPAGLDescription, bacthPrefix)
                    };

                    // The minimum and maximum are taken over the whole batch, not just this group;
                    // a missing NextDate counts as today.
                    DateTime? min = tuple.Select(x => x.PPA.NextDate.GetValueOrDefault(DateTime.Today)).Min();
                    DateTime? max = tuple.Select(x => x.PPA.NextDate.GetValueOrDefault(DateTime.Today)).Max();
                    if (gltrans.TransDate != min)
                    {
                        // One distinct date adds a single date, and a spread adds a from/to range
                        // built from TxtFromTo.
                        if (min == max)
                        {
                            gltrans.Description += String.Format(" ({0})", min.Value.ToShortDateString());
                        }
                        else
                        {
                            gltrans.Description += String.Format(" (" + CoreStrings.TxtFromTo.ToLower() + ")", min.Value.ToShortDateString(), max.Value.ToShortDateString());
                        }
                    }

                    gltrans.Notes.Add(new Note(context)
                    {
                        Value = string.Format(CoreStrings.TxtPPAGLNote, bacthPrefix, entry.Count(), entry.Sum(x => x.PPA.NextAmount).ToString("0.00")),
                        Date = DateTime.Today
                    });
                    gltrans.Reference = bacthPrefix;

                    // Payables are debited per InfoBureauId; for example, bureau sums of 100 and
                    // 40 give two debits that balance the 140 credit below.
                    foreach (var key in entry.GroupBy(x => x.Payment.MatterRef.InfoBureauId))
                    {
                        decimal amag = key.Sum(x => x.Payment.TotalPayAmount);
                        gltrans.ApplyAmount(GLAccount.AccountNumber.AccountsPayable, key.Key, Math.Abs(amag), GLBalanceKind.Debit, true, false);
                    }

                    decimal amount = Math.Abs(entry.Sum(x => x.Payment.TotalPayAmount));
                    // The PPA account takes the credit side here, the reverse of the client batch.
                    gltrans.ApplyAmount(account, amount, GLBalanceKind.Credit, false, false);

                    if (!gltrans.IsValid())
                    {
                        throw new Exception("Les données ne sont pas valides - GLtransaction : " + String.Join(Environment.NewLine, gltrans.ValidationManager.GetErrorMessages()));
                    }

                    transactions.Add(gltrans);
                }

                var fileContent = BTCpa005.GetFileContent(context, tuple.Select(x => new Tuple<PPAInfo, string>(x.PPA, x.Payment.Number)), fileNoFormatted);

                // Supplier schedules are not rolled forward: the paid instalment moves to Last*,
                // NextDate is cleared and NextAmount is set to zero.
                foreach (var PPAInfo in tuple)
                {
                    // reset calc fields for database update
                    var newPPAInfo = Singleton<PPAInfoCreator>.Instance.Create(PPAInfo.PPA.Id, context);
                    newPPAInfo.LastAmount = new Decimal?(newPPAInfo.NextAmount);
                    newPPAInfo.LastDate = newPPAInfo.NextDate;
                    newPPAInfo.NextDate = null;
                    newPPAInfo.NextAmount = 0m;

                    if (!newPPAInfo.IsValid())
                    {
                        throw new Exception("Les données ne sont pas valides - PPAInfo : " + String.Join(Environment.NewLine, newPPAInfo.ValidationManager.GetErrorMessages()));
                    }

                    transactions.Add(newPPAInfo);
                }

                string name = bacthPrefix + "-" + DateTime.Now.ToString("yyyy-MM-dd-HHmmss") + ".txt";

                string filePath = new JCJaltetroPathBuilder(context).GetBusinessObjectPath(matter);
                if (context.Environment == ContextEnvironment.ApiWeb)
                {
                    using (MemoryStream mstream = new MemoryStream())
                    using (TextWriter writer = new StreamWriter(mstream, Encoding.GetEncoding(1252)))
                    {
                        writer.Write(fileContent);
                        writer.Flush();
                        mstream.Position = 0;
                        BTJaltetro.CreateJALTETRODoc(out result, matter, name, mstream, "", JaltetroDocSavingMethod.LocalCopy, "WEB");
                    }
                }
                else
                {
                    // Outside ApiWeb the file is written to the matter's folder and result stays
                    // null.
                    name = Path.Combine(filePath, name);
                    using (FileStream fstream = new FileStream(name, FileMode.OpenOrCreate, FileAccess.Write))
                    using (TextWriter writer = new StreamWriter(fstream, Encoding.GetEncoding(1252)))
                    {
                        writer.Write(fileContent);
                        writer.Flush();
                    }
                }
            }

            // save Documents and transactions in same database transactions
            if (context.Storage.Transaction(() =>
            {
                int id = 0;
                DataObjects.Status saveResult = DataObjects.Status.Success;
                foreach (var entry in transactions)
                {
                    // Same linking as the client save: later payments point at the first payment,
                    // and GL transactions reference it typed as a SupplierTransaction.
                    if (id > 0)
                    {
                        if (entry is SubLedgerTransaction)
                        {
                            entry.CastTo<SubLedgerTransaction>().SrcTransId = id;
                        }

                        if (entry is GLTransaction)
                        {
                            entry.CastTo<GLTransaction>().RefObjectId = id;
                            entry.CastTo<GLTransaction>().RefObjectClassId = ClassIds.Get(typeof(SupplierTransaction));
                        }
                    }
                    saveResult = entry.Save();
                    if (saveResult != DataObjects.Status.Success)
                    {
                        return saveResult;
                    }

                    if (id == 0 && entry is SubLedgerTransaction)
                    {
                        id = entry.Id;
                    }
                }

                // The credit counter moves forward in the same transaction as the saves.
                if (!ledger.SetPPACreditNextFileNo(fileNo + 1))
                {
                    return DataObjects.Status.InvalidArguments;
                }
                return DataObjects.Status.Success;
            }) != DataObjects.Status.Success)
            {
                if (result != null)
                {
                    result.Delete();
                    result = null;
                }
                throw new Exception("Erreur lors de la sauvegarde");
            }
            // Read after saving so each payment has its id; the ordering runs lazily over the
            // saved list when enumerated.
            outTransactions = transactions.OfType<SupplierTransaction>().OrderBy(x => x.Id);
            return result;
        }

        /// <summary>
        /// Runs the Generate methods' configuration and BTCpa005 checks plus schedule checks
        /// without writing anything. Every failure is caught and returned as its message, so
        /// callers test the returned text instead of catching.
        /// </summary>
        public static string ValidatePPA(Context context, IEnumerable<PPAInfo> ppas)
        {
            string result = "";
            try
            {
                LedgerModule ledger = LedgerModule.GetLedgerModule(context);
                GLAccount account = BTGL.GetAccount(ledger.PPALedgerAccount, context);
                if (account == null)
                {
                    throw new Exception("Invalid PPALedgerAccount");
                }

                int matterId = 0;
                if (!int.TryParse(ledger.PPAFileMatterId, out matterId))
                {
                    throw new Exception("Invalid PPAFileMatterId"); ;
                }

                var matter = Singleton<MatterCreator>.Instance.Create(matterId, context);

                if (matter == null)
                {
                    throw new Exception("Invalid PPAFileMatterId"); ;
                }

                // Only when a schedule fails the check with argument 0 are the checks with
                // arguments 1, 2 and 3 run. They give the date, amount and matter messages, each
                // listing the affected matter numbers.
                if (ppas.Where(x => !x.CanExecutePayment(0)).Any())
                {
                    var message = new List<string>();
                    var invalidDates = ppas.Where(x => !x.CanExecutePayment(1));
                    if (invalidDates.Any())
                    {
                        message.Add(string.Format(CoreStrings.PPAInvalidDateConfig, string.Join(", ", invalidDates.Select(x => x.MatterRef.Number))));
                    }

                    var invalidAmounts = ppas.Where(x => !x.CanExecutePayment(2));
                    if (invalidAmounts.Any())
                    {
                        message.Add(string.Format(CoreStrings.PPAInvalidAmountConfig, string.Join(", ", invalidAmounts.Select(x => x.MatterRef.Number))));
                    }

                    var invalidMatters = ppas.Where(x => !x.CanExecutePayment(3));
                    if (invalidMatters.Any())
                    {
                        message.Add(string.Format(CoreStrings.PPAInvalidMatterConfig, string.Join(", ", invalidMatters.Select(x => x.MatterRef.Number))));
                    }
                    // Messages are joined one per line, so several problem kinds are reported in a
                    // single error.
                    throw new Exception(string.Join(Environment.NewLine, message));
                }

                // Rejects a batch with any NextDate more than 14 days after today; a missing
                // NextDate becomes DateTime.MinValue and passes this test.
                if (ppas.Where(x => x.NextDate.GetValueOrDefault() > DateTime.Today.AddDays(14)).Any())
                {
                    throw new Exception(CoreStrings.PPA14daysError);
                }

                // On success the method returns whatever message IsValid wrote into result, not
                // necessarily an empty string.
                if (!BTCpa005.IsValid(context, ppas, out result))
                {
                    throw new Exception(result);
                }
            }
            catch (Exception ex)
            {
                result = ex.Message;
            }
            return result;
        }

        /// <summary>
        /// Never returns null: when no PPAInfo loads for the matter, an unsaved new one with only
        /// MatterId set is returned.
        /// </summary>
        public static PPAInfo GetPPAInfo(Context context, int matterId)
        {
            var result = new PPAInfo(context);
            if (result.Load(new Criterion(LedgerEntity.PPAInfo, PPAInfoAttributes.MatterId, matterId)) != DataObjects.Status.Success)
            {
                // A fresh object replaces the one whose failed Load may have left it partly
                // filled.
                result = new PPAInfo(context);
                result.MatterId = matterId;
            }
            return result;
        }
    }
}
