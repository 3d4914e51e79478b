/*
 * Reverses and deletes sub-ledger transactions, builds unsaved provisional invoices with their GL
 * transaction, and builds GL transactions and their description text for each transaction type.
 * DoReverseTransaction and DeleteTransaction gather objects into toDelete and toSave lists and
 * then run one storage transaction that performs every delete before any save, stopping at the
 * first status other than Success. CreateProvisionalInvoice sums activity amounts, posts credits
 * per activity, lets SetFees and PostTaxesToGL handle taxes, and then debits the client account
 * with the invoice total. CreateGLTransaction dispatches on TransType to per-type builders, and
 * those builders take their text from GetGLEntryDescription.
 */
using OBVATO.Classes;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.MetaData;
using OBVATO.Core.Runtime.Exceptions;
using OBVATO.Core.Storage;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace OBVATO.Core.BusinessTools.Ledger
{
    public static partial class BTSubLedgerTransaction
    {
        #region Private Methods
        /// <summary>
        /// Marks the original as canceled and builds a reversing copy that is also saved, unless
        /// the transaction is a SupplierPayment in DirectDeposit mode. It unlinks or deletes
        /// invoiced activities, deletes applied details that touch the original, and renames
        /// invoice documents from the old number to the copy's number. Returns
        /// InsufficiantPrivilege for immutable transactions, otherwise the status of the storage
        /// transaction.
        /// </summary>
        private static Status DoReverseTransaction(SubLedgerTransaction transactionOriginal)
        {
            string noFact = "";

            // The immutability check comes before any change, so a refused reversal leaves every
            // object untouched.
            if (TransactionIsImmutable(transactionOriginal, out noFact))
                return Status.InsufficiantPrivilege;

            List<BusinessObject> toSave = new List<BusinessObject>();
            List<BusinessObject> toDelete = new List<BusinessObject>();
           
            // The copy shares the original's Context, so it is saved and refreshed through the
            // same storage as the other objects.
            ClientTransaction transactionCopy = new ClientTransaction(transactionOriginal.Context);
            transactionCopy.CopyFrom(transactionOriginal, false, null, true);
            // The reversal is dated on the day it is performed, not on the original's date.
            transactionCopy.TransDate = DateTime.Today;
 
            transactionOriginal.IsCanceled = true;

            // The original must be the first item, because the copy is later inserted at index 1
            // so that it is saved right after the original.
            toSave.Add(transactionOriginal);

            // Loops over a list taken with ToList, so the loop does not depend on later changes to
            // the collection.
            foreach (Activity activity in transactionOriginal.InvoicedActivities.ToList())
            {
                // Every invoiced activity loses its invoice link and pricing mode, whether it ends
                // up in toDelete or toSave.
                activity.Invoice = null;
                activity.PricingModeSystemId = null;

                // Activities whose definition SystemId is 12, 13, 14, 15 or 26 are always deleted,
                // whatever transaction created them.
                if (activity.Definition.SystemId == 15 || activity.Definition.SystemId == 14 || activity.Definition.SystemId == 13 || activity.Definition.SystemId == 12 || activity.Definition.SystemId == 26)
                {
                    toDelete.Add(activity);
                }
                else if (activity.SrcTransId == transactionOriginal.Id)
                {
                    // Activities created by this transaction (their SrcTransId is its Id) are
                    // deleted instead of being unlinked.
                    toDelete.Add(activity);
                }
                else
                {
                    // Outlay activities that are kept get their pre-invoice amount back; other
                    // kept activities keep their current Amount.
                    if (activity.Definition.IsOutlay)
                        activity.Amount = activity.AmountBeforeInvoice;

                    toSave.Add(activity);
                }
            }

            // For these three types, loads from storage every activity whose SrcTransId is the
            // original's Id, including ones that are not invoiced, so none is left behind.
            if (transactionCopy.TransType == SubLedgerTransactionType.ProvisionalInvoice || transactionCopy.TransType == SubLedgerTransactionType.SupplierPurchase || transactionCopy.TransType == SubLedgerTransactionType.SupplierRefund)
            {
                ActivityCollection activities = new ActivityCollection(transactionOriginal.Context);
                activities.Load(new Criterion(EventEntity.Activity, ActivityAttributes.SrcTransId, transactionOriginal.Id, Criterion.Operators.Equal), 0, 0);

                // Skips activities already queued, matching on both ClassId and Id, so the same
                // object is not deleted twice.
                foreach (Activity activity in activities.Where(x => !toDelete.Any(y => x.ClassId == y.ClassId && x.Id == y.Id)))
                    toDelete.Add(activity);
            }

            if (transactionCopy.TransType == SubLedgerTransactionType.Invoice)
            {
                // For invoices, the trust withdrawals listed on the copy are also deleted.
                toDelete.AddRange(transactionCopy.CastTo<ClientTransaction>().InvoiceTrustWithdrawals);
            }

            // The first criterion carries And as its leading operator and the second is joined
            // with Or, so the filter matches applied details where the original is either the
            // target or the source.
            Criteria crit = new Criteria();
            crit.Add(new Criterion(LedgerEntity.AppliedDetail, AppliedDetailAttributes.AppliedToId, transactionOriginal.Id, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            crit.Add(new Criterion(LedgerEntity.AppliedDetail, AppliedDetailAttributes.SourceId, transactionOriginal.Id, Criterion.Operators.Equal), Criteria.LogicalOperartors.Or);

            AppliedDetailCollection or = new AppliedDetailCollection(transactionCopy.Context);
            or.Load(crit, 0, 0);

            // Every existing application of or to the original is deleted, so the balances reset
            // below start from the full total.
            foreach (var ad in or)
                toDelete.Add(ad);

            // Captured before Reverse runs; the renaming below replaces this text with the copy's
            // Number as it stands after the reversal.
            string oldRef = transactionCopy.Number;

            // The copy is skipped only when both conditions hold. For example, a SupplierPayment
            // by Check still gets a reversing copy, and a DirectDeposit SupplierPayment is still
            // canceled and has its deletions made, but it gets no copy.
            if (transactionCopy.TransType != SubLedgerTransactionType.SupplierPayment || transactionCopy.TransMode != SubLedgerTransactionMode.DirectDeposit)
            {
                transactionCopy.Reverse(false);
                // The copy and the original are each set back to their full total and marked
                // unpaid before the new applied detail links them.
                transactionCopy.Balance = transactionCopy.TotalTransAmount;
                transactionCopy.IsPaid = false;

                transactionOriginal.Balance = transactionOriginal.TotalTransAmount;
                transactionOriginal.IsPaid = false;
      
                // The new immutable applied detail applies the copy to the original for the
                // original's full total, replacing the details queued for deletion.
                AppliedDetail newAppliedD = new AppliedDetail(transactionCopy.Context);
                newAppliedD.SourceRef = transactionCopy;
                newAppliedD.AppliedToRef = transactionOriginal;
                newAppliedD.Immutable = true;
                newAppliedD.Amount = transactionOriginal.TotalTransAmount;
                newAppliedD.SpreadAmountByRatio(false);
                transactionCopy.AppliedDetails.Add(newAppliedD);

                // Index 1 places the copy right after the original, so both are saved before any
                // activity or document.
                toSave.Insert(1, transactionCopy);
            }
                     
            // For invoice-like types that have an Invoice, the stored invoice document is renamed
            // by plain text replacement. For example, if oldRef is "A12" and the copy's Number is
            // "B7", the name "Inv_A12.pdf" becomes "Inv_B7.pdf".
            if (transactionOriginal.TransType == SubLedgerTransactionType.Invoice || transactionOriginal.TransType == SubLedgerTransactionType.ProvisionalInvoice || transactionOriginal.TransType == SubLedgerTransactionType.Credit || transactionOriginal.TransType == SubLedgerTransactionType.Radiation)
            {
                if (transactionOriginal.Invoice != null)
                {
                    // When a JaltetroDocId is set, the document object is renamed and queued for
                    // saving, and FilePath takes the new name. Otherwise, only a file path that is
                    // not empty is considered.
                    if (transactionOriginal.Invoice.JaltetroDocId.HasValue)
                    {
                        JaltetroDoc doc = OBVATO.Utilities.Singleton<JaltetroDocCreator>.Instance.Create(transactionOriginal.Invoice.JaltetroDocId.Value, transactionOriginal.Context);

                        if (doc != null)
                        {
                            doc.Name = doc.Name.Replace(oldRef, transactionCopy.Number);
                            toSave.Add(doc);

                            transactionOriginal.Invoice.FilePath = doc.Name;
                        }
                    }
                    else
                    {
                        if (!String.IsNullOrEmpty(transactionOriginal.Invoice.FilePath))
                        {
                            var filePath = transactionOriginal.Invoice.FilePath.Replace(oldRef, transactionCopy.Number);

                            // The file is moved only if it exists at the old path, and the move
                            // takes effect on disk at once, ahead of the storage transaction that
                            // saves the new path.
                            if (File.Exists(transactionOriginal.Invoice.FilePath))
                            {
                                File.Move(transactionOriginal.Invoice.FilePath, filePath);
                                transactionOriginal.Invoice.FilePath = filePath;
                            }
                        }
                    }

                    // The LEDESJaltetroDocId and LEDESFilePath pair is handled in the same way as
                    // the main document, on its own, so each of the two may take a different
                    // branch.
                    if (transactionOriginal.Invoice.LEDESJaltetroDocId.HasValue)
                    {
                        JaltetroDoc doc = OBVATO.Utilities.Singleton<JaltetroDocCreator>.Instance.Create(transactionOriginal.Invoice.LEDESJaltetroDocId.Value, transactionOriginal.Context);

                        if (doc != null)
                        {
                            doc.Name = doc.Name.Replace(oldRef, transactionCopy.Number);
                            toSave.Add(doc);

                            transactionOriginal.Invoice.LEDESFilePath = doc.Name;
                        }
                    }
                    else
                    {
                        if (!String.IsNullOrEmpty(transactionOriginal.Invoice.LEDESFilePath))
                        {
                            var filePath = transactionOriginal.Invoice.LEDESFilePath.Replace(oldRef, transactionCopy.Number);

                            if (File.Exists(transactionOriginal.Invoice.LEDESFilePath))
                            {
                                File.Move(transactionOriginal.Invoice.LEDESFilePath, filePath);
                                transactionOriginal.Invoice.LEDESFilePath = filePath;
                            }
                        }
                    }
                }
            }


            // Runs all deletes first, then all saves, inside one storage transaction. The first
            // status other than Success is returned at once, and the remaining objects are not
            // processed.
            var status = transactionCopy.Context.Storage.Transaction(() =>
            {
                foreach (BusinessObject bo in toDelete)
                {
                    var result = bo.Delete();

                    if (result != Status.Success)
                        return result;
                }

                foreach (BusinessObject bo in toSave)
                {
                    // Activities are unlinked again right before saving, so each saved activity
                    // has no invoice and no pricing mode at the moment it is written.
                    if (bo is Activity)
                    {
                        var act = (bo as Activity);
                        act.Invoice = null;
                        act.PricingModeSystemId = null;
                    }

                    var result = bo.Save();

                    if (result != Status.Success)
                        return result;
                }

                return Status.Success;
            }, true, false);

            // The copy is refreshed whatever status was returned, then that status is passed back
            // to the caller.
            transactionCopy.Refresh();

            return status;
        }

        /// <summary>
        /// Refuses immutable transactions. Otherwise it deletes every transaction returned by
        /// GetLinkedTransactions inside one storage transaction and stops at the first delete that
        /// does not return Success.
        /// </summary>
        public static Status DeleteTransaction(SubLedgerTransaction transaction)
        {
            string noFact = "";

            if (TransactionIsImmutable(transaction, out noFact))
                return Status.InsufficiantPrivilege;

            List<BusinessObject> toSave = new List<BusinessObject>();
            List<BusinessObject> toDelete = new List<BusinessObject>();

            IEnumerable<SubLedgerTransaction> links = GetLinkedTransactions(transaction);

            toDelete.AddRange(links);

            var status = transaction.Context.Storage.Transaction(() =>
            {
                foreach (BusinessObject bo in toDelete)
                {
                    var result = bo.Delete();

                    if (result != Status.Success)
                        return result;
                }

                foreach (BusinessObject bo in toSave)
                {
                    if (bo is Activity)
                    {
                        var act = (bo as Activity);
                        act.Invoice = null;
                        act.PricingModeSystemId = null;
                    }

                    var result = bo.Save();

                    if (result != Status.Success)
                        return result;
                }

                return Status.Success;
            }, true, false);

            transaction.Refresh();

            return status;
        }

        /// <summary>
        /// Credits each tax's ReceivedGLAccount with its computed tax when that amount is not zero.
        /// Then, if an adjustment list was given and the tax has a ReceivedGLAccountId, it adds one
        /// separate adjustment posting for the first tuple whose Item1 equals the tax Id.
        /// </summary>
        private static void PostTaxesToGL(IEnumerable<TaxDetails> taxes, GLTransaction transGL, List<Tuple<int, decimal>> taxesAdjustment)
        {
            Context context = transGL.Context;

            foreach (TaxDetails tax in taxes)
            {
                Tax baseTax = tax.GetTax(transGL.Context);

                if (tax.ComputedTax.AmountIsNotZero())
                    transGL.ApplyAmount(baseTax.ReceivedGLAccount, tax.ComputedTax, GLBalanceKind.Credit, true, false);

                if (taxesAdjustment != null && taxesAdjustment.Any())
                {
                    if (baseTax.ReceivedGLAccountId.HasValue)
                    {
                        // Only the first tuple matching this tax's Id is used, so any further
                        // entries for the same tax are ignored.
                        Tuple<int, decimal> taxAdjust = taxesAdjustment.FirstOrDefault(x => x.Item1 == baseTax.Id);

                        if (taxAdjust != null && taxAdjust.Item2.AmountIsNotZero())
                        {
                            GLPosting posting = new GLPosting(context);
                            GLPostingTaxMetaData taxMetaData = new GLPostingTaxMetaData();
                            taxMetaData.IsAdjustment = true;
                            posting.TaxMetaData = taxMetaData;
                            posting.AccountId = baseTax.ReceivedGLAccountId.Value;

                            // Zero adjustments were already excluded. A positive Item2 is posted
                            // as a credit; otherwise it becomes a debit of the negated value. For
                            // example, -2.50 becomes a debit of 2.50.
                            if (taxAdjust.Item2.AmountIsPositive(true))
                                posting.Credit = taxAdjust.Item2;
                            else
                                posting.Debit = -taxAdjust.Item2;

                            // The posting is marked as an adjustment in its tax metadata and has
                            // its own description built from the account name, which keeps it
                            // apart from the regular tax credit.
                            posting.EditedAccountDescription = $"Ajustement - {baseTax.ReceivedGLAccount.Name} perçue sur les ventes";
                            posting.TransactionRef = transGL;
                            transGL.Postings.Add(posting);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds an unsaved provisional invoice and its GL transaction from the given activities;
        /// the caller is responsible for saving them. Matter and actor come from the first
        /// activity, and First throws if the matter has no intervenor with the Client role. With no
        /// activities, MatterRef stays null and the system account is looked up with a null
        /// InfoBureauId.
        /// </summary>
        public static ClientTransaction CreateProvisionalInvoice(Context context, IEnumerable<Activity> activities, DateTime date, List<Tuple<int, decimal>> taxesAdjustments)
        {
            ClientTransaction invoice = new ClientTransaction(context);
            invoice.Number = CoreStrings.TxtInvoiceTempNo;
            invoice.TransMode = SubLedgerTransactionMode.Later;
            invoice.TransType = SubLedgerTransactionType.ProvisionalInvoice;
            invoice.TransDate = date;

            if (activities.Any())
            {
                invoice.MatterRef = activities.First().Matter;
                invoice.ActorRef = BTMatter.GetIntervenorFromMatterBySystemId(invoice.MatterRef, IntervenorRoleSystemIds.Client).First().Actor;
            }

            // Each activity amount goes into one of four totals, chosen by IsOutlay and
            // IsLegalFees. For example, a non-outlay legal-fees activity of 100 and an outlay
            // non-legal-fees activity of 40 give totalAmoundWithTaxForLegalAccount = 100 and
            // totalAmoundWithoutTaxForInfoAccount = 40.
            decimal totalAmoundWithoutTaxForLegalAccount = 0, totalAmoundWithoutTaxForInfoAccount = 0, totalAmoundWithTaxForLegalAccount = 0, totalAmoundWithTaxForInfoAccount = 0;

            GLTransaction glTrans = new GLTransaction(context);
            glTrans.TransType = GLTransactionType.AR_ProvisionalInvoice;
            glTrans.TransDate = invoice.TransDate;
            glTrans.Description = CoreStrings.TxtGLDescClientProvInvoice;

            if (invoice.MatterRef != null)
            {
                Intervenor interClient = null;

                // The description names the supplier intervenor for matters whose
                // MatterTypeSystemId is 14, and the client intervenor for every other matter.
                if (invoice.MatterRef.MatterTypeSystemId == 14)
                {
                    interClient = BTIntervenor.GetSupplier(invoice.MatterRef);
                }
                else
                {
                    interClient = BTIntervenor.GetClient(invoice.MatterRef);
                }

                glTrans.Description += string.Format(CoreStrings.TxtToMatter, invoice.MatterRef.Number, interClient.Actor.DisplayName);
            }

            var infobureauId = invoice.MatterRef?.InfoBureauId;
            // A zero-amount line for system account 103 is applied first. The same account
            // receives the invoice total as a debit at the end, after SetFees has run.
            GLAccount glClientAccount = BTGL.GetSystemAccount(context, 103, infobureauId);
            glTrans.ApplyAmount(glClientAccount, 0, GLBalanceKind.Default, true, false);

            foreach (Activity activity in activities)
            {
                // A null Amount counts as 0, and zero amounts are skipped entirely: they add to no
                // total and produce no GL line.
                decimal totalAmount = activity.Amount != null ? activity.Amount.Value : 0;

                if (totalAmount.AmountIsNotZero())
                {
                    if (!activity.Definition.IsOutlay)
                    {
                        if (activity.Definition.IsLegalFees)
                            totalAmoundWithTaxForLegalAccount += totalAmount;
                        else
                            totalAmoundWithoutTaxForLegalAccount += totalAmount;
                    }
                    else if (activity.Definition.IsLegalFees)
                        totalAmoundWithTaxForInfoAccount += totalAmount;
                    else
                        totalAmoundWithoutTaxForInfoAccount += totalAmount;

                    GLAccount glActivityAccount = BTGL.GetActivityGLAccount(activity.Definition, infobureauId);

                    // If the activity's definition has no GL account, its amount still counts in
                    // the totals but gets no credit line.
                    if (glActivityAccount != null)
                        glTrans.ApplyAmount(glActivityAccount, activity.Amount.Value, GLBalanceKind.Credit, true, false);
                }
            }

            // Taxes are computed from all activities at the invoice date. SetFees must run before
            // the final debit, because that debit reads invoice.TotalTransAmount.
            IEnumerable<TaxDetails> taxes = ComputeInvoiceTaxes(activities, date);
            invoice.SetFees(totalAmoundWithoutTaxForLegalAccount, totalAmoundWithoutTaxForInfoAccount, totalAmoundWithTaxForLegalAccount, totalAmoundWithTaxForInfoAccount, taxes, taxesAdjustments);
            PostTaxesToGL(taxes, glTrans, taxesAdjustments);

            glTrans.ApplyAmount(glClientAccount, invoice.TotalTransAmount, GLBalanceKind.Debit, true, false);

            // The GL transaction is only attached here; both objects are still unsaved when
            // returned.
            invoice.GLTransactionRef = glTrans;

            return invoice;
        }


        /// <summary>
        /// Payment and MultiPayment share one builder. Radiation is cast with "as", so a
        /// transaction that is not a ClientTransaction reaches its builder as null. Every type not
        /// listed returns null.
        /// </summary>
        public static GLTransaction CreateGLTransaction(SubLedgerTransaction trans)
        {
            if (trans.TransType == SubLedgerTransactionType.Payment)
                return CreateGLTransaction_FromPayment(trans);
            else if (trans.TransType == SubLedgerTransactionType.MultiPayment)
                return CreateGLTransaction_FromPayment(trans);
            else if (trans.TransType == SubLedgerTransactionType.Radiation)
                return CreateGLTransaction_FromRadiation(trans as ClientTransaction);
            else if (trans.TransType == SubLedgerTransactionType.Provision)
                return CreateGLTransaction_FromProvision(trans);
            else if (trans.TransType == SubLedgerTransactionType.Credit)
                return CreateGLTransaction_FromCredit(trans);
            else if (trans.TransType == SubLedgerTransactionType.Refund)
                return CreateGLTransaction_FromRefund(trans);
            else if (trans.TransType == SubLedgerTransactionType.NSF)
                return CreateGLTransaction_FromNSF(trans);
            else if (trans.TransType == SubLedgerTransactionType.Interest)
                return CreateGLTransaction_FromInterest(trans);
            else if (trans.TransType == SubLedgerTransactionType.ExternalPayment)
                return CreateGLTransaction_FromExternalPayment(trans);

            return null;
        }

        /// <summary>
        /// Builds the GL description text. The intervenor comes from the matter type: 14 gives the
        /// supplier, 18 the employee, and any other value the client. MatterRef is dereferenced
        /// first, so it must be set. For the types that add suffixes, getTransTypeLabelOnly returns
        /// the base text before they are added. Any type not handled returns an empty string.
        /// </summary>
        public static string GetGLEntryDescription(SubLedgerTransaction trans, bool supplierWithPayment = false, bool getTransTypeLabelOnly = false, string transNum = null)
        {
            Intervenor client = null;

            if (trans.MatterRef.MatterTypeSystemId == 14)
                client = BTIntervenor.GetSupplier(trans.MatterRef);
            else if (trans.MatterRef.MatterTypeSystemId == 18)
                client = BTIntervenor.GetEmployee(trans.MatterRef);
            else
                client = BTIntervenor.GetClient(trans.MatterRef);

            if (trans.TransType == SubLedgerTransactionType.NSF)
            {
                // NSF text uses the Reference of the first applied detail's target, so First
                // throws if the transaction has no applied details. The label-only flag is ignored
                // here.
                return string.Format(CoreStrings.TxtGLDescNSF, trans.MatterRef.Number, trans.AppliedDetails.First().AppliedToRef.Reference, client.Actor.DisplayName, trans.MatterRef.Description, trans.Description);
            }
            else if (trans.TransType == SubLedgerTransactionType.Interest)
            {
                string message = string.Format(CoreStrings.TxtGLDescClientInterest, trans.MatterRef.Number, client.Actor.DisplayName);

                if (getTransTypeLabelOnly)
                    return message;

                // Suffixes are added only when not empty. For example, a matter description
                // "Lease" and a description "March" append " / Lease / March".
                message += !String.IsNullOrEmpty(trans.MatterRef.Description) ? $" / {trans.MatterRef.Description}" : String.Empty;
                message += !String.IsNullOrEmpty(trans.Description) ? $" / {trans.Description}" : String.Empty;

                return message;
            }
            else if (trans.TransType == SubLedgerTransactionType.Credit)
            {
                string message = string.Format(CoreStrings.TxtGLDescClientCredit, trans.MatterRef.Number, client.Actor.DisplayName);

                if (getTransTypeLabelOnly)
                    return message;

                // Credit, SupplierPurchase and SupplierCredit take their reference suffix from
                // GLTransactionRef, so that object must be set; the payment-like types use the
                // transaction's own Reference instead.
                message += !string.IsNullOrEmpty(trans.GLTransactionRef.Reference) ? $" / {string.Format(CoreStrings.ReferenceDescription, trans.GLTransactionRef.Reference)}" : string.Empty;

                return message;
            }
            else if (trans.TransType == SubLedgerTransactionType.InvoiceAccounting)
            {
                // InvoiceAccounting and Provision always return the full formatted text, whatever
                // getTransTypeLabelOnly says.
                return string.Format(CoreStrings.TxtGLDescInvoiceAccounting, trans.Number, trans.MatterRef.Number, client.Actor.DisplayName, trans.GLTransactionRef.Reference, trans.Description, trans.ActorRef);
            }
            else if (trans.TransType == SubLedgerTransactionType.SupplierPurchase)
            {
                // supplierWithPayment only chooses between two templates, and only for
                // SupplierPurchase and SupplierCredit.
                string message = string.Format(supplierWithPayment ? CoreStrings.TxtGLDescSupplierBuyPay : CoreStrings.TxtGLDescSupplierBuy, trans.MatterRef.Number, client.Actor.DisplayName, trans.Number);

                if (getTransTypeLabelOnly)
                    return message;

                message += !string.IsNullOrEmpty(trans.GLTransactionRef.Reference) ? $" / {string.Format(CoreStrings.ReferenceDescription, trans.GLTransactionRef.Reference)}" : string.Empty;

                return message;
            }
            else if (trans.TransType == SubLedgerTransactionType.SupplierCredit)
            {
                string message = string.Format(supplierWithPayment ? CoreStrings.TxtGLDescSupplierCreditRefund : CoreStrings.TxtGLDescSupplierCredit, trans.MatterRef.Number, client.Actor.DisplayName, trans.Number);

                if (getTransTypeLabelOnly)
                    return message;

                message += !string.IsNullOrEmpty(trans.GLTransactionRef.Reference) ? $" / {string.Format(CoreStrings.ReferenceDescription, trans.GLTransactionRef.Reference)}" : string.Empty;

                return message;
            }
            else if (trans.TransType == SubLedgerTransactionType.SupplierPayment)
            {
                string message = string.Format(CoreStrings.TxtGLDescSupplierPay, trans.MatterRef.Number, client.Actor.DisplayName);

                if (getTransTypeLabelOnly)
                    return message;

                message += !string.IsNullOrEmpty(trans.Reference) ? $" / {string.Format(CoreStrings.ReferenceDescription, trans.Reference)}" : string.Empty;

                return message;
            }
            else if (trans.TransType == SubLedgerTransactionType.ExpenseAccountPayment)
            {
                string message = string.Format(CoreStrings.TxtGLDescExpenseAccountPayment, trans.MatterRef.Number, client.Actor.DisplayName);

                if (getTransTypeLabelOnly)
                    return message;

                message += !string.IsNullOrEmpty(trans.Reference) ? $" / {string.Format(CoreStrings.ReferenceDescription, trans.Reference)}" : string.Empty;

                return message;
            }
            else if (trans.TransType == SubLedgerTransactionType.SupplierRefund)
            {
                string message = string.Format(CoreStrings.TxtGLDescSupplierRefund, trans.MatterRef.Number, client.Actor.DisplayName);

                if (getTransTypeLabelOnly)
                    return message;

                message += !string.IsNullOrEmpty(trans.Reference) ? $" / {string.Format(CoreStrings.ReferenceDescription, trans.Reference)}" : string.Empty;

                return message;
            }
            else if (trans.TransType == SubLedgerTransactionType.Provision)
            {
                return string.Format(CoreStrings.TxtGLDescClientBadDept, trans.MatterRef.Number, client.Actor.DisplayName, trans.Description);
            }
            else if (trans.TransType == SubLedgerTransactionType.Payment)
            {
                string message = string.Format(CoreStrings.TxtGLDescClientPay, trans.MatterRef.Number, client.Actor.DisplayName);

                if (getTransTypeLabelOnly)
                    return message;

                message += !string.IsNullOrEmpty(trans.Reference) ? $" / {string.Format(CoreStrings.ReferenceDescription, trans.Reference)}" : string.Empty;

                return message;
            }
            else if (trans.TransType == SubLedgerTransactionType.MultiPayment)
            {
                // MultiPayment text uses transNum, or an empty string when it is not given, and
                // the ActorRef display name rather than the looked-up intervenor.
                string message = string.Format(CoreStrings.MultiPaymentGLDescription, !string.IsNullOrEmpty(transNum) ? transNum : "", trans.MatterRef.Number, trans.ActorRef?.DisplayName ?? "");

                if (getTransTypeLabelOnly)
                    return message;

                message += !string.IsNullOrEmpty(trans.Reference) ? $" / {string.Format(CoreStrings.ReferenceDescription, trans.Reference)}" : string.Empty;

                return message;
            }
            else if (trans.TransType == SubLedgerTransactionType.Radiation)
            {
                string message = string.Format(CoreStrings.TxtGLDescClientRadiation, trans.MatterRef.Number, client.Actor.DisplayName);

                if (getTransTypeLabelOnly)
                    return message;

                message += !string.IsNullOrEmpty(trans.Reference) ? $" / {string.Format(CoreStrings.ReferenceDescription, trans.Reference)}" : string.Empty;
                message += !string.IsNullOrEmpty(trans.Description) ? $" / {trans.Description}" : String.Empty;

                return message;
            }
            else if (trans.TransType == SubLedgerTransactionType.Refund)
            {
                string message = string.Format(CoreStrings.TxtGLDescClientRefund, trans.MatterRef.Number, client.Actor.DisplayName);

                if (getTransTypeLabelOnly)
                    return message;

                message += !String.IsNullOrEmpty(trans.MatterRef.Description) ? $" / {trans.MatterRef.Description}" : String.Empty;
                message += !string.IsNullOrEmpty(trans.Reference) ? $" / {string.Format(CoreStrings.ReferenceDescription, trans.Reference)}" : string.Empty;

                return message;
            }

            return string.Empty;
        }

        /// <summary>
        /// Builds a payment GL transaction with a credit to system account 103 and a debit of the
        /// same absolute amount. For example, a TotalPayAmount of -250 gives a credit of 250 and a
        /// debit of 250.
        /// </summary>
        public static GLTransaction CreateGLTransaction_FromPayment(SubLedgerTransaction trans)
        {
            Preconditions.Create()
                .Requires(trans != null, "SubLedgerTransaction is not defined")
                .Requires(trans.TransType == SubLedgerTransactionType.Payment || trans.TransType == SubLedgerTransactionType.MultiPayment, "SubLedgerTransaction type is invalid")
                .Check();

            GLTransaction glTransaction = new GLTransaction(trans.Context);
            glTransaction.TransType = GLTransactionType.AR_Payment;
            glTransaction.TransDate = trans.TransDate;
            glTransaction.Description = GetGLEntryDescription(trans);
            glTransaction.Reference = trans.Reference;

            int? infobureauId = null;

            // InfoBureauId comes from the matter when there is one, otherwise from the context's
            // current InfoBureau, and is otherwise left null.
            if (trans.MatterRef != null)
            {
                infobureauId = trans.MatterRef.InfoBureauId;
            }
            else
            {
                InfoBureau sbur = trans.Context.GetCurrentInfoBureau();
                if (sbur != null) infobureauId = sbur.Id;
            }

            glTransaction.ApplyAmount(103, infobureauId, Math.Abs(trans.TotalPayAmount), GLBalanceKind.Credit, false, false);
            
            // A set MainAccountRef takes the debit directly; otherwise the system account is
            // chosen by TransMode.
            if (trans.MainAccountRef != null)
            {
                glTransaction.ApplyAmount(trans.MainAccountRef, Math.Abs(trans.TotalPayAmount), GLBalanceKind.Debit, false, false);
            }
            else
            {
                int glAcc = 0;

                // Cash and Check share account 102. Any mode not listed leaves glAcc at 0, and
                // that value is passed on to ApplyAmount as it is.
                switch (trans.TransMode)
                {
                    case SubLedgerTransactionMode.Cash: glAcc = 102;
                        break;

                    case SubLedgerTransactionMode.Check: glAcc = 102;
                        break;

                    case SubLedgerTransactionMode.Transfert: glAcc = 105;
                        break;

                    case SubLedgerTransactionMode.Interact: glAcc = 106;
                        break;

                    case SubLedgerTransactionMode.MasterCard: glAcc = 107;
                        break;

                    case SubLedgerTransactionMode.Visa: glAcc = 108;
                        break;

                    case SubLedgerTransactionMode.CreditOther: glAcc = 109;
                        break;
                }

                glTransaction.ApplyAmount(glAcc, trans.MatterRef.InfoBureauId, Math.Abs(trans.TotalPayAmount), GLBalanceKind.Debit, false, false);
            }

            return glTransaction;
        }
        #endregion
    }
}
