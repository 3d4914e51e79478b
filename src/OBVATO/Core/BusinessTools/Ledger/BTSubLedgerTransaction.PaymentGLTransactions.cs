/*
 * Turns payment-type sub-ledger transactions into balanced general-ledger transactions and finds
 * unpaid sub-ledger transactions that a payment may be applied to. Each CreateGLTransaction_From
 * method follows the same path: Preconditions checks the transaction type, a GLTransaction is
 * created in the transaction's Context, its type, date, description and reference are set, and two
 * ApplyAmount calls post the same amount once as a debit and once as a credit.
 * ApplyProvisionCancelation instead fills the transaction's AppliedDetails, spreading a negative
 * total over open provisions of the same matter. The query methods build Criteria filters or
 * filter an existing sequence, and all of their results pass through AjustAllowedNotPaid.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;


namespace OBVATO.Core.BusinessTools.Ledger
{
    public static partial class BTSubLedgerTransaction
    {
        /// <summary>
        /// Create a GLTransaction for a Refund transaction.
        /// The trans argument is supposed to be saved before calling
        /// the method.
        /// </summary>
        /// <param name="trans">SubLedgerTransaction of type refund</param> 
        public static GLTransaction CreateGLTransaction_FromRefund(SubLedgerTransaction trans)
        {
            // Check() runs only after both Requires calls have been built, so a null trans reaches
            // trans.TransType in the second Requires before the check is made.
            Preconditions.Create()
             .Requires(trans != null, "SubLedgerTransaction is not defined")
             .Requires(trans.TransType == SubLedgerTransactionType.Refund, "SubLedgerTransaction type is invalid")
             .Check();

            GLTransaction gl = new GLTransaction(trans.Context);

            gl.TransType = GLTransactionType.AR_Refund;
            gl.TransDate = trans.TransDate;


            Intervenor clt;
            if (trans.MatterRef.MatterTypeSystemId == MatterTypeSystemIds.Supplier)
            {
                clt = BTIntervenor.GetSupplier(trans.MatterRef);
            }
            else
            {
                clt = BTIntervenor.GetClient(trans.MatterRef);
            }

            gl.Description = GetGLEntryDescription(trans);
            gl.Reference = trans.Reference;

            //CLIENT TRUST  
            gl.ApplyAmount(SystemAccounts.Client_Trust, trans.MatterRef.InfoBureauId, Math.Abs(trans.TotalPayAmount), GLBalanceKind.Debit, true);


            // An explicit main account on the transaction takes priority; the payment mode only
            // chooses the credited system account when no main account was set.
            if (trans.MainAccountRef != null)
            {
                gl.ApplyAmount(trans.MainAccountRef, Math.Abs(trans.TotalPayAmount), GLBalanceKind.Credit, true);
            }            
            else
            {
                int accountId = 0;

                // Cash and Check both map to Client_ChequeScaccount. A mode that no case covers
                // leaves accountId at 0, and that 0 is passed on to ApplyAmount.
                switch (trans.TransMode)
                {
                    case SubLedgerTransactionMode.Cash:
                        accountId = SystemAccounts.Client_ChequeScaccount;
                        break;
                    case SubLedgerTransactionMode.Check:
                        accountId = SystemAccounts.Client_ChequeScaccount;
                        break;
                    case SubLedgerTransactionMode.Transfert:
                        accountId = SystemAccounts.Client_TrustAccount;
                        break;
                    case SubLedgerTransactionMode.Interact:
                        accountId = SystemAccounts.ClientInteractAccount;
                        break;
                    case SubLedgerTransactionMode.MasterCard:
                        accountId = SystemAccounts.ClientMasterCardAccount;
                        break;
                    case SubLedgerTransactionMode.Visa:
                        accountId = SystemAccounts.ClientVisaAccount;
                        break;
                    case SubLedgerTransactionMode.CreditOther:
                        accountId = SystemAccounts.ClientOthercCreditCardAccount;
                        break;
                }

                gl.ApplyAmount(accountId, trans.MatterRef.InfoBureauId, Math.Abs(trans.TotalPayAmount), GLBalanceKind.Credit, true);
            }

          


            return gl;
        }

        /// <summary>
        /// Create a GLTransaction for a NSF transaction.
        /// The trans argument is supposed to be saved before calling
        /// the method.
        /// </summary>
        /// <param name="trans">SubLedgerTransaction of type NSF</param>
        public static GLTransaction CreateGLTransaction_FromNSF(SubLedgerTransaction trans)
        {
            Preconditions.Create()
             .Requires(trans != null, "SubLedgerTransaction is not defined")
             .Requires(trans.TransType == SubLedgerTransactionType.NSF, "SubLedgerTransaction type is invalid")
             .Check();

            // The object initializer sets the same four header fields that the refund method sets
            // one by one.
            GLTransaction gl = new GLTransaction(trans.Context)
            {
                TransType = GLTransactionType.AR_NSF,
                TransDate = trans.TransDate,
                Description = GetGLEntryDescription(trans),
                Reference = trans.Reference
            };

            //CLIENT TRUST  
            gl.ApplyAmount(SystemAccounts.Client_Trust, trans.MatterRef.InfoBureauId,
                                Math.Abs(trans.TotalPayAmount), GLBalanceKind.Debit, true);

            // An NSF reverses an earlier payment, so the credited account is taken from the first
            // transaction it is applied to. First() throws InvalidOperationException when
            // AppliedDetails is empty.
            SubLedgerTransaction source = trans.AppliedDetails.First().AppliedToRef;
            GLAccount counterpart = null;
            // The counterpart is chosen in order. A deposit gives the account of its posting with
            // the lowest Id. Otherwise the source's main account is used. Otherwise the account of
            // the second posting, by Id, of the source's own GL transaction is used.
            if (source.Deposit != null)
            {
                counterpart = source.Deposit.Postings.OrderBy(x => x.Id).First().AccountRef;
            }
            //trust Client
            else if (source.MainAccountRef != null)
            {
                counterpart = source.MainAccountRef;
            }
            //Provision/Credit
            else
            {
                // ElementAt(1) takes the second posting in Id order and throws
                // ArgumentOutOfRangeException when the source GL transaction has fewer than two
                // postings.
                counterpart = source.GLTransactionRef.Postings.OrderBy(x => x.Id).ElementAt(1).AccountRef;
            }

            // This is the only credit in this document whose last ApplyAmount argument is false;
            // every other call passes true.
            gl.ApplyAmount(counterpart,
                               Math.Abs(trans.TotalPayAmount), GLBalanceKind.Credit, false);//remove the real  temp account depending on source

            return gl;
        }

        /// <summary>
        /// Create a GLTransaction for a Interest transaction.
        /// The trans argument is supposed to be saved before calling
        /// the method.
        /// </summary>
        /// <param name="trans">SubLedgerTransaction of type Interest</param>
        public static GLTransaction CreateGLTransaction_FromInterest(SubLedgerTransaction trans)
        {
            Preconditions.Create()
             .Requires(trans != null, "SubLedgerTransaction is not defined")
             .Requires(trans.TransType == SubLedgerTransactionType.Interest, "SubLedgerTransaction type is invalid")
             .Check();

            GLTransaction gl = new GLTransaction(trans.Context);

            gl.TransType = GLTransactionType.AR_Interest;
            gl.TransDate = trans.TransDate;

            Intervenor clt = null;
            if (trans.MatterRef.MatterTypeSystemId == MatterTypeSystemIds.Supplier)
            {
                clt = BTIntervenor.GetSupplier(trans.MatterRef);
            }
            else
            {
                clt = BTIntervenor.GetClient(trans.MatterRef);
            }

            // The description is built from CoreStrings.TxtGLDescClientInterest with the matter
            // number and the display name of the supplier or client found above.
            gl.Description = string.Format(CoreStrings.TxtGLDescClientInterest, trans.MatterRef.Number, clt.Actor.DisplayName);
            gl.Reference = trans.Reference;

            //CLIENT TRUST
            gl.ApplyAmount(SystemAccounts.Client_Trust, trans.MatterRef.InfoBureauId, trans.TotalTransAmount, GLBalanceKind.Debit, true);

            // The sign picks the offsetting account. When AmountIsPositive(true) holds, the
            // interest-receivable income account is credited; otherwise the interest-due expense
            // account is credited, still with the signed amount.
            if (trans.TotalTransAmount.AmountIsPositive(true))
            {
                gl.ApplyAmount(SystemAccounts.Income_InterestReceivables_ClientMatters, trans.MatterRef.InfoBureauId, 
                                 trans.TotalTransAmount, GLBalanceKind.Credit, true);

            }
            else
            {
                gl.ApplyAmount(SystemAccounts.Expenses_InterestDue_ClientMatters, trans.MatterRef.InfoBureauId, 
                                 trans.TotalTransAmount, GLBalanceKind.Credit, true);
            }

            return gl;
        }

        /// <summary>
        /// Create a GLTransaction for a ExternalPayment transaction.
        /// The trans argument is supposed to be saved before calling
        /// the method.
        /// </summary>
        /// <param name="trans">SubLedgerTransaction of type EXTERNAL PAYMENT</param>
        public static GLTransaction CreateGLTransaction_FromExternalPayment(SubLedgerTransaction trans)
        {
            // MainAccountRef is read before the precondition check so that the check can also
            // require an external payment account.
            GLAccount account = trans.MainAccountRef;
            Preconditions.Create()
             .Requires(trans != null, "SubLedgerTransaction is not defined")
             .Requires(trans.TransType == SubLedgerTransactionType.ExternalPayment, "SubLedgerTransaction type is invalid")
             .Requires(account != null, "External payment Account is invalid")
             .Check();

            GLTransaction gl = new GLTransaction(trans.Context);

            gl.TransType = GLTransactionType.AR_ExternalPayment;
            gl.TransDate = trans.TransDate;

            // The description combines whichever texts exist. Description "Cheque" with Reference
            // "123" gives "Cheque / 123". An empty Reference gives Description alone, and an empty
            // Description with Reference "123" gives "123".
            if (string.IsNullOrEmpty(trans.Reference))
            {
                gl.Description = trans.Description;
            }
            else if (!string.IsNullOrEmpty(trans.Description))
            {
                gl.Description = trans.Description + " / " + trans.Reference;
            }
            else
            {
                gl.Description = trans.Reference;
            }

            gl.Reference = trans.Reference;

            //Credit the external payment account
            gl.ApplyAmount(account, trans.TotalPayAmount, GLBalanceKind.Credit, true);
            //Debit the Accounts Receivables 
            gl.ApplyAmount(SystemAccounts.Customer, null, trans.TotalPayAmount, GLBalanceKind.Debit, true);      


            return gl;
        }


        /// <summary>
        ///  Adjust the aapliedDetail, using the totalAmount of a provision cancelation transaction
        ///  Suppoosed to be used before the save method, but the trans is supposed to be already 
        ///  saved before koing this ting here.
        /// </summary>
        /// <param name="trans"></param>
        public static void ApplyProvisionCancelation(SubLedgerTransaction trans)
        {
            
            // Only a negative total is allocated. For any other total the method returns without
            // touching AppliedDetails.
            if (trans.TotalTransAmount.AmountIsNegative(false))
            {
                // Existing applied details are cleared first, so each call rebuilds the allocation
                // from scratch rather than adding to an earlier one.
                trans.AppliedDetails.Clear();
                SubLedgerTransactionCollection results = new SubLedgerTransactionCollection(trans.Context);
                Criteria cr = new Criteria();

                // The four criteria together select unpaid Provision transactions of the same
                // matter whose TotalTransAmount is greater than 0.
                cr.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransType,
                    SubLedgerTransactionType.Provision, Criterion.Operators.Equal, null), Criteria.LogicalOperartors.And);
                cr.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.MatterId,
                      trans.MatterId, Criterion.Operators.Equal, null), Criteria.LogicalOperartors.And);
                cr.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.IsPaid,
                    false, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);

                cr.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TotalTransAmount,
                    0, Criterion.Operators.GreaterThan), Criteria.LogicalOperartors.And);



                // Both paging arguments are 0, the same values used by every other Load call in
                // this file.
                results.Load(cr, 0, 0);

                // The amount to spread is the absolute value of the negative total.
                decimal amountLeft = Math.Abs(trans.TotalTransAmount);

                // Provisions are consumed oldest first by TransDate. With a total of -150 and open
                // balances of 100 and then 80, the first gets 100, the second gets 50, and
                // amountLeft ends at 0.
                foreach (var source in results.OrderBy(x => x.TransDate))
                {
                    // Each provision takes at most its own absolute Balance and at most what is
                    // left. Once amountLeft reaches 0, every later applyAmount is 0 and is skipped
                    // by the next check.
                    decimal applyAmount = Math.Min(Math.Abs(source.Balance), amountLeft);

                    // No detail is created for a zero amount. If the balances add up to less than
                    // the total, the remainder is left unallocated.
                    if (applyAmount.AmountIsNotZero())
                    {
                        amountLeft = amountLeft - applyAmount;

                        AppliedDetail appliedDet = new AppliedDetail(trans.Context);
                        // The detail links this cancellation as its source to the provision as the
                        // transaction applied to, and is added to trans.AppliedDetails.
                        appliedDet.SourceRef = trans;
                        appliedDet.AppliedToRef = source;

                        appliedDet.Amount = applyAmount;

                        trans.AppliedDetails.Add(appliedDet);
                    }
                }
            }
        }

        /// <summary>
        /// Create a GLTransaction for a Supplier transaction.
        /// The trans argument is supposed to be saved before calling
        /// the method.
        /// </summary>
        /// <param name="counterpart">The main account of the supplier transaction</param>
        /// <param name="trans"></param>

        public static GLTransaction CreateGLTransaction_FromSupplierPayment(GLAccount counterpart, SubLedgerTransaction trans)
        {
            Preconditions.Create()
                .Requires(trans != null, "SubLedgerTransaction is not defined")
                .Requires(trans.TransType == SubLedgerTransactionType.SupplierPayment, "SubLedgerTransaction type is invalid")
                .Check();

            // A supplier payment credits the given counterpart account and debits the Supplier
            // payable account, both by the absolute TotalPayAmount.
            GLTransaction gl = new GLTransaction(trans.Context)
            {
                TransType = GLTransactionType.AP_Payment,
                TransDate = trans.TransDate
            };

            if (trans.MatterRef.MatterTypeSystemId == MatterTypeSystemIds.Supplier)
            {
                 BTIntervenor.GetSupplier(trans.MatterRef);
            }
            else
            {
                 BTIntervenor.GetClient(trans.MatterRef);
            }

            gl.Reference = trans.Reference;
            gl.Description = GetGLEntryDescription(trans);
          

            //counterpart
            gl.ApplyAmount(counterpart, Math.Abs(trans.TotalPayAmount), GLBalanceKind.Credit, true);

            //Account Payable
            gl.ApplyAmount(SystemAccounts.Supplier, trans.MatterRef.InfoBureauId, Math.Abs(trans.TotalPayAmount), GLBalanceKind.Debit, true);


            return gl;
        }

        /// <summary>
        /// Create a GLTransaction for a Expense Account transaction.
        /// The trans argument is supposed to be saved before calling
        /// the method.
        /// </summary>
        /// <param name="counterpart">The main account of the Expense Account transaction</param>
        /// <param name="trans"></param>

        public static GLTransaction CreateGLTransaction_FromExpenseAccountPayment(GLAccount counterpart, SubLedgerTransaction trans)
        {
            Preconditions.Create()
                .Requires(trans != null, "SubLedgerTransaction is not defined")
                .Requires(trans.TransType == SubLedgerTransactionType.ExpenseAccountPayment, "SubLedgerTransaction type is invalid")
                .Check();

            // This follows the supplier payment method, except that ExpenseAccountPayable replaces
            // Supplier as the debited account.
            GLTransaction gl = new GLTransaction(trans.Context)
            {
                TransType = GLTransactionType.AP_ExpenseAccountPayment,
                TransDate = trans.TransDate
            };

            if (trans.MatterRef.MatterTypeSystemId == MatterTypeSystemIds.Supplier)
            {
                BTIntervenor.GetSupplier(trans.MatterRef);
            }
            else
            {
                BTIntervenor.GetClient(trans.MatterRef);
            }

            

            gl.Reference = trans.Reference;
            gl.Description = GetGLEntryDescription(trans);

            //counterpart
            gl.ApplyAmount(counterpart, Math.Abs(trans.TotalPayAmount), GLBalanceKind.Credit, true);

            //Expense Account Payable
            gl.ApplyAmount(SystemAccounts.ExpenseAccountPayable, trans.MatterRef.InfoBureauId, Math.Abs(trans.TotalPayAmount), 
                                        GLBalanceKind.Debit, true);


            return gl;
        }

        /// <summary>
        /// Create a GLTransaction for a SupplierRefund transaction.
        /// The trans argument is supposed to be saved before calling
        /// the method.
        /// </summary>
        /// <param name="counterpart">The main account of the supplier transaction</param>
        /// <param name="trans"></param>

        public static GLTransaction CreateGLTransaction_FromSupplierRefund(GLAccount counterpart, SubLedgerTransaction trans)
        {
            Preconditions.Create()
                .Requires(trans != null, "SubLedgerTransaction is not defined")
                .Requires(trans.TransType == SubLedgerTransactionType.SupplierRefund, "SubLedgerTransaction type is invalid")
                .Check();

            // A supplier refund reverses the sides of a supplier payment: Supplier is credited and
            // the counterpart is debited.
            GLTransaction gl = new GLTransaction(trans.Context)
            {
                TransType = GLTransactionType.AP_Refund,
                TransDate = trans.TransDate
            };

            Intervenor clt = null;
            if (trans.MatterRef.MatterTypeSystemId == MatterTypeSystemIds.Supplier)
            {
                clt = BTIntervenor.GetSupplier(trans.MatterRef);
            }
            else
            {
                clt = BTIntervenor.GetClient(trans.MatterRef);
            }

            // The description uses CoreStrings.TxtGLDescSupplierRefund with the matter number and
            // the display name of the supplier or client found above.
            gl.Description = string.Format(CoreStrings.TxtGLDescSupplierRefund, trans.MatterRef.Number, clt.Actor.DisplayName);
            gl.Reference = trans.Reference;

            //Account Payable
            gl.ApplyAmount(SystemAccounts.Supplier, trans.MatterRef.InfoBureauId, Math.Abs(trans.TotalPayAmount), GLBalanceKind.Credit, true);

            //Refund Account
            gl.ApplyAmount(counterpart, Math.Abs(trans.TotalPayAmount), GLBalanceKind.Debit, true);

            return gl;
        }

        /// <summary>
        /// Loads sub-ledger transactions that match every filter given. Each of matterIds,
        /// transTypes and dates is optional and adds an And criterion only when it is provided.
        /// </summary>
        public static IEnumerable<SubLedgerTransaction> GetFromMatters(IEnumerable<int> matterIds, Context context,
                                                        IEnumerable<SubLedgerTransactionType> transTypes = null,
                                                         DateRange dates = null)
        {

            SubLedgerTransactionCollection col = new SubLedgerTransactionCollection(context);

            Criteria cr = new Criteria();
            if (matterIds != null)
            {
                cr.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.MatterId,
                      matterIds.ToArray(), Criterion.Operators.In), Criteria.LogicalOperartors.And);
                           
            }

            // An empty transTypes sequence is treated like null and adds no type filter.
            if (transTypes != null && transTypes.Any())
            {
                cr.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransType,
                     transTypes.ToArray(), Criterion.Operators.In), Criteria.LogicalOperartors.And);
            }

            if (dates != null)
            {
                // The date range filter is built by BTCriteria.AddDateRangeCriteria on TransDate.
                BTCriteria.AddDateRangeCriteria(cr, LedgerEntity.SubLedgerTransaction, 
                                                SubLedgerTransactionAttributes.TransDate, dates);
            }

            //load the collection 
            if (col.Load(cr.IsEmpty ? null : cr, 0, 0) == 0)
            {
                // The collection is returned only when Load returns 0; any other return value
                // makes the method return null. An empty Criteria is passed to Load as null.
                return col;
            }

            return null;
        }

        /// <summary>
        /// Loads unpaid transactions of the given types, optionally limited to some matters, and
        /// removes the Credit and Radiation entries that AjustAllowedNotPaid filters out.
        /// </summary>
        public static IEnumerable<SubLedgerTransaction> GetNotPaid(IEnumerable<SubLedgerTransactionType> types, IEnumerable<int> matterIds,
                                                                        int transactionId, Context context)
        {
            // With no types there is nothing to match, so null is returned before any query is
            // built.
            if (types == null || !types.Any())
                return null;

            SubLedgerTransactionCollection col = new SubLedgerTransactionCollection(context);
            Criteria cr = new Criteria();

            cr.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.IsPaid,
                false, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            cr.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransType,
             types.ToArray(), Criterion.Operators.In), Criteria.LogicalOperartors.And);

            if (matterIds != null)
            {
                cr.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.MatterId, 
                                                    matterIds.ToArray(),  Criterion.Operators.In), 
                                                            Criteria.LogicalOperartors.And);
            }
       
            // A positive transactionId excludes that transaction from the results; 0 or a negative
            // value excludes nothing.
            if (transactionId > 0)
            {
                cr.Add(new Criterion(LedgerEntity.SubLedgerTransaction, StandardAttributes.Id, transactionId, 
                                                    Criterion.Operators.NotEqual), Criteria.LogicalOperartors.And);
            }


            //load the collection 
            if (col.Load(cr, 0, 0) == 0)
            {
                // Result handling matches GetFromMatters: filtered results when Load returns 0,
                // null otherwise.
                return AjustAllowedNotPaid(col);
            }

            return null;
        }

        /// <summary>
        /// Finds unpaid transactions of the given types that have a payor record for actorId. It
        /// runs in two steps: transaction ids are read from the payor collection first, then the
        /// transactions themselves are loaded by those ids.
        /// </summary>
        public static IEnumerable<SubLedgerTransaction> GetPayorNotPaid(IEnumerable<SubLedgerTransactionType> types,
                                                                            int actorId, int transactionId, Context context)
        {
            if (types == null || !types.Any())
                return null;



            SubLedgerTransactionPayorCollection transactionPayorCol = new SubLedgerTransactionPayorCollection(context);


            // GetIds reads the TransactionId column of payor rows whose ActorId equals actorId.
            // The meaning of the final true argument comes from GetIds itself.
            List<int> ids = transactionPayorCol.GetIds(SubLedgerTransactionPayorAttributes.TransactionId,
                                                    new Criterion(LedgerEntity.SubLedgerTransactionPayor, 
                                                    SubLedgerTransactionPayorAttributes.ActorId, actorId, 
                                                    Criterion.Operators.Equal), true);

            // When the actor has no payor rows, no transaction query is run and the method returns
            // null.
            if (ids.Any())
            {
                SubLedgerTransactionCollection col = new SubLedgerTransactionCollection(context);
                Criteria cr = new Criteria();

                cr.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.IsPaid,
                    false, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
                cr.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransType,
                 types.ToArray(), Criterion.Operators.In), Criteria.LogicalOperartors.And);
                cr.Add(new Criterion(LedgerEntity.SubLedgerTransaction, StandardAttributes.Id, ids.ToArray(),
                                                    Criterion.Operators.In), Criteria.LogicalOperartors.And);

                if (transactionId > 0)
                {
                    cr.Add(new Criterion(LedgerEntity.SubLedgerTransaction, StandardAttributes.Id,
                                        transactionId, Criterion.Operators.NotEqual), Criteria.LogicalOperartors.And);
                }

                //load the collection 
                if (col.Load(cr, 0, 0) == 0)
                {
                    return AjustAllowedNotPaid(col);
                }
            }

            return null;
        }

        /// <summary>
        /// In-memory counterpart of the query-based GetNotPaid, applying the same unpaid and type
        /// rules to a sequence already loaded. The Id comparison is unconditional here, so a
        /// transactionId of 0 excludes any source whose Id is 0. A null sources throws
        /// ArgumentNullException from Where.
        /// </summary>
        public static IEnumerable<SubLedgerTransaction> GetNotPaid(IEnumerable<SubLedgerTransactionType> types,
                                                            IEnumerable<SubLedgerTransaction> sources, int transactionId)
        {
            if (types == null || !types.Any())
                return null;
            return AjustAllowedNotPaid(sources.Where(x => !x.IsPaid && types.Contains(x.TransType)  &&
                                                 x.Id != transactionId ));
        }

        /// <summary>
        /// Returns sources without the Credit and Radiation transactions that already have a GL
        /// transaction and for which CanEditTransaction returns false. Every other transaction type
        /// passes through unchanged.
        /// </summary>
        public static IEnumerable<SubLedgerTransaction> AjustAllowedNotPaid(IEnumerable<SubLedgerTransaction> sources)
        {
            List<SubLedgerTransaction> lst = new List<SubLedgerTransaction>();

            // sources is enumerated here and again by Except, so a deferred query such as the
            // Where in the overload above is evaluated twice.
            foreach (SubLedgerTransaction source in sources)
            {
                if(source.TransType == SubLedgerTransactionType.Credit || 
                    source.TransType == SubLedgerTransactionType.Radiation)
                {
                    if ((source.GLTransactionRef != null) && (!CanEditTransaction(source)))
                    {
                        lst.Add(source);
                    }
                }
            }

            // Except is evaluated lazily and yields only distinct elements by default equality, so
            // duplicates in sources appear once in the result.
            return sources.Except(lst);           
        }

    }
}
