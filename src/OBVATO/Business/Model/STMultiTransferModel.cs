/*
 * Collects one transferor's share certificates in a category as of a date, lets callers assign
 * parts of them to other shareholders, and turns those assignments into a ranked list of pending
 * operations: one transfer per receiving shareholder, plus one cancellation for the remaining
 * balance. Date, ShareCategoryId and TransferrorId drive everything. Changing one of them clears
 * the cached lists that depend on it, and the lazy getters reload those lists from storage on the
 * next read. UpdateNewCertificates must be called after assignments change, so that
 * NewCertificates matches Certificates again. Save validates the model and both nested
 * collections, then DoSave writes one ShareTransaction per pending operation in rank order, links
 * each one to the previous one, and stops at the first failure.
 */
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Utilities;
using OBVATO.Utilities.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// Per-property rules are registered with the base class's ValidationManager, and IsValid
    /// extends the base check with the two nested collections.
    /// </summary>
    public class STMultiTransferModel : ValidableObjectModel
    {
        #region Members

        /// <summary>
        /// Besides being the transaction date, this is the cut-off used to load certificates,
        /// transferors and shareholders.
        /// </summary>
        Nullable<DateTime> m_Date;
        Nullable<int> m_ShareCategoryId;
        Nullable<int> m_TransferrorId;

        /// <summary>
        /// Cache built from LoadCertificates. Null means it is rebuilt on the next read of
        /// Certificates.
        /// </summary>
        STMultiTransferCertificateCollectionModel m_Certificates;
        /// <summary>
        /// Pending operations. UpdateNewCertificates updates these items in place instead of
        /// replacing them, so values set on an item survive a refresh.
        /// </summary>
        STMultiTransferNewCertificateCollectionModel m_NewCertificates;

        /// <summary>
        /// Each tuple pairs a CorpoActor id with a display name.
        /// </summary>
        List<Tuple<int, string>> m_AvailableTransferrors;
        List<Tuple<int, string>> m_AvailableShareholders;
        /// <summary>
        /// Holds (category id, full name) pairs. Once loaded, it is never cleared by any setter.
        /// </summary>
        List<Tuple<int, string>> m_AvailableShareCategories;

        /// <summary>
        /// Lazily loaded category for ShareCategoryId. It is reset to null whenever the id changes.
        /// </summary>
        ShareCategory m_ShareCategory;
        string m_Note;
        #endregion

        #region Constructor

        public STMultiTransferModel(Context context)
        {
            // Context must be set before any lazy getter runs, because every loader and
            // GetShareAccount builds its collections from it. CorporationId must also be set,
            // otherwise the loaders return empty lists.
            Context = context;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Enregistrer
        /// </summary>
        /// <returns></returns>
        public Status Save()
        {
            // Nothing reaches storage unless the model and both nested collections pass
            // validation.
            if (IsValid())
            {
                // DoSave runs through the storage's Transaction call, and the Status from that
                // call is what Save returns.
                return Context.Storage.Transaction(DoSave, true, true);
            }
            else
            {
                // An invalid model is reported without any storage access.
                return Status.DataNotValid;
            }
        }

        #endregion

        #region Model properties

        /// <summary>
        /// Contexte
        /// </summary>
        public Context Context { get; set; }

        /// <summary>
        /// Identifiant de la compagnie
        /// </summary>
        public int CorporationId { get; set; }

        /// <summary>
        /// Date de la transaction
        /// </summary>
        public Nullable<DateTime> Date
        {
            get
            {
                return m_Date;
            }
            set
            {
                // Nullable comparison: setting the same value (including null to null) does
                // nothing, so no reload and no notifications. Certificates and both actor lists
                // depend on the date, so they are cleared. NewCertificates is left as is.
                if (this.m_Date != value)
                {
                    this.m_Date = value;
                    this.m_Certificates = null;
                    this.m_AvailableTransferrors = null;
                    this.m_AvailableShareholders = null;
                    NotifyPropertyChanged("Date");
                    NotifyPropertyChanged("AvailableTransferrors");
                    NotifyPropertyChanged("AvailableShareholders");
                    NotifyPropertyChanged("Certificates");
                }
            }
        }

        /// <summary>
        /// Identifiant de la catégorie d'action
        /// </summary>
        public Nullable<int> ShareCategoryId
        {
            get
            {
                return m_ShareCategoryId;
            }
            set
            {
                // Certificates, the category object and the transferor list all depend on the
                // category, so they are cleared. The shareholder list does not filter by category,
                // so it is kept.
                if (this.m_ShareCategoryId != value)
                {
                    this.m_ShareCategoryId = value;
                    this.m_Certificates = null;
                    this.m_ShareCategory = null;
                    this.m_AvailableTransferrors = null;
                    NotifyPropertyChanged("ShareCategoryId");
                    NotifyPropertyChanged("AvailableTransferrors");
                    NotifyPropertyChanged("Certificates");
                }
            }
        }

        /// <summary>
        /// Catégroie d'action
        /// </summary>
        public ShareCategory ShareCategory
        {
            get
            {
                // The category loads only when an id is set. Without one this returns null, and
                // ValidateDate then skips its range checks.
                if (this.m_ShareCategory == null && this.ShareCategoryId.HasValue)
                {
                    this.m_ShareCategory = Singleton<ShareCategoryCreator>.Instance.Create(this.ShareCategoryId.Value, Context);
                }

                return this.m_ShareCategory;
            }
        }

        /// <summary>
        /// Identifiant du cédant
        /// </summary>
        public Nullable<int> TransferrorId
        {
            get
            {
                return m_TransferrorId;
            }
            set
            {
                // Both the certificates and the operations derived from them belong to the
                // transferor, so both are cleared. On the next read, NewCertificates is rebuilt
                // from the new transferor's certificates.
                if (this.m_TransferrorId != value)
                {
                    this.m_TransferrorId = value;
                    this.m_Certificates = null;
                    this.m_NewCertificates = null;
                    NotifyPropertyChanged("TransferrorId");
                    NotifyPropertyChanged("Certificates");
                    NotifyPropertyChanged("NewCertificates");
                }
            }
        }

        /// <summary>
        /// Note
        /// </summary>
        public string Note
        {
            get
            {
                return this.m_Note;
            }
            set
            {
                // The note is only copied onto each transaction in DoSave, so changing it
                // invalidates nothing.
                if (this.m_Note != value)
                {
                    this.m_Note = value;
                    NotifyPropertyChanged("Note");
                }
            }
        }

        /// <summary>
        /// Liste des certificats du cédant
        /// </summary>
        public STMultiTransferCertificateCollectionModel Certificates
        {
            get
            {
                // LoadCertificates returns an empty collection when inputs are missing, so this
                // getter never returns null.
                if (m_Certificates == null)
                {
                    m_Certificates = new STMultiTransferCertificateCollectionModel(LoadCertificates());
                }

                return m_Certificates;
            }
        }

        /// <summary>
        /// Liste des nouveaux certificats
        /// </summary>
        public STMultiTransferNewCertificateCollectionModel NewCertificates
        {
            get
            {
                if (m_NewCertificates == null)
                {
                    // The field is assigned before UpdateNewCertificates runs. That method reads
                    // NewCertificates, and because the field is already set, the getter does not
                    // re-enter this branch.
                    m_NewCertificates = new STMultiTransferNewCertificateCollectionModel(new ObservableItemCollection<STMultiTransferNewCertificate>());
                    UpdateNewCertificates();
                }

                return m_NewCertificates;
            }
        }

        #endregion

        #region Available properties

        /// <summary>
        /// Liste des actionnaires disponibles
        /// </summary>
        public List<Tuple<int, string>> AvailableShareholders
        {
            get
            {
                // An empty result is cached too, so a list loaded while CorporationId or Date was
                // missing stays until the Date setter clears it.
                if (this.m_AvailableShareholders == null)
                {
                    m_AvailableShareholders = LoadAvailableShareholders();
                }

                return this.m_AvailableShareholders;
            }
        }

        /// <summary>
        /// Liste des cédants disponibles
        /// </summary>
        public List<Tuple<int, string>> AvailableTransferrors
        {
            get
            {
                // Cleared only by the Date and ShareCategoryId setters. A list loaded before all
                // inputs were set stays empty until one of them changes.
                if (this.m_AvailableTransferrors == null)
                {
                    m_AvailableTransferrors = LoadAvailableTransferrors();
                }

                return this.m_AvailableTransferrors;
            }
        }

        /// <summary>
        /// Liste des catégories d'action disponibles
        /// </summary>
        public List<Tuple<int, string>> AvailableShareCategories
        {
            get
            {
                if (this.m_AvailableShareCategories == null)
                {
                    // Depends only on CorporationId, so it is loaded once.
                    m_AvailableShareCategories = LoadAvailableCategories();
                }

                return this.m_AvailableShareCategories;
            }
        }

        #endregion

        #region Validable methods

        protected override void InitializeValidationManager()
        {
            // Each rule is keyed by the property name it reports on, so its message attaches to
            // that property.
            ValidationManager.Register("Date", ValidateDate);
            ValidationManager.Register("ShareCategoryId", ValidateShareCategory);
            ValidationManager.Register("TransferrorId", ValidateTransferror);
            ValidationManager.Register("Certificates", ValidateCertificates);
        }

        public override bool IsValid()
        {
            // Every check runs even after an earlier one fails, so both nested collections are
            // always validated. Reading Certificates or NewCertificates here may load them from
            // storage first.
            var valide = base.IsValid();

            if (!Certificates.IsValid())
            {
                valide = false;
            }

            if (!NewCertificates.IsValid())
            {
                valide = false;
            }

            return valide;
        }

        protected override void FillErrorMsg(List<string> errors, int errorLevel = 0)
        {
            // The bullet prefix indents the nested collections' messages under the model's own
            // messages.
            var tabulation = "      • ";
            base.FillErrorMsg(errors, errorLevel);
            // Each collection contributes one entry, added after the base class's messages.
            errors.Add(Certificates.GetCollectionErrorMsg(Certificates.Name, tabulation, errorLevel));
            errors.Add(NewCertificates.GetCollectionErrorMsg(Certificates.Name, tabulation, errorLevel));
        }
        #endregion

        #region Loading

        /// <summary>
        /// Effectuer la sauvegarde multi-transactions
        /// </summary>
        /// <returns></returns>
        private Status DoSave()
        {
            // Starts as Ok, so an empty NewCertificates, or items that produce no certificate
            // operation, returns Ok without writing anything. previous holds the last transaction
            // handled, so the next one can link to it.
            var status = Status.Ok;

            //Précédente transaction pour lier les opérations
            ShareTransaction previous = null;

            //Créer les nouvelle certificats
            foreach (var newCertificate in NewCertificates.OrderBy(x => x.Rank))
            {
                //Si on fait une cession
                if (newCertificate.Operation == ShareOperations.Cession)
                {
                    // The loop goes in Rank order, which UpdateNewCertificates sets: transfers
                    // first, in the order their receivers were first met, then the cancellation
                    // last. Each transfer becomes a new transaction (id 0) that carries the
                    // model's corporation, date and note.
                    var newCertificateTransaction = new ShareTransaction(0, Context)
                    {
                        Operation = newCertificate.Operation,
                        CorporationId = this.CorporationId,
                        Date = this.Date,
                        Note = this.Note
                    };

                    // GetShareAccount returns the existing account for the shareholder and
                    // category, or a new unsaved one. A receiver who never held this category
                    // still gets an account object.
                    newCertificateTransaction.DebitAccount = GetShareAccount(newCertificate.DebitShareholderId, this.ShareCategoryId);
                    newCertificateTransaction.CreditAccount = GetShareAccount(newCertificate.CreditShareholderId, this.ShareCategoryId);
                    // Example: TotalAmount 1500 over TotalQuantity 300 gives 5 per share. A
                    // quantity of 0 gives 0 instead of dividing by zero.
                    newCertificateTransaction.ConsiderationPerShare = newCertificate.TotalQuantity != 0 ? newCertificate.TotalAmount / newCertificate.TotalQuantity : 0;
                    // The same quantity is debited from the transferor and credited to the
                    // receiver, so the total number of shares does not change.
                    newCertificateTransaction.CreditedQuantity = newCertificate.TotalQuantity;
                    newCertificateTransaction.DebitedQuantity = newCertificate.TotalQuantity;
                    newCertificateTransaction.TotalConsideration = newCertificate.TotalAmount;
                    newCertificateTransaction.TotalPaid = newCertificate.TotalPaidAmount;

                    // A transfer number typed on the item wins. Otherwise the next number comes
                    // from the transaction's corporation, which is resolved through the
                    // CorporationId set above.
                    if (!String.IsNullOrWhiteSpace(newCertificate.NewTransferNumber))
                    {
                        newCertificateTransaction.TransfertNumber = newCertificate.NewTransferNumber;
                    }
                    else
                    {
                        // The certificate built next uses the same rule when UseCertificate is on:
                        // the typed number, otherwise the next number from the receiving account's
                        // category. When UseCertificate is off, the number is an empty string.
                        newCertificateTransaction.TransfertNumber = newCertificateTransaction.Corporation.GetNextTransfertNumber(false).ToString();
                    }

                    //Générer le numéro de certificat 
                    newCertificateTransaction.CertificateIssued = new ShareCertificate(Context)
                    {
                        Number = (newCertificate.UseCertificate ? (!String.IsNullOrWhiteSpace(newCertificate.NewCertificateNumber) ? newCertificate.NewCertificateNumber : newCertificateTransaction.CreditAccount.Category.GetNextCertificate()) : string.Empty),
                        IssuedFrom = newCertificateTransaction
                    };

                    //Assigner les certificats précédent en fonction des assignations
                    foreach (var oldCertificate in Certificates)
                    {
                        // An operation has to reference an existing certificate, so entries
                        // without an id are skipped.
                        if (oldCertificate.CertificateId.HasValue)
                        {
                            //Trouver l'assignation
                            var assignee = oldCertificate.Assignees.Where(y => y.AssigneeId == newCertificate.CreditShareholderId);

                            // Where can match several assignee entries for the same receiver on
                            // one certificate, which is why the quantities are summed. Example:
                            // entries of 10 and 5 shares to receiver 34 on one certificate give
                            // one operation of 15.
                            if (assignee.Any())
                            {
                                newCertificateTransaction.CertificateOperations.Add(new CertificateOperation(Context)
                                {
                                    CertificateId = oldCertificate.CertificateId.Value,
                                    Quantity = assignee.Sum(x => x.Quantity),
                                    Transaction = newCertificateTransaction
                                });
                            }
                        }
                    }

                    //Lier les transactions
                    if (previous != null)
                    {
                        // Each transaction points to the one handled in the previous iteration,
                        // chaining all the transactions of one multi-transfer.
                        newCertificateTransaction.LinkedTransactionId = previous.Id;
                    }

                    //Sauvegarder
                    if (newCertificateTransaction.CertificateOperations.Count > 0)
                    {
                        // A transaction is written only if at least one certificate operation was
                        // attached. Otherwise status keeps its previous value and nothing is
                        // saved.
                        status = newCertificateTransaction.Save();
                    }

                    if (status != Status.Ok)
                    {
                        // The save error is stored under "NewCertificates" on the failing
                        // transaction's validation manager. The loop then ends, so later
                        // operations are not attempted.
                        newCertificateTransaction.ValidationManager.SetErrorMessage("NewCertificates", newCertificateTransaction.Error);
                        return status;
                    }

                    // This assignment happens whether or not a save took place.
                    previous = newCertificateTransaction;
                }
                else if (newCertificate.Operation == ShareOperations.Annulation
                    && newCertificate.TotalQuantity > 0)
                {
                    // A cancellation involves only the transferor's own account. Items with zero
                    // quantity never reach this branch.
                    var newCertificateTransaction = new ShareTransaction(0, Context)
                    {
                        Operation = newCertificate.Operation,
                        CorporationId = this.CorporationId,
                        Date = this.Date,
                        Note = this.Note
                    };

                    newCertificateTransaction.DebitAccount = GetShareAccount(newCertificate.DebitShareholderId, this.ShareCategoryId);
                    // Debit and credit are the same account, and only CreditedQuantity is set.
                    // TotalQuantity is the summed balance that UpdateNewCertificates computed.
                    newCertificateTransaction.CreditAccount = newCertificateTransaction.DebitAccount;
                    newCertificateTransaction.CreditedQuantity = newCertificate.TotalQuantity;

                    //Générer le numéro de certificat
                    newCertificateTransaction.CertificateIssued = new ShareCertificate(Context)
                    {
                        Number = (newCertificate.UseCertificate ? (!String.IsNullOrWhiteSpace(newCertificate.NewCertificateNumber) ? newCertificate.NewCertificateNumber : newCertificateTransaction.CreditAccount.Category.GetNextCertificate()) : string.Empty),
                        IssuedFrom = newCertificateTransaction
                    };

                    //Assigner les certificats précédent en fonction de ce qui a été annulé
                    foreach (var oldCertificate in Certificates)
                    {
                        //Si le solde du certificat est plus grand que 0 et que les brins sont annulés (assignés)
                        if (oldCertificate.Balance > 0 && oldCertificate.CertificateId != null && oldCertificate.Assignees.Any())
                        {
                            // Each certificate with a positive Balance, an id and at least one
                            // assignee contributes its whole Balance. This mirrors the filter
                            // UpdateNewCertificates uses to size the cancellation. Example:
                            // balances 20 and 0 on assigned certificates give a single operation
                            // of 20.
                            newCertificateTransaction.CertificateOperations.Add(new CertificateOperation(Context)
                            {
                                CertificateId = oldCertificate.CertificateId.Value,
                                Quantity = oldCertificate.Balance,
                                Transaction = newCertificateTransaction
                            });
                        }
                    }

                    //Lier les transactions
                    if (previous != null)
                    {
                        // The cancellation is chained to the last transfer handled, because it
                        // comes last in rank order.
                        newCertificateTransaction.LinkedTransactionId = previous.Id;
                    }

                    //Sauvegarder
                    if (newCertificateTransaction.CertificateOperations.Count > 0)
                    {
                        status = newCertificateTransaction.Save();
                    }

                    if (status != Status.Ok)
                    {
                        // Same failure handling as for transfers: record the error and stop.
                        newCertificateTransaction.ValidationManager.SetErrorMessage("NewCertificates", newCertificateTransaction.Error);
                        return status;
                    }

                    previous = newCertificateTransaction;
                }
            }

            // Returns Ok, or the status of the last save attempted.
            return status;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Charger les certificats du cédant
        /// </summary>
        /// <returns></returns>
        private ObservableItemCollection<STMultiTransferCertificate> LoadCertificates()
        {
            // When any input is missing, the empty collection is returned, so the Certificates
            // getter always has something to wrap.
            var collection = new ObservableItemCollection<STMultiTransferCertificate>();

            if (Date.HasValue
                && ShareCategoryId.HasValue
                && TransferrorId.HasValue)
            {
                // Certificates come from the transferor's account in the selected category.
                // Because of the checks above, both ids are set here.
                var shareAccount = GetShareAccount(TransferrorId, ShareCategoryId);

                // A missing account, or an account without a certificate list, yields no
                // certificates.
                if (shareAccount == null || shareAccount.Certificates == null)
                {
                    return collection;
                }

                //On cherche tout les certificats non annulés dont la date d'émission est inférieure à la date de la nouvelle transaction.
                foreach (var certificate in shareAccount.Certificates.Where(x => !x.IsCanceled && x.IssuedFrom != null && x.IssuedFrom.Date <= Date))
                {
                    // The loop above keeps certificates that are not canceled and were issued by a
                    // transaction dated on or before the model's Date. Certificates with no
                    // issuing transaction are dropped. NumberOfShares is the quantity credited by
                    // the issuing transaction.
                    collection.Add(new STMultiTransferCertificate(this)
                    {
                        CertificateId = certificate.Id,
                        CertificateNumber = certificate.Number,
                        Date = certificate.IssuedFrom.Date,
                        NumberOfShares = certificate.IssuedFrom.CreditedQuantity
                    });
                }
            }

            return collection;
        }

        /// <summary>
        /// Mettre à jour les certificats et multiples transactions
        /// </summary>
        public void UpdateNewCertificates()
        {
            //Table des nouvelles transactions de certificat entre deux actionnaires (Afin de ne pas créer des doublons
            var newCertOperationsByShareholderId = new Dictionary<string, STMultiTransferNewCertificate>();

            //UNIQUEMENT SI UN CEDANT EST SELECTIONNE
            if (TransferrorId.HasValue)
            {
                // Ranks are handed out in the order operations are first created, which is the
                // order DoSave later saves them in.
                int rank = 0;

                //Récupérer les certificat de cédant
                foreach (var certificate in Certificates)
                {
                    //Collecter les opérations de cessions
                    foreach (var assignment in certificate.Assignees)
                    {
                        //Le nom uniquant la propriété
                        var key = (ShareOperations.Cession).ToString() + "_" + this.TransferrorId.GetValueOrDefault().ToString() + "_" + assignment.AssigneeId.GetValueOrDefault().ToString();
                        // The key built above joins operation, transferor id and assignee id with
                        // underscores (for example, something like "<operation>_12_34"). All
                        // assignments to the same shareholder, across all certificates, merge into
                        // one operation. A null AssigneeId becomes 0.
                        STMultiTransferNewCertificate operation = null;

                        //Essayer d'estayer d'obtenir dans le dictionnqire
                        if (!newCertOperationsByShareholderId.TryGetValue(key, out operation))
                        {
                            // The first assignment seen for a shareholder creates that
                            // shareholder's operation with the next rank.
                            operation = new STMultiTransferNewCertificate(this.Context)
                            {
                                Operation = ShareOperations.Cession,
                                DebitShareholderId = this.TransferrorId,
                                CreditShareholderId = assignment.AssigneeId,
                                Rank = rank
                            };

                            rank++;

                            //Ajouter dans le dictionnaire
                            newCertOperationsByShareholderId.Add(key, operation);
                        }

                        // Example: certificate A assigns 10 shares to shareholder 34, and
                        // certificate B assigns 20 to 34 and 5 to 56. The result is an operation
                        // for 34 with rank 0 and quantity 30, and one for 56 with rank 1 and
                        // quantity 5. Amounts add up the same way.
                        operation.TotalQuantity += assignment.Quantity;
                        operation.TotalAmount += assignment.TotalAmount;
                        operation.TotalPaidAmount += assignment.TotalPaidAmount;
                    }
                }

                //Calculer les opérations d'annulations
                var balanceOfCertificates = Certificates.Where(x => x.Assignees.Any()).Sum(x => x.Balance);

                // Only certificates that have at least one assignee count toward the cancellation.
                // If their balances sum to zero or less, no cancellation is created.
                if (balanceOfCertificates > 0)
                {
                    // The cancellation has no CreditShareholderId, so when its key is rebuilt in
                    // the reconcile loop, GetValueOrDefault turns the null into 0. That matches
                    // the "_0" suffix used when it is added.
                    var obj = new STMultiTransferNewCertificate(Context)
                    {
                        Operation = ShareOperations.Annulation,
                        DebitShareholderId = this.TransferrorId,
                        TotalQuantity = balanceOfCertificates,
                        Rank = rank
                    };

                    rank++;

                    //Ajouter dans le dictionnaire
                    newCertOperationsByShareholderId.Add((ShareOperations.Annulation).ToString() + "_" + this.TransferrorId.GetValueOrDefault().ToString() + "_" + "0", obj);
                }
            }

            //Tritrer tout les items dans une clone
            foreach (var newCertificateOperationInCollection in NewCertificates.ToList())
            {
                //Si l'opération et elle se produit
                STMultiTransferNewCertificate corresondingCertOperation = null;
                // Existing items are keyed the same way as the freshly computed ones. Iterating a
                // ToList snapshot lets items be removed from NewCertificates inside the loop.
                var key = newCertificateOperationInCollection.Operation.ToString() + "_" + newCertificateOperationInCollection.DebitShareholderId.GetValueOrDefault().ToString() + "_" + newCertificateOperationInCollection.CreditShareholderId.GetValueOrDefault().ToString();

                // When TransferrorId is null, the dictionary is empty, so every existing item is
                // removed below.
                if (newCertOperationsByShareholderId.TryGetValue(key, out corresondingCertOperation))
                {
                    // The existing object is kept and only its rank and totals are refreshed, so
                    // other values already set on it, such as typed transfer or certificate
                    // numbers, survive the update.
                    newCertificateOperationInCollection.Rank = corresondingCertOperation.Rank;
                    newCertificateOperationInCollection.TotalQuantity = corresondingCertOperation.TotalQuantity;
                    newCertificateOperationInCollection.TotalAmount = corresondingCertOperation.TotalAmount;
                    newCertificateOperationInCollection.TotalPaidAmount = corresondingCertOperation.TotalPaidAmount;
                    // Removing the matched entry leaves only operations that are not yet in the
                    // collection.
                    newCertOperationsByShareholderId.Remove(key);
                }
                else
                {
                    //Retirer de la collection car cette opération est introuvable
                    NewCertificates.Remove(newCertificateOperationInCollection);
                }
            }

            //Sinon il faut l'ajouter
            foreach (var newCertificateOp in newCertOperationsByShareholderId.Values)
            {
                // Whatever is left is new. The order of insertion does not matter, because DoSave
                // sorts by Rank.
                NewCertificates.Add(newCertificateOp);
            }
        }

        /// <summary>
        /// Charger les transferrors disponibles
        /// </summary>
        /// <returns></returns>
        private List<Tuple<int, string>> LoadAvailableTransferrors()
        {
            // The list is empty unless every query stage below finds rows.
            var list = new List<Tuple<int, string>>();

            // Transferors need a category as well, because holdings are checked per category.
            if (CorporationId != 0 && Date.HasValue && ShareCategoryId.HasValue)
            {
                //Activer les contact-compagnie
                var corpoActors = new CorpoActorCollection(Context);

                //Critère de chargement des actionnaires de la compagnie
                var criteria = new Criteria();
                // Selects the corporation's actors whose title id is the one GetTitleId returns
                // for 3.
                criteria.Add(new Criterion(CorporateEntities.CorpoActor, CorpoActorAttributes.Corporation, CorporationId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
                criteria.Add(new Criterion(CorporateEntities.CorpoActor, CorpoActorAttributes.Title, BTCorpoActor.GetTitleId(3, Context), Criterion.Operators.Equal), Criteria.LogicalOperartors.And);

                //L'actionnaire détient des actions à la date de la nouvelle transaction
                var endCriteria = new Criteria();
                // Each OR group is added as a single AND term, which gives (End >= Date OR End is
                // null) AND (Start <= Date OR Start is null). In other words, the actor's lifetime
                // covers the Date, and open ends count as unbounded.
                endCriteria.Add(new Criterion(CorporateEntities.CorpoActor, LifetimeAttributes.End, Date.Value, Criterion.Operators.GE), Criteria.LogicalOperartors.Or);
                endCriteria.Add(new Criterion(CorporateEntities.CorpoActor, LifetimeAttributes.End, null, Criterion.Operators.NULL), Criteria.LogicalOperartors.Or);
                criteria.Add(endCriteria, Criteria.LogicalOperartors.And);

                var startCriteria = new Criteria();
                startCriteria.Add(new Criterion(CorporateEntities.CorpoActor, LifetimeAttributes.Start, Date.Value, Criterion.Operators.LE), Criteria.LogicalOperartors.Or);
                startCriteria.Add(new Criterion(CorporateEntities.CorpoActor, LifetimeAttributes.Start, null, Criterion.Operators.NULL), Criteria.LogicalOperartors.Or);
                criteria.Add(startCriteria, Criteria.LogicalOperartors.And);

                corpoActors.Load(criteria);

                // Each later stage runs only when the previous one found rows. Any empty stage
                // ends the search with an empty list.
                if (corpoActors.Count > 0)
                {
                    //Activer les share account
                    var shareAccounts = new ShareAccountCollection(Context);

                    //Critère de chargement des comptes d'action des actionnaires
                    criteria = new Criteria();
                    // Loads the accounts those actors hold in the selected category.
                    criteria.Add(new Criterion(CorporateEntities.ShareAccount, ShareAccountAttributes.Actor, corpoActors.Select(x => x.Id).ToArray(), Criterion.Operators.IN), Criteria.LogicalOperartors.And);
                    criteria.Add(new Criterion(CorporateEntities.ShareAccount, ShareAccountAttributes.Category, ShareCategoryId.Value, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
                    shareAccounts.Load(criteria);

                    if (shareAccounts.Count > 0)
                    {
                        //Activer les transactions
                        var transactions = new ShareTransactionCollection(Context);

                        criteria = new Criteria();
                        // Loads the transactions that credited those accounts on or before the
                        // Date.
                        criteria.Add(new Criterion(CorporateEntities.ShareTransaction, ShareTransactionAttributes.Credit, shareAccounts.Select(x => x.Id).ToArray(), Criterion.Operators.IN), Criteria.LogicalOperartors.And);
                        criteria.Add(new Criterion(CorporateEntities.ShareTransaction, ShareTransactionAttributes.Date, Date.Value, Criterion.Operators.LE), Criteria.LogicalOperartors.And);

                        transactions.Load(criteria);

                        if (transactions.Count > 0)
                        {
                            //Activer les certificats émis
                            var certificatesIssued = new ShareCertificateCollection(Context);

                            //Critère de chargement des certificats non annulés émis par les transactions
                            criteria = new Criteria();
                            criteria.Add(new Criterion(CorporateEntities.ShareCertificate, ShareCertificateAttributes.IssuedFrom, transactions.Select(x => x.Id).ToArray(), Criterion.Operators.IN), Criteria.LogicalOperartors.And);
                            // A null Canceled value marks a certificate that was not canceled.
                            criteria.Add(new Criterion(CorporateEntities.ShareCertificate, ShareCertificateAttributes.Canceled, null, Criterion.Operators.NULL), Criteria.LogicalOperartors.And);
                            certificatesIssued.Load(criteria);

                            if (certificatesIssued.Count > 0)
                            {
                                // The results are wired bottom-up: certificates onto their
                                // transactions, transactions with a certificate onto accounts, and
                                // accounts with at least one such transaction onto actors.
                                transactions.AssignCertificatesIssued(certificatesIssued);
                                shareAccounts.AssignShareTransactions(transactions.Where(x => x.CertificateIssued != null));
                                BTCorpo.AssignShareAccount(corpoActors, shareAccounts.Where(x => x.Transactions.Count > 0));

                                // Only actors with a loaded Actor and at least one qualifying
                                // account are offered, sorted by display name. The tuple id is the
                                // CorpoActor id, which GetShareAccount matches against the
                                // account's Actor.
                                list.AddRange(
                                 from x in corpoActors.Where(x => x.Actor != null && x.Accounts.Count > 0).OrderBy(x => x.Actor.DisplayName)
                                 select new Tuple<int, string>(x.Id, x.Actor.DisplayName)
                                );
                            }
                        }
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Charger les actionnaires disponibles
        /// </summary>
        /// <returns></returns>
        List<Tuple<int, string>> LoadAvailableShareholders()
        {
            var list = new List<Tuple<int, string>>();

            // Unlike transferors, receivers do not need a category or current holdings. Any actor
            // with the title and a lifetime covering the Date qualifies.
            if (CorporationId != 0 && Date.HasValue)
            {
                //Activer les contact-compagnie
                var corpoActors = new CorpoActorCollection(Context);

                //Critère de chargement des actionnaires de la compagnie
                var criteria = new Criteria();
                criteria.Add(new Criterion(CorporateEntities.CorpoActor, CorpoActorAttributes.Corporation, CorporationId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
                criteria.Add(new Criterion(CorporateEntities.CorpoActor, CorpoActorAttributes.Title, BTCorpoActor.GetTitleId(3, Context), Criterion.Operators.Equal), Criteria.LogicalOperartors.And);

                //L'actionnaire détient des actions à la date de la nouvelle transaction
                var endCriteria = new Criteria();
                endCriteria.Add(new Criterion(CorporateEntities.CorpoActor, LifetimeAttributes.End, Date.Value, Criterion.Operators.GE), Criteria.LogicalOperartors.Or);
                endCriteria.Add(new Criterion(CorporateEntities.CorpoActor, LifetimeAttributes.End, null, Criterion.Operators.NULL), Criteria.LogicalOperartors.Or);
                criteria.Add(endCriteria, Criteria.LogicalOperartors.And);

                var startCriteria = new Criteria();
                startCriteria.Add(new Criterion(CorporateEntities.CorpoActor, LifetimeAttributes.Start, Date.Value, Criterion.Operators.LE), Criteria.LogicalOperartors.Or);
                startCriteria.Add(new Criterion(CorporateEntities.CorpoActor, LifetimeAttributes.Start, null, Criterion.Operators.NULL), Criteria.LogicalOperartors.Or);
                criteria.Add(startCriteria, Criteria.LogicalOperartors.And);

                corpoActors.Load(criteria);

                if (corpoActors.Count > 0)
                {
                    // Actors without a loaded Actor are left out, because the display name comes
                    // from it.
                    list.AddRange(
                        from x in corpoActors.Where(x => x.Actor != null).OrderBy(x => x.Actor.DisplayName)
                        select new Tuple<int, string>(x.Id, x.Actor.DisplayName)
                    );
                }
            }

            return list;
        }

        /// <summary>
        /// Charger les catégories d'action disponibles
        /// </summary>
        /// <returns></returns>
        private List<Tuple<int, string>> LoadAvailableCategories()
        {
            var list = new List<Tuple<int, string>>();

            // Without a corporation, no categories are offered.
            if (CorporationId != 0)
            {
                var shareCategories = new ShareCategoryCollection(Context);
                shareCategories.Load(new Criterion(CorporateEntities.ShareCategory, ShareCategoryAttributes.Corporation, CorporationId, Criterion.Operators.Equal));

                if (shareCategories.Count > 0)
                {
                    list.AddRange(
                        from x in shareCategories.OrderBy(x => x.FullName)
                        select new Tuple<int, string>(x.Id, x.FullName)
                    );
                }
            }

            return list;
        }

        /// <summary>
        /// Obtenir un compte d'action depuis la BD à partir du contact-compagnie et de la catégorie
        /// </summary>
        /// <returns></returns>
        private ShareAccount GetShareAccount(Nullable<int> shareholderId, Nullable<int> shareCategoryId)
        {
            // Both ids are needed to search storage. Otherwise an unsaved account is returned,
            // with 0 for any missing id.
            if (shareholderId.HasValue && shareCategoryId.HasValue)
            {
                //Rechercher le compte dans la BD pour voir si il existe déjà
                var shareAccount = new ShareAccountCollection(Context);

                //Critère de chargement des comptes
                var criteria = new Criteria();
                criteria.Add(new Criterion(CorporateEntities.ShareAccount, ShareAccountAttributes.Actor, shareholderId.Value, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
                criteria.Add(new Criterion(CorporateEntities.ShareAccount, ShareAccountAttributes.Category, shareCategoryId.Value, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
                
                //Il faut lire dans l'ordre d'assignation car il est possible que le compte existe plusieurs fois
                shareAccount.SortDescriptor.Add(CorporateEntities.ShareAccount, StandardAttributes.Id, SortOrder.Ascending);

                //Charger le premier compte
                shareAccount.Load(criteria, 0, 1);
                
                ShareAccount corpoAccount = shareAccount.FirstOrDefault();

                //Si le compte n'est pas dans la BD
                if (corpoAccount == null)
                {
                    // A new account is only built here, not saved, and it carries the requested
                    // category and actor.
                    corpoAccount = new ShareAccount(Context);
                    corpoAccount.CategoryId = shareCategoryId.GetValueOrDefault();
                    corpoAccount.CorpoActorId = shareholderId.GetValueOrDefault();
                }

                return corpoAccount;
            }
            else
            {
                return new ShareAccount(Context)
                {
                    CategoryId = shareCategoryId.GetValueOrDefault(),
                    CorpoActorId = shareholderId.GetValueOrDefault()
                };
            }
        }
        #endregion

        #region Validation rules

        private void ValidateCertificates(ValidationResult result)
        {
        }

        /// <summary>
        /// Validating the transferror
        /// </summary>
        /// <param name="result"></param>
        private void ValidateTransferror(ValidationResult result)
        {
            // The transferor is required, because certificates and operations are derived from it.
            if (!TransferrorId.HasValue)
            {
                result.ErrorMessage = CoreStrings.ErrorCreditAccountNotDefined;
            }
        }

        /// <summary>
        /// Validating the share category
        /// </summary>
        /// <param name="result"></param>
        private void ValidateShareCategory(ValidationResult result)
        {
            // The category is required, because certificates and accounts are looked up per
            // category.
            if (!ShareCategoryId.HasValue)
            {
                result.ErrorMessage = CoreStrings.ErrorCreditAccountNotDefined;
            }
        }

        /// <summary>
        /// Validating the transaction date
        /// </summary>
        /// <param name="result"></param>
        void ValidateDate(ValidationResult result)
        {
            // A missing date fails immediately, and no range checks run.
            if (!Date.HasValue)
            {
                result.ErrorMessage = CoreStrings.ErrorShareTransactionDateNotDefined;
            }
            else
            {
                // When no category can be loaded, any date is accepted.
                if (ShareCategory != null)
                {
                    DateRange dateRange = new DateRange(ShareCategory.Start, ShareCategory.End);

                    if (dateRange.Start.HasValue && dateRange.End.HasValue)
                    {
                        // A category whose Start is after its End rejects every date.
                        if (dateRange.Start.Value > dateRange.End.Value)
                        {
                            result.ErrorMessage = CoreStrings.ErrShareTransactionDateImpossible;
                            return;
                        }

                        // When both bounds exist, the date must fall within them, inclusive. A
                        // date outside the bounds returns here with the combined range message.
                        if (dateRange.Start.Value > Date || dateRange.End.Value < Date)
                        {
                            result.ErrorMessage = string.Format(CoreStrings.ErrShareTransactionDateRange, dateRange.Start.Value, dateRange.End.Value);
                            return;
                        }
                    }

                    // Reached with one open end, or when a bounded date already passed. Only the
                    // bound that is present is checked, each with its own message.
                    if (dateRange.Start.HasValue && dateRange.Start.Value > Date)
                    {
                        result.ErrorMessage = string.Format(CoreStrings.ErrorShareTransactionDateBeforeCategory, dateRange.Start.Value);
                    }
                    else if (dateRange.End.HasValue && dateRange.End.Value < Date)
                    {
                        result.ErrorMessage = string.Format(CoreStrings.ErrorShareTransactionDateAfterCategory, dateRange.End.Value);
                    }
                }
            }
        }
        #endregion
    }
}
