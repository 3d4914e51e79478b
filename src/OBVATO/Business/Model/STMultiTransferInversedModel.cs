/*
 * Collects the inputs for moving shares of one category from several transferring shareholders to
 * a single assignee, works out the ledger entries that follow from them, and writes them as share
 * transactions. The Date, ShareCategoryId and AssigneeId setters drop cached lookup lists and
 * prune the transferror list. UpdateNewCertificates turns each transferror's chosen certificate
 * quantities into ranked transfer, cancellation and merge entries. Save validates everything, then
 * DoSave replays those entries in rank order, links later transactions to the last transfer, and
 * feeds the certificates issued by the transfers into a final merge.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Utilities;
using OBVATO.Utilities.Helpers;
using OBVATO.Core;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// Editing model whose validation rules are registered in InitializeValidationManager and whose
    /// error text combines its own messages with those of the Transferrors and NewCertificates
    /// collections.
    /// </summary>
    public class STMultiTransferInversedModel : ValidableObjectModel
    {
        /// <summary>
        /// The context is kept for the model's whole life and is passed to every entity, collection
        /// and creator built here, so all loads and saves use the same storage.
        /// </summary>
        public STMultiTransferInversedModel(Context context)
        {
            this.Context = context;
        }

        /// <summary>
        /// Returns Status.ValidationError without touching storage when IsValid fails; otherwise
        /// the result is whatever status the storage's transaction call reports for DoSave.
        /// </summary>
        public Status Save()
        {
            if (this.IsValid())
            {
                // DoSave is handed over as a delegate rather than called directly, so all the
                // transactions it saves go through the one Transaction call.
                var status = this.Context.Storage.Transaction(DoSave, true, true);
                return status;
            }
            else return Status.ValidationError;
        }

        /// <summary>
        /// Writes one ShareTransaction per entry of NewCertificates and stops at the first save
        /// that does not return Success, recording the saved transaction's error under the
        /// "NewCertificates" key before returning that status. An entry whose transaction ends up
        /// with no certificate operations is not saved and leaves the status as it was.
        /// </summary>
        private Status DoSave()
        {
            var status = Status.Success;
            // Holds the most recent transfer built in this loop; cancellations and the merge take
            // its Id as LinkedTransactionId, and only transfers replace it.
            ShareTransaction linkedTransaction = null;
            // Certificates issued by the transfers in this run; the merge step reads them
            // afterwards, so transfers must come before the merge.
            List<ShareCertificate> certificates = new List<ShareCertificate>();
            // Rank is assigned by UpdateNewCertificates as transfer, then cancellation, per
            // transferror, with the merge given the highest rank, so this ordering guarantees the
            // merge sees every certificate issued above.
            foreach (var newCertificate in this.NewCertificates.OrderBy(x => x.Rank))
            {
                if (newCertificate.Operation == ShareOperations.Transfert)
                {
                    var transaction = new ShareTransaction(0, Context) { Operation = newCertificate.Operation, CorporationId = this.CorporationId, Date = this.Date, Note = this.Note };
                    transaction.DebitAccount = GetShareAccount(newCertificate.DebitShareholderId, this.ShareCategoryId);
                    transaction.CreditAccount = GetShareAccount(newCertificate.CreditShareholderId, this.ShareCategoryId);
                    // Guards against division by zero: 100 shares for a total of 500 give 5 per
                    // share, while a quantity of 0 gives a per-share consideration of 0.
                    transaction.ConsiderationPerShare = newCertificate.TotalQuantity != 0 ? newCertificate.TotalAmount / newCertificate.TotalQuantity : 0;
                    transaction.CreditedQuantity = newCertificate.TotalQuantity;
                    transaction.DebitedQuantity = newCertificate.TotalQuantity;
                    transaction.TotalConsideration = newCertificate.TotalAmount;
                    transaction.TotalPaid = newCertificate.TotalPaidAmount;
                    // A transfer number typed by the user wins; a blank or whitespace value falls
                    // back to the corporation's next transfer number.
                    if (!string.IsNullOrWhiteSpace(newCertificate.NewTransferNumber))
                    {
                        transaction.TransfertNumber = newCertificate.NewTransferNumber;
                    }
                    else
                    {
                        transaction.TransfertNumber = transaction.Corporation.GetNextTransfertNumber().ToString();
                    }
                    // With UseCertificate set, the number is the typed one or, if blank, the next
                    // certificate number of the credit account's category; without it the issued
                    // certificate gets an empty number.
                    transaction.CertificateIssued = new ShareCertificate(Context) { Number = newCertificate.UseCertificate ? !string.IsNullOrWhiteSpace(newCertificate.NewCertificateNumber) ? newCertificate.NewCertificateNumber : transaction.CreditAccount.Category.GetNextCertificate() : string.Empty, IssuedFrom = transaction };
                    certificates.Add(transaction.CertificateIssued);
                    // The transferror is matched on its id against the entry's debit shareholder,
                    // so an entry whose transferror was removed from the list gets no certificate
                    // operations and is therefore not saved.
                    var transferror = this.Transferrors.FirstOrDefault(x => x.TransferrorId == newCertificate.DebitShareholderId);
                    if (transferror != null && transferror.Certificates != null)
                    {
                        foreach (STMultiTransferTransferrorCertificate certificate in transferror.Certificates)
                        {
                            // Only certificates that have an id and a non-zero chosen quantity
                            // become operations; each operation consumes exactly the quantity the
                            // user picked on that certificate.
                            if (certificate.CertificateId != null && certificate.Quantity != 0)
                            {
                                transaction.CertificateOperations.Add(new CertificateOperation(Context) { CertificateId = certificate.CertificateId.Value, Quantity = certificate.Quantity, Transaction = transaction });
                            }
                        }
                    }
                    if (linkedTransaction != null)
                    {
                        transaction.LinkedTransactionId = linkedTransaction.Id;
                    }
                    // Saving is skipped when nothing would be consumed, in which case status keeps
                    // its previous value (Success at the start).
                    if (transaction.CertificateOperations.Count > 0)
                    {
                        status = transaction.Save();
                    }
                    if (status != Status.Success)
                    {
                        transaction.ValidationManager.SetErrorMessage("NewCertificates", transaction.Error);
                        return status;
                    }
                    // Set even when the save above was skipped, so the next transactions link to
                    // this transfer object.
                    linkedTransaction = transaction;
                }
                else if (newCertificate.Operation == ShareOperations.Cancellation && newCertificate.TotalQuantity > 0)
                {
                    // Cancellation of the part the transferror keeps: debit and credit are the
                    // same account of that shareholder, and only the debited quantity is set. Its
                    // issued certificate is not added to the merge list.
                    var transaction = new ShareTransaction(0, Context) { Operation = newCertificate.Operation, CorporationId = this.CorporationId, Date = this.Date, Note = this.Note };
                    transaction.DebitAccount = GetShareAccount(newCertificate.DebitShareholderId, this.ShareCategoryId);
                    transaction.CreditAccount = transaction.DebitAccount;
                    transaction.DebitedQuantity = newCertificate.TotalQuantity;
                    transaction.CertificateIssued = new ShareCertificate(Context) { Number = newCertificate.UseCertificate ? !string.IsNullOrWhiteSpace(newCertificate.NewCertificateNumber) ? newCertificate.NewCertificateNumber : transaction.CreditAccount.Category.GetNextCertificate() : string.Empty, IssuedFrom = transaction };
                    var transferror = this.Transferrors.FirstOrDefault(x => x.TransferrorId == newCertificate.DebitShareholderId);
                    if (transferror != null && transferror.Certificates != null)
                    {
                        foreach (STMultiTransferTransferrorCertificate certificate in transferror.Certificates)
                        {
                            // Unlike the transfer, each operation here takes the certificate's
                            // remaining Balance rather than the chosen Quantity, and certificates
                            // with no positive balance are skipped.
                            if (certificate.Quantity != 0 && certificate.Balance > 0 && certificate.CertificateId != null)
                            {
                                transaction.CertificateOperations.Add(new CertificateOperation(Context) { CertificateId = certificate.CertificateId.Value, Quantity = certificate.Balance, Transaction = transaction });
                            }
                        }
                    }
                    if (linkedTransaction != null)
                    {
                        transaction.LinkedTransactionId = linkedTransaction.Id;
                    }
                    if (transaction.CertificateOperations.Count > 0)
                    {
                        status = transaction.Save();
                    }
                    if (status != Status.Success)
                    {
                        transaction.ValidationManager.SetErrorMessage("NewCertificates", transaction.Error);
                        return status;
                    }
                }
                else if (newCertificate.Operation == ShareOperations.Merging && newCertificate.TotalQuantity > 0)
                {
                    // Merge step on the assignee's own account, built only when
                    // UpdateNewCertificates produced more than one transfer; it consumes the
                    // certificates the transfers issued earlier in this loop.
                    var transaction = new ShareTransaction(0, Context) { Operation = newCertificate.Operation, CorporationId = this.CorporationId, Date = this.Date, Note = this.Note };
                    transaction.DebitAccount = GetShareAccount(newCertificate.DebitShareholderId, this.ShareCategoryId);
                    transaction.CreditAccount = transaction.DebitAccount;
                    transaction.DebitedQuantity = newCertificate.TotalQuantity;
                    transaction.CertificateIssued = new ShareCertificate(Context) { Number = newCertificate.UseCertificate ? !string.IsNullOrWhiteSpace(newCertificate.NewCertificateNumber) ? newCertificate.NewCertificateNumber : transaction.CreditAccount.Category.GetNextCertificate() : string.Empty, IssuedFrom = transaction };
                    // Each certificate is read with its Balance and Id as they stand after the
                    // transfer that issued it has been saved; a zero balance adds no operation.
                    foreach (ShareCertificate certificate in certificates)
                    {
                        if (certificate.Balance != 0)
                        {
                            transaction.CertificateOperations.Add(new CertificateOperation(Context) { CertificateId = certificate.Id, Quantity = certificate.Balance, Transaction = transaction });
                        }
                    }
                    if (linkedTransaction != null)
                    {
                        transaction.LinkedTransactionId = linkedTransaction.Id;
                    }
                    if (transaction.CertificateOperations.Count > 0)
                    {
                        status = transaction.Save();
                    }
                    if (status != Status.Success)
                    {
                        transaction.ValidationManager.SetErrorMessage("NewCertificates", transaction.Error);
                        return status;
                    }
                }
            }
            return status;
        }

        /// <summary>
        /// Shared by every entity and collection the model creates; must be set before any lazy
        /// property or Save is used.
        /// </summary>
        public Context Context { get; set; }

        /// <summary>
        /// 0 means no corporation; all three Load* methods return empty lists in that case.
        /// </summary>
        public int CorporationId { get; set; }

        /// <summary>
        /// Changing the date makes both shareholder lists stale, because actor lifetimes and
        /// transaction dates are filtered against it.
        /// </summary>
        public DateTime? Date
        {
            get
            {
                return m_Date;
            }
            set
            {
                if (m_Date != value)
                {
                    m_Date = value;
                    // Both caches are cleared before UpdateTransferrorCertificates runs, so the
                    // membership check inside it reloads AvailableShareholders for the new date
                    // instead of using the old list.
                    m_AvailableTransferrors = null;
                    m_AvailableShareholders = null;
                    this.UpdateTransferrorCertificates();
                    NotifyPropertyChanged("Date");
                    NotifyPropertyChanged("AvailableShareholders");
                    NotifyPropertyChanged("AvailableTransferrors");
                    NotifyPropertyChanged("Transferrors");
                }
            }
        }
        private DateTime? m_Date;

        /// <summary>
        /// Changing the category clears the cached ShareCategory and transferror list but keeps
        /// AvailableShareholders, since that query does not filter on category.
        /// </summary>
        public int? ShareCategoryId
        {
            get
            {
                return m_ShareCategoryId;
            }
            set
            {
                if (m_ShareCategoryId != value)
                {
                    m_ShareCategoryId = value;
                    m_ShareCategory = null;
                    m_AvailableTransferrors = null;
                    this.UpdateTransferrorCertificates();
                    NotifyPropertyChanged("ShareCategoryId");
                    NotifyPropertyChanged("AvailableTransferrors");
                    NotifyPropertyChanged("Transferrors");
                }
            }
        }
        private int? m_ShareCategoryId;

        /// <summary>
        /// Created on first read from ShareCategoryId and kept until that id changes; returns null
        /// while no category is chosen, and ValidateDate then skips its range checks.
        /// </summary>
        public ShareCategory ShareCategory
        {
            get
            {
                if (m_ShareCategory == null && this.ShareCategoryId != null)
                {
                    m_ShareCategory = Singleton<ShareCategoryCreator>.Instance.Create(this.ShareCategoryId.Value, Context);
                }
                return m_ShareCategory;
            }
        }
        private ShareCategory m_ShareCategory;

        /// <summary>
        /// Setting the assignee removes any transferror with the same id, so a shareholder cannot
        /// be both source and target; the previous assignee is not put back.
        /// </summary>
        public int? AssigneeId
        {
            get
            {
                return m_AssigneeId;
            }
            set
            {
                if (m_AssigneeId != value)
                {
                    m_AssigneeId = value;
                    var transferrer = this.Transferrors.FirstOrDefault(x => x.TransferrorId == this.m_AssigneeId);
                    if (transferrer != null)
                    {
                        this.Transferrors.Remove(transferrer);
                    }
                    this.UpdateTransferrorCertificates();
                    NotifyPropertyChanged("AssigneeId");
                    NotifyPropertyChanged("Transferrors");
                }
            }
        }
        private int? m_AssigneeId;

        public string Note
        {
            get
            {
                return m_Note;
            }
            set
            {
                if (m_Note != value)
                {
                    m_Note = value;
                    NotifyPropertyChanged("Note");
                }
            }
        }
        private string m_Note;

        /// <summary>
        /// Created empty on first read; entries are added from outside and removed only by the
        /// AssigneeId setter and UpdateTransferrorCertificates.
        /// </summary>
        public STMultiTransferTransferrorCollectionModel Transferrors
        {
            get
            {
                if (m_Transferrors == null)
                {
                    m_Transferrors = new STMultiTransferTransferrorCollectionModel(new ObservableItemCollection<STMultiTransferTransferror>());
                }
                return m_Transferrors;
            }
        }
        private STMultiTransferTransferrorCollectionModel m_Transferrors;

        /// <summary>
        /// The first read builds the collection and fills it at once through UpdateNewCertificates.
        /// </summary>
        public STMultiTransferNewCertificateCollectionModel NewCertificates
        {
            get
            {
                if (m_NewCertificates == null)
                {
                    // The field is assigned before UpdateNewCertificates runs, so that method's
                    // own reads of NewCertificates get this instance instead of entering this
                    // branch again.
                    m_NewCertificates = new STMultiTransferNewCertificateCollectionModel(new ObservableItemCollection<STMultiTransferNewCertificate>());
                    this.UpdateNewCertificates();
                }
                return m_NewCertificates;
            }
        }
        private STMultiTransferNewCertificateCollectionModel m_NewCertificates;

        /// <summary>
        /// Lazy list of (id, display name) pairs for every shareholder of the corporation active on
        /// Date; reset by the Date setter.
        /// </summary>
        public List<Tuple<int, string>> AvailableShareholders
        {
            get
            {
                if (m_AvailableShareholders == null)
                {
                    m_AvailableShareholders = this.LoadAvailableShareholders();
                }
                return m_AvailableShareholders;
            }
        }
        private List<Tuple<int, string>> m_AvailableShareholders;

        /// <summary>
        /// Lazy list of actors that still hold untransferred certificates in the chosen category as
        /// of Date; reset by the Date and ShareCategoryId setters.
        /// </summary>
        public List<Tuple<int, string>> AvailableTransferrors
        {
            get
            {
                if (m_AvailableTransferrors == null)
                {
                    m_AvailableTransferrors = this.LoadAvailableTransferrors();
                }
                return m_AvailableTransferrors;
            }
        }
        private List<Tuple<int, string>> m_AvailableTransferrors;

        /// <summary>
        /// Loaded once and never reset here, so a CorporationId set after the first read is not
        /// reflected in it.
        /// </summary>
        public List<Tuple<int, string>> AvailableShareCategories
        {
            get
            {
                if (m_AvailableShareCategories == null)
                {
                    m_AvailableShareCategories = this.LoadAvailableCategories();
                }
                return m_AvailableShareCategories;
            }
        }
        private List<Tuple<int, string>> m_AvailableShareCategories;

        /// <summary>
        /// The four rules are keyed by property name; the "Transferrors" rule adds no message of
        /// its own, as the collection is checked in IsValid.
        /// </summary>
        protected override void InitializeValidationManager()
        {
            ValidationManager.Register("Date", ValidateDate);
            ValidationManager.Register("ShareCategoryId", ValidateShareCategory);
            ValidationManager.Register("AssigneeId", ValidateAssignee);
            ValidationManager.Register("Transferrors", ValidateTransferrors);
        }

        /// <summary>
        /// Every check runs even after one fails, so each collection records its own errors for
        /// FillErrorMsg.
        /// </summary>
        public override bool IsValid()
        {
            var valid = base.IsValid();
            if (!Transferrors.IsValid())
            {
                valid = false;
            }
            if (!NewCertificates.IsValid())
            {
                valid = false;
            }
            return valid;
        }

        /// <summary>
        /// Appends one block per child collection after the model's own errors, indenting their
        /// lines with the bullet padding.
        /// </summary>
        protected override void FillErrorMsg(List<string> errors, int errorLevel = 0)
        {
            var padding = "      • ";
            base.FillErrorMsg(errors, errorLevel);
            errors.Add(Transferrors.GetCollectionErrorMsg(Transferrors.Name, padding, errorLevel));
            errors.Add(NewCertificates.GetCollectionErrorMsg(NewCertificates.Name, padding, errorLevel));
        }

        /// <summary>
        /// Runs after Date, ShareCategoryId or AssigneeId change. Transferrors no longer among the
        /// shareholders active on Date are dropped; the rest keep their place but lose their loaded
        /// certificates.
        /// </summary>
        private void UpdateTransferrorCertificates()
        {
            // Iterates over a copy because the loop removes items from the live collection.
            foreach (var transferror in this.Transferrors.ToList())
            {
                if (this.AvailableShareholders.Any(x => x.Item1 == transferror.TransferrorId))
                {
                    transferror.Certificates = null;
                }
                else
                {
                    this.Transferrors.Remove(transferror);
                }
            }
        }

        /// <summary>
        /// Recomputes the planned entries and merges them into NewCertificates in place, so items
        /// that survive keep fields the user edited, such as certificate and transfer numbers.
        /// Entries are matched by a key of operation, debit id and credit id joined by underscores,
        /// with 0 standing for a missing id; when AssigneeId is null nothing is planned and every
        /// existing item is removed.
        /// </summary>
        public void UpdateNewCertificates()
        {
            var dictNewCertificates = new Dictionary<string, STMultiTransferNewCertificate>();
            var rank = 0;
            var count = 0;
            // For each transferror two entries are planned, a transfer to the assignee and a
            // cancellation on its own account, taking consecutive ranks.
            if (this.AssigneeId != null)
            {
                decimal totalQuantity = 0;
                foreach (var transferror in this.Transferrors)
                {
                    var newCertificate = new STMultiTransferNewCertificate(Context) { Operation = ShareOperations.Transfert, DebitShareholderId = transferror.TransferrorId, CreditShareholderId = this.AssigneeId, Rank = rank };
                    rank++;
                    var cancelled = new STMultiTransferNewCertificate(Context) { Operation = ShareOperations.Cancellation, DebitShareholderId = transferror.TransferrorId, Rank = rank };
                    rank++;
                    // Example: a certificate with 30 chosen, balance 70 and 2 per share adds 30
                    // shares and 60 in amount to the transfer, and 70 to the cancellation total,
                    // with both entries getting a DiffAmount of 30.
                    foreach (var certificate in transferror.Certificates)
                    {
                        if (certificate.Quantity != 0)
                        {
                            cancelled.TotalQuantity += certificate.Balance;
                            cancelled.DiffAmount += certificate.Quantity;
                            totalQuantity += certificate.Quantity;
                            newCertificate.DiffAmount += certificate.Quantity;
                            newCertificate.TotalQuantity += certificate.Quantity;
                            newCertificate.TotalAmount += certificate.Quantity * certificate.AmountPerShare;
                            newCertificate.TotalPaidAmount += certificate.TotalPaidAmount;
                        }
                    }
                    // A transfer is planned only when some shares were chosen, and count tracks
                    // how many such transfers there are.
                    if (newCertificate.TotalQuantity > 0)
                    {
                        // Dictionary.Add requires each transferror id to appear once in
                        // Transferrors; a repeated id would throw here.
                        dictNewCertificates.Add(ShareOperations.Transfert.ToString() + "_" + transferror.TransferrorId.GetValueOrDefault().ToString() + "_" + this.AssigneeId.GetValueOrDefault().ToString(), newCertificate);
                        count++;
                    }
                    if (cancelled.TotalQuantity > 0)
                    {
                        // The cancellation key ends in 0 because its CreditShareholderId is left
                        // null, which GetValueOrDefault turns into 0 in the matching step below.
                        dictNewCertificates.Add(ShareOperations.Cancellation.ToString() + "_" + transferror.TransferrorId.GetValueOrDefault().ToString() + "_0", cancelled);
                    }
                }
                // Two or more transfers yield a merge on the assignee's account for the sum of all
                // chosen quantities; with only one transfer nothing is planned.
                if (count > 1)
                {
                    var merged = new STMultiTransferNewCertificate(Context) { Operation = ShareOperations.Merging, DebitShareholderId = this.AssigneeId, TotalQuantity = totalQuantity, DiffAmount = totalQuantity, Rank = rank };
                    rank++;
                    dictNewCertificates.Add(ShareOperations.Merging.ToString() + "_" + this.AssigneeId.GetValueOrDefault().ToString() + "_0", merged);
                }
            }
            // Iterates over a copy because unmatched items are removed from the live collection
            // during the loop.
            foreach (STMultiTransferNewCertificate item in NewCertificates.ToList())
            {
                STMultiTransferNewCertificate dictNewCertificate = null;
                var key = item.Operation.ToString() + "_" + item.DebitShareholderId.GetValueOrDefault().ToString() + "_" + item.CreditShareholderId.GetValueOrDefault().ToString();
                // A match with a zero difference or zero quantity is treated as no match, so that
                // item is removed and the planned entry stays in the dictionary but is then
                // skipped by the DiffAmount check below.
                if (dictNewCertificates.TryGetValue(key, out dictNewCertificate) && dictNewCertificate.DiffAmount != 0 && dictNewCertificate.TotalQuantity != 0)
                {
                    item.Rank = dictNewCertificate.Rank;
                    item.TotalQuantity = dictNewCertificate.TotalQuantity;
                    item.TotalAmount = dictNewCertificate.TotalAmount;
                    item.TotalPaidAmount = dictNewCertificate.TotalPaidAmount;
                    // Removing the matched key leaves only new entries for the adding loop below.
                    dictNewCertificates.Remove(key);
                }
                else
                {
                    NewCertificates.Remove(item);
                }
            }
            // Planned entries not yet present are appended in rank order of creation; those with
            // no difference are never shown.
            foreach (STMultiTransferNewCertificate item in dictNewCertificates.Values)
            {
                if (item.DiffAmount != 0)
                {
                    NewCertificates.Add(item);
                }
            }
        }

        /// <summary>
        /// Needs a corporation, a date and a category, otherwise returns an empty list. Narrows
        /// step by step: actors with the title from GetTitleId active on Date, their accounts in
        /// the category, transactions debiting those accounts up to Date, and certificates those
        /// transactions issued that have no transfer transaction yet. Any empty step ends the
        /// search with an empty result.
        /// </summary>
        private List<Tuple<int, string>> LoadAvailableTransferrors()
        {
            var results = new List<Tuple<int, string>>();
            if (this.CorporationId != 0 && this.Date != null && this.ShareCategoryId != null)
            {
                CorpoActorCollection coll = new CorpoActorCollection(Context);
                Criteria criteria = new Criteria();
                criteria.Add(new Criterion(CorporateEntities.CorpoActor, CorpoActorAttributes.CorporationId, CorporationId));
                criteria.Add(new Criterion(CorporateEntities.CorpoActor, CorpoActorAttributes.TitleId, BTCorpoActor.GetTitleId(3, Context)));
                Criteria criteria1 = new Criteria();
                // An actor counts as active when its end is on or after Date or missing, and its
                // start (below) is on or before Date or missing.
                criteria1.Add(new Criterion(CorporateEntities.CorpoActor, LifetimeAttributes.End, Date.Value, Criterion.Operators.GreaterThanOrEqual), Criteria.LogicalOperartors.Or);
                criteria1.Add(new Criterion(CorporateEntities.CorpoActor, LifetimeAttributes.End, null, Criterion.Operators.IsNull), Criteria.LogicalOperartors.Or);
                criteria.Add(criteria1);
                Criteria criteria2 = new Criteria();
                criteria2.Add(new Criterion(CorporateEntities.CorpoActor, LifetimeAttributes.Start, Date.Value, Criterion.Operators.LesserThanOrEqual),Criteria.LogicalOperartors.Or);
                criteria2.Add(new Criterion(CorporateEntities.CorpoActor, LifetimeAttributes.Start, null, Criterion.Operators.IsNull),Criteria.LogicalOperartors.Or);
                criteria.Add(criteria2);
                coll.Load(criteria);
                if (coll.Count > 0)
                {
                    var sharesAccountColl = new ShareAccountCollection(Context);
                    Criteria criteria3 = new Criteria();
                    criteria3.Add(new Criterion(CorporateEntities.ShareAccount, ShareAccountAttributes.CorpoActorId, coll.Select(x => x.Id).ToArray(), Criterion.Operators.In));
                    criteria3.Add(new Criterion(CorporateEntities.ShareAccount, ShareAccountAttributes.CategoryId, this.ShareCategoryId.Value));
                    sharesAccountColl.Load(criteria3);
                    if (sharesAccountColl.Count > 0)
                    {
                        var sharesTransactionCol = new ShareTransactionCollection(Context);
                        Criteria criteria4 = new Criteria();
                        criteria4.Add(new Criterion(CorporateEntities.ShareTransaction, ShareTransactionAttributes.DebitAccountId, sharesAccountColl.Select(x => x.Id).ToArray(), Criterion.Operators.In));
                        criteria4.Add(new Criterion(CorporateEntities.ShareTransaction, ShareTransactionAttributes.Date, Date.Value, Criterion.Operators.LesserThanOrEqual));
                        sharesTransactionCol.Load(criteria4);
                        if (sharesTransactionCol.Count > 0)
                        {
                            var shareCertificateCol = new ShareCertificateCollection(Context);
                            Criteria criteria5 = new Criteria();
                            criteria5.Add(new Criterion(CorporateEntities.ShareCertificate, ShareCertificateAttributes.ShareTransactionId, sharesTransactionCol.Select(x => x.Id).ToArray(), Criterion.Operators.In));
                            // Only certificates not yet used by a transfer remain, which is what
                            // makes an actor able to transfer.
                            criteria5.Add(new Criterion(CorporateEntities.ShareCertificate, ShareCertificateAttributes.TransfertTransactionId, null, Criterion.Operators.IsNull));
                            shareCertificateCol.Load(criteria5);
                            if (shareCertificateCol.Count > 0)
                            {
                                // Links certificates to their transactions and transactions to
                                // accounts, so the final filter keeps only actors with at least
                                // one account holding such a transaction, sorted by display name.
                                sharesTransactionCol.AssignCertificatesIssued(shareCertificateCol);
                                sharesAccountColl.AssignShareTransactions(sharesTransactionCol.Where(x => x.CertificateIssued != null));
                                BTCorpo.AssignShareAccount(coll, sharesAccountColl.Where(x => x.Transactions.Count > 0));
                                results.AddRange(coll.Where(x => x.Actor != null && x.Accounts.Count > 0).OrderBy(x=>x.Actor.DisplayName).Select(x=> new Tuple<int, string>(x.Id, x.Actor.DisplayName)));
                            }
                        }
                    }
                }
            }
            return results;
        }

        /// <summary>
        /// Needs a corporation and a date, otherwise returns an empty list; keeps actors with
        /// shareholder or derivative titles active on Date that have an Actor, sorted by display
        /// name. UpdateTransferrorCertificates uses it as the test for which transferrors stay.
        /// </summary>
        private List<Tuple<int, string>> LoadAvailableShareholders()
        {
            var results = new List<Tuple<int, string>>();
            if (this.CorporationId != 0 && this.Date != null)
            {
                CorpoActorCollection coll = new CorpoActorCollection(Context);
                Criteria criteria = new Criteria();
                criteria.Add(new Criterion(CorporateEntities.CorpoActor, CorpoActorAttributes.CorporationId, CorporationId));
                criteria.Add(new Criterion(CorporateEntities.CorpoActor, CorpoActorAttributes.TitleId, BTCorpoActor.GetShareholderAndDerivativeIds(Context), Criterion.Operators.In));
                Criteria criteria1 = new Criteria();
                criteria1.Add(new Criterion(CorporateEntities.CorpoActor, LifetimeAttributes.End, Date.Value, Criterion.Operators.GreaterThanOrEqual), Criteria.LogicalOperartors.Or);
                criteria1.Add(new Criterion(CorporateEntities.CorpoActor, LifetimeAttributes.End, null, Criterion.Operators.IsNull), Criteria.LogicalOperartors.Or);
                criteria.Add(criteria1);
                Criteria criteria2 = new Criteria();
                criteria2.Add(new Criterion(CorporateEntities.CorpoActor, LifetimeAttributes.Start, Date.Value, Criterion.Operators.LesserThanOrEqual), Criteria.LogicalOperartors.Or);
                criteria2.Add(new Criterion(CorporateEntities.CorpoActor, LifetimeAttributes.Start, null, Criterion.Operators.IsNull), Criteria.LogicalOperartors.Or);
                criteria.Add(criteria2);
                coll.Load(criteria);
                if (coll.Count > 0)
                {
                    results.AddRange(coll.Where(x=>x.Actor != null).OrderBy(x => x.Actor.DisplayName).Select(x => new Tuple<int, string>(x.Id, x.Actor.DisplayName)));
                }
            }
            return results;
        }

        /// <summary>
        /// Every share category of the corporation, sorted by name; empty when CorporationId is 0.
        /// </summary>
        private List<Tuple<int, string>> LoadAvailableCategories()
        {
            var results = new List<Tuple<int, string>>();
            if (this.CorporationId != 0)
            {
                var colShareCategories = new ShareCategoryCollection(Context);
                colShareCategories.Load(new Criterion(CorporateEntities.ShareCategory, ShareCategoryAttributes.CorporationId, this.CorporationId), 0, 0);
                if (colShareCategories.Count > 0)
                {
                    results.AddRange(colShareCategories.OrderBy(x=>x.Name).Select(x=> new Tuple<int, string>(x.Id, x.Name)));
                }
            }
            return results;
        }

        /// <summary>
        /// Returns the account of a shareholder in a category, picking the one with the lowest Id
        /// when several exist. When none is found, or either id is null, a new unsaved account is
        /// returned, with a missing id set to 0.
        /// </summary>
        public ShareAccount GetShareAccount(int? shareholderId, int? shareCategoryId)
        {
            if (shareholderId != null && shareCategoryId != null)
            {
                var coll = new ShareAccountCollection(Context);
                var filter = new Criteria();
                filter.Add(new Criterion(CorporateEntities.ShareAccount, ShareAccountAttributes.CorpoActorId, shareholderId.Value));
                filter.Add(new Criterion(CorporateEntities.ShareAccount, ShareAccountAttributes.CategoryId, shareCategoryId.Value));
                // Sorting by Id before asking for one row makes the choice repeatable when an
                // actor has more than one account in the category.
                coll.SortDescriptor.Add(CorporateEntities.ShareAccount, StandardAttributes.Id, SortOrder.Ascending, SortNullOptions.Default);
                coll.Load(filter, 0, 1);
                var account = coll.FirstOrDefault();
                // The new account is only built here; it is written to storage only if the
                // transaction that refers to it saves it.
                if (account == null)
                {
                    account = new ShareAccount(Context);
                    account.CategoryId = shareCategoryId.Value;
                    account.CorpoActorId = shareholderId.Value;
                }
                return account;
            }
            else return new ShareAccount(Context) { CategoryId = shareCategoryId.GetValueOrDefault(), CorpoActorId = shareholderId.GetValueOrDefault() };
        }


        #region Validation

        private void ValidateTransferrors(ValidationResult result)
        {
        }

        /// <summary>
        /// Reports a missing assignee with the same message used for a missing category.
        /// </summary>
        private void ValidateAssignee(ValidationResult result)
        {
            if (this.AssigneeId == null)
            {
                result.ErrorMessage = CoreStrings.ErrorCreditAccountNotDefined;
            }
        }

        private void ValidateShareCategory(ValidationResult result)
        {
            if (this.ShareCategoryId == null)
            {
                result.ErrorMessage = CoreStrings.ErrorCreditAccountNotDefined;
            }
        }

        /// <summary>
        /// With no category loaded only the presence of the date is checked. The checks run in
        /// order and the first failure sets the message and returns.
        /// </summary>
        private void ValidateDate(ValidationResult result)
        {
            if (this.Date == null)
            {
                result.ErrorMessage = CoreStrings.ErrorShareTransactionDateNotDefined;
            }
            else if (this.ShareCategory != null)
            {
                DateRange range = new DateRange(this.ShareCategory.Start, this.ShareCategory.End);
                if (range.Start != null && range.End != null)
                {
                    // Bounds in the wrong order are reported before the date is compared, since no
                    // date could satisfy them.
                    if (range.Start.Value > range.End.Value)
                    {
                        result.ErrorMessage = CoreStrings.ErrShareTransactionDateImpossible;
                        return;
                    }
                    // With both bounds set, a date outside them gets the message that names both
                    // bounds; a date inside them also passes the two single-bound checks below.
                    if (range.Start.Value > this.Date || range.End.Value < this.Date)
                    {
                        result.ErrorMessage = string.Format(CoreStrings.ErrShareTransactionDateRange, range.Start.Value, range.End.Value);
                        return;
                    }
                }
                // Reached with a failure only when one bound is missing, so each message names the
                // single bound that exists.
                if (range.Start != null && (range.Start.Value > this.Date))
                {
                    result.ErrorMessage = string.Format(CoreStrings.ErrorShareTransactionDateBeforeCategory, range.Start.Value);
                    return;
                }
                if (range.End != null && (range.End.Value < this.Date))
                {
                    result.ErrorMessage = string.Format(CoreStrings.ErrorShareTransactionDateAfterCategory, range.End.Value);
                    return;
                }
            }
        }
        #endregion
    }
}
