/*
 * Copies corporation records from a source context into a target context as part of a migration,
 * rebuilding each corporation's dependent data and translating every foreign key through the
 * shared mapping tables in Context.Mappings. The base importer loads source CorporationInfo rows
 * through the collection built in the constructor, filtered by the criterion set in Initialize,
 * and calls Import once per record. Import saves the corporation first, then share categories,
 * shareholders with their accounts, transactions and certificates, recording each new id in a
 * mapping as it goes. The order matters because each later step looks up ids that earlier steps
 * added; the remaining child lists are attached last and persisted by the closing Save.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.PerformOperations;
using OBVATO.Utilities;
using System;
using System.Linq;

namespace OBVATO.ImportExport
{
    #region CorpoImporter

    /// <summary>
    /// Both generic arguments are CorporationInfo, so each source record is read and written as the
    /// same entity type, in different contexts.
    /// </summary>
    internal class CorpoImporter : BaseImporter<CorporationInfo, CorporationInfo>
    {
        /// <summary>
        /// Registers the importer under the name "corpo" and supplies a factory that the base class
        /// calls with a context to build the source collection.
        /// </summary>
        public CorpoImporter(MigrationContext context) : base(context, "corpo", (ctx) =>
        {
            var collection = new CorporationInfoCollection(ctx);
            // Orders source corporations by ascending Id, with null ids first, so records are
            // imported in a stable order.
            collection.SortDescriptor.Add(CorporateEntities.CorporationInfo, StandardAttributes.Id, OBVATO.Core.DataObjects.SortOrder.Ascending, SortNullOptions.NullsFirst);
            return collection;
        })
        { }

        /// <summary>
        /// Performs no checks; validation always succeeds for this importer.
        /// </summary>
        public override bool Validate()
        {
            return true;
        }

        /// <summary>
        /// Narrows which corporations are read, then defers to the base initialization.
        /// </summary>
        protected override Status Initialize()
        {
            // The criterion is set only when specific actors were requested; with no actor ids the
            // Criteria property is left as it was before this method ran.
            if (this.Context.ActorIds != null && this.Context.ActorIds.Length > 0)
            {
                // An explicit list of corporation ids restricts the import to those ids; otherwise
                // every corporation with a non-null Id matches.
                if (this.Context.CorpoInfoIds != null && this.Context.CorpoInfoIds.Any())
                    this.Criteria = new Criterion(CorporateEntities.CorporationInfo, StandardAttributes.Id, this.Context.CorpoInfoIds, Criterion.Operators.IsIn);
                else
                    this.Criteria = new Criterion(CorporateEntities.CorporationInfo, StandardAttributes.Id, null, Criterion.Operators.IsNotNull);
            }

            return base.Initialize();
        }

        /// <summary>
        /// Builds one target corporation and its dependents; returns the first failing Status, or
        /// Status.Error when a sub-transfer reports failure.
        /// </summary>
        protected override Status Import(CorporationInfo corpoInfoFrom)
        {
            // Id 0 marks a new record in the target context; the Id and the actor-related ids are
            // excluded from CopyFrom because source ids are meaningless in the target.
            var corpoInfoTo = new CorporationInfo(0, this.Context.ContextTo);
            corpoInfoTo.CopyFrom(corpoInfoFrom, false , StandardAttributes.Id, CorporationInfoAttributes.ActorId, CorporationInfoAttributes.CheckerId);

            // ActorMapping must already hold the source actor, so actors have to be imported
            // before corporations.
            corpoInfoTo.ActorId = this.Context.Mappings.ActorMapping.Get(corpoInfoFrom.ActorId);

            if (corpoInfoFrom.CheckerId != 0)
                corpoInfoTo.CheckerId = this.Context.Mappings.ActorMapping.Get(corpoInfoFrom.CheckerId);
            if (corpoInfoTo.CheckerFirmId != 0)
                corpoInfoTo.CheckerFirmId = this.Context.Mappings.ActorMapping.Get(corpoInfoFrom.CheckerFirmId);
            // The address is not copied; it is matched by equivalence among the mapped actor's
            // addresses in the target, and FirstOrDefault leaves it null when none matches.
            if (corpoInfoFrom.AddressForServiceId != 0)
                corpoInfoTo.AddressForService = corpoInfoTo.Actor.Addresses.FirstOrDefault(x => x.IsEquivalent(corpoInfoFrom.AddressForService));
            if (corpoInfoFrom.AddressForServiceContactId != 0)
                corpoInfoTo.AddressForServiceContactId = this.Context.Mappings.ContactMapping.Get(corpoInfoFrom.AddressForServiceContactId);

            // Each localizable value is resolved against a named list through MigrationUtils, so
            // the list names must match those in the target.
            corpoInfoTo.LegalForm = MigrationUtils.GetLocalizableString("corpo_legal_form", corpoInfoFrom.LegalForm, this.Context);
            corpoInfoTo.IntialLegalSystem = MigrationUtils.GetLocalizableString("corpo_legal_system", corpoInfoFrom.IntialLegalSystem, this.Context);
            corpoInfoTo.CurrentLegalSystem = MigrationUtils.GetLocalizableString("corpo_legal_system", corpoInfoFrom.CurrentLegalSystem, this.Context);
            corpoInfoTo.EndReason = MigrationUtils.GetLocalizableString("corpo_end_reason", corpoInfoFrom.EndReason, this.Context);
            corpoInfoTo.NumberEmployees = MigrationUtils.GetLocalizableString("corpo_number_employees", corpoInfoFrom.NumberEmployees, this.Context);
            corpoInfoTo.CorporationType = MigrationUtils.GetLocalizableString("corporation_type", corpoInfoFrom.CorporationType, this.Context);
            corpoInfoTo.CorporationStatus = MigrationUtils.GetLocalizableString("corporation_status", corpoInfoFrom.CorporationStatus, this.Context);
            // The corporation is saved before any child so that children referencing it, and the
            // mappings built below, work with a persisted record.
            var status = corpoInfoTo.Save();
            if (status != Status.Success)
            {
                this.Log.Error("Unable to import CorpoInfo for {0} - {1}", corpoInfoTo.Actor.DisplayName, status);
                return status;
            }

            // Categories come first because shareholder accounts translate their CategoryId
            // through ShareCategoryMapping.
            if (!TransfertShareCategories(corpoInfoFrom, corpoInfoTo))
                return Status.Error;
            // Shareholders and their accounts must precede transactions, which translate account
            // ids through ShareAccountMapping.
            if (!TransfertShareholders(corpoInfoFrom, corpoInfoTo))
                return Status.Error;
            if (!TransfertTransactions(corpoInfoFrom, corpoInfoTo))
                return Status.Error;
            
            // Must be called after import of transactions
            this.FixIndexedShareCategory(corpoInfoTo);
            
            // These children are only added to the corporation's collections here; none of these
            // methods calls Save, so they are persisted only by the final Save below.
            this.TransfertDirectors(corpoInfoFrom, corpoInfoTo);
            this.TransfertAdministrators(corpoInfoFrom, corpoInfoTo);
            this.TransfertBankInfo(corpoInfoFrom, corpoInfoTo);
            this.TransfertAccountants(corpoInfoFrom, corpoInfoTo);
            this.TransfertIncorporators(corpoInfoFrom, corpoInfoTo);
            this.TransfertOtherName(corpoInfoFrom, corpoInfoTo);

            // Second save of the corporation, which carries the collections filled since the first
            // save.
            return corpoInfoTo.Save();
        }

        /// <summary>
        /// ToList takes a snapshot of the source names before iterating; each copy gets its type
        /// re-resolved from the "other_name_type" list.
        /// </summary>
        private void TransfertOtherName(CorporationInfo corpoInfoFrom, CorporationInfo corpoInfoTo)
        {
            corpoInfoFrom.OtherNames.ToList().ForEach(otherFrom =>
            {
                var otherTo = new OtherName(this.Context.ContextTo);
                otherTo.CopyFrom(otherFrom);
                otherTo.Corporation = corpoInfoTo;
                otherTo.Type = MigrationUtils.GetLocalizableString("other_name_type", otherFrom.Type, this.Context);
                corpoInfoTo.OtherNames.Add(otherTo);
            });
        }
        
        /// <summary>
        /// Saves each category, maps its id, then transfers the category's own share account;
        /// returns false at the first failure, leaving already saved categories in place.
        /// </summary>
        private bool TransfertShareCategories(CorporationInfo corpoInfoFrom, CorporationInfo corpoInfoTo)
        {
            foreach (var shareCategoryFrom in corpoInfoFrom.ShareCategories)
            {
                var shareCategoryTo = new ShareCategory(this.Context.ContextTo);
                // Currency is excluded from CopyFrom and recreated from its ISO code so the target
                // refers to a currency object in the target context.
                shareCategoryTo.CopyFrom(shareCategoryFrom, false , ShareCategoryAttributes.Currency);
                shareCategoryTo.Corporation = corpoInfoTo;
                shareCategoryTo.Type = MigrationUtils.GetLocalizableString("corpo_share_types", shareCategoryFrom.Type, this.Context);
                if (shareCategoryFrom.Currency != null) shareCategoryTo.Currency = Singleton<CurrencyCreator>.Instance.Create(shareCategoryFrom.Currency.IsoCode, this.Context.ContextTo);

                // notes
                MigrationUtils.TransfertNotes(shareCategoryFrom.Notes, shareCategoryTo.Notes, shareCategoryTo);

                // Transfert Classification
                MigrationUtils.TransfertClassificationItemLink(shareCategoryTo, shareCategoryFrom.Classifications, this.Context);

                var status = shareCategoryTo.Save();
                if (status != Status.Success)
                {
                    Log.Error("Unable to import share category {0} for {1}", shareCategoryFrom.Name, corpoInfoFrom.Actor.DisplayName);
                    return false;
                }

                // The mapping must exist before TransfertShareAccount below, which maps the
                // account's CategoryId through it.
                this.Context.Mappings.ShareCategoryMapping.Add(shareCategoryFrom.Id, shareCategoryTo.Id);

                // A category's own account has no owning shareholder, hence the null argument.
                if (!TransfertShareAccount(shareCategoryFrom.Account, null))
                    return false;

                corpoInfoTo.ShareCategories.Add(shareCategoryTo);
            }

            return true;
        }

        /// <summary>
        /// Directors and administrators share TransfertCorpoActor with shareholders but, unlike
        /// shareholders, are not saved one by one.
        /// </summary>
        private void TransfertDirectors(CorporationInfo corpoInfoFrom, CorporationInfo corpoInfoTo)
        {
            foreach (var directorFrom in corpoInfoFrom.GetDirectors())
            {
                var directorTo = new CorpoActor(corpoInfoTo.Context);
                this.TransfertCorpoActor(directorFrom, directorTo, corpoInfoTo);
                corpoInfoTo.CorpoActors.Add(directorTo);
            }
        }

        private void TransfertAdministrators(CorporationInfo corpoInfoFrom, CorporationInfo corpoInfoTo)
        {
            foreach (var administratorFrom in corpoInfoFrom.GetAdministrators())
            {
                var administratorTo = new CorpoActor(corpoInfoTo.Context);
                this.TransfertCorpoActor(administratorFrom, administratorTo, corpoInfoTo);
                corpoInfoTo.CorpoActors.Add(administratorTo);
            }
        }

        /// <summary>
        /// Copies every field, then overwrites the references: actor and title are always mapped,
        /// while a FunctionId of 0 means none and is left as copied.
        /// </summary>
        private void TransfertCorpoActor(CorpoActor corpoActorFrom, CorpoActor corpoActorTo, CorporationInfo corpoInfoTo)
        {
            corpoActorTo.CopyFrom(corpoActorFrom);
            corpoActorTo.Corporate = corpoInfoTo;
            corpoActorTo.ActorId = this.Context.Mappings.ActorMapping.Get(corpoActorFrom.ActorId);
            corpoActorTo.TitleId = this.Context.Mappings.ClassificationItemMapping.Get(corpoActorFrom.TitleId);
            if (corpoActorFrom.FunctionId != 0)
                corpoActorTo.FunctionId = this.Context.Mappings.ClassificationItemMapping.Get(corpoActorFrom.FunctionId);
        }

        /// <summary>
        /// Each shareholder is saved before its accounts so the accounts can reference a persisted
        /// shareholder.
        /// </summary>
        private bool TransfertShareholders(CorporationInfo corpoInfoFrom, CorporationInfo corpoInfoTo)
        {
            foreach (var shareholderFrom in corpoInfoFrom.GetShareholders())
            {
                var shareholderTo = new CorpoActor(corpoInfoTo.Context);
                this.TransfertCorpoActor(shareholderFrom, shareholderTo, corpoInfoTo);

                var status = shareholderTo.Save();
                if (status != Status.Success)
                {
                    Log.Error("Unable to import shareholder {0} for {1}", shareholderFrom.Actor.DisplayName, corpoInfoFrom.Actor.DisplayName);
                    return false;
                }

                // A failing account aborts the whole transfer; the shareholder already saved stays
                // saved.
                foreach (var accountFrom in shareholderFrom.Accounts)
                    if (!this.TransfertShareAccount(accountFrom, shareholderTo))
                        return false;

                corpoInfoTo.CorpoActors.Add(shareholderTo);
            }

            return true;
        }

        /// <summary>
        /// Shared by category accounts, where shareholderTo is null, and shareholder accounts.
        /// </summary>
        private bool TransfertShareAccount(ShareAccount shareAccountFrom, CorpoActor shareholderTo)
        {
            var accountTo = new ShareAccount(this.Context.ContextTo);
            // Only the Id is excluded from the copy, so every other column, including CategoryId,
            // arrives with its source value until it is replaced on the next line.
            accountTo.CopyFrom(shareAccountFrom, false , StandardAttributes.Id);
            accountTo.CategoryId = this.Context.Mappings.ShareCategoryMapping.Get(shareAccountFrom.CategoryId);

            // Links both sides of the relation so the shareholder's Accounts list holds the new
            // account.
            if (shareholderTo != null)
            {
                accountTo.CorpoActorRef = shareholderTo;
                shareholderTo.Accounts.Add(accountTo);
            }

            var status = accountTo.Save();
            if (status != Status.Success)
            {
                Log.Error("Unable to transfert share accounts {0}", shareAccountFrom.Id);
                return false;
            }

            // Transactions and certificates later translate account ids through this mapping.
            this.Context.Mappings.ShareAccountMapping.Add(shareAccountFrom.Id, accountTo.Id);
            return true;
        }

        /// <summary>
        /// The bank and its contact are both translated through ActorMapping; a missing or
        /// non-positive ContactId is left as copied.
        /// </summary>
        private void TransfertBankInfo(CorporationInfo corpoInfoFrom, CorporationInfo corpoInfoTo)
        {
            foreach (var bankFrom in corpoInfoFrom.BankInfos)
            {
                var bankTo = new BankInfo(this.Context.ContextTo);
                bankTo.CopyFrom(bankFrom);
                bankTo.Corporation = corpoInfoTo;
                bankTo.BankId = this.Context.Mappings.ActorMapping.Get(bankFrom.BankId);
                if (bankFrom.ContactId.HasValue && bankFrom.ContactId.Value > 0)
                    bankTo.ContactId = this.Context.Mappings.ActorMapping.Get(bankFrom.ContactId.Value);
                // Like the address for service, the branch address is resolved by equivalence
                // among the mapped bank's addresses and may end up null.
                if (bankFrom.Sucursal != null)
                    bankTo.Sucursal = bankTo.Bank.Addresses.FirstOrDefault(x => x.IsEquivalent(bankFrom.Sucursal));

                corpoInfoTo.BankInfos.Add(bankTo);
            }
        }

        /// <summary>
        /// A null or zero firm or contact id is left as copied from the source.
        /// </summary>
        private void TransfertAccountants(CorporationInfo corpoInfoFrom, CorporationInfo corpoInfoTo)
        {
            foreach (var accountantFrom in corpoInfoFrom.Accountants)
            {
                var accountantTo = new Accountant(this.Context.ContextTo);
                accountantTo.CopyFrom(accountantFrom);
                accountantTo.Corporation = corpoInfoTo;
                if (accountantFrom.AccountantFirmId != null && accountantFrom.AccountantFirmId.Value != 0)
                    accountantTo.AccountantFirmId = this.Context.Mappings.ActorMapping.Get(accountantFrom.AccountantFirmId.Value);
                if (accountantFrom.ContactId != null && accountantFrom.ContactId.Value != 0)
                    accountantTo.ContactId = this.Context.Mappings.ActorMapping.Get(accountantFrom.ContactId.Value);

                corpoInfoTo.Accountants.Add(accountantTo);
            }
        }

        /// <summary>
        /// Each incorporator's ActorId is mapped unconditionally, so a source incorporator always
        /// needs an entry in ActorMapping.
        /// </summary>
        private void TransfertIncorporators(CorporationInfo corpoInfoFrom, CorporationInfo corpoInfoTo)
        {
            foreach (var incorporatorFrom in corpoInfoFrom.Incorporators)
            {
                var incorporatorTo = new Incorporator(this.Context.ContextTo);
                incorporatorTo.CopyFrom(incorporatorFrom);
                incorporatorTo.Corporate = corpoInfoTo;
                incorporatorTo.ActorId = this.Context.Mappings.ActorMapping.Get(incorporatorFrom.ActorId);

                corpoInfoTo.Incorporators.Add(incorporatorTo);
            }
        }

        /// <summary>
        /// Works in three passes: copy and map all transactions, transfer certificates, then
        /// restore links between transactions.
        /// </summary>
        private bool TransfertTransactions(CorporationInfo corpoInfoFrom, CorporationInfo corpoInfoTo)
        {
            // Ascending source id means target transactions are created in the same relative order
            // as the source ones.
            foreach (var trxFrom in corpoInfoFrom.ShareTransactions.OrderBy(x => x.Id))
            {
                var trxTo = new ShareTransaction(trxFrom.Operation, corpoInfoTo, this.Context.ContextTo);
                // LinkedTransactionId is excluded because the linked target transaction may not
                // exist yet; for example, if source 10 links to 12, transaction 12 has no mapping
                // while 10 is copied.
                trxTo.CopyFrom(trxFrom, false , StandardAttributes.Id, ShareTransactionAttributes.LinkedTransactionId);
                if (trxFrom.CreditAccountId != 0)
                    trxTo.CreditAccountId = this.Context.Mappings.ShareAccountMapping.Get(trxFrom.CreditAccountId);
                if (trxFrom.DebitAccountId != 0)
                    trxTo.DebitAccountId = this.Context.Mappings.ShareAccountMapping.Get(trxFrom.DebitAccountId);

                var status = trxTo.Save();
                if (status != Status.Success)
                {
                    Log.Error("Unable to transfert share transaction {0}", trxFrom.Id);
                    return false;
                }

                // Certificates and the linking pass translate transaction ids through this
                // mapping.
                this.Context.Mappings.ShareTrxMapping.Add(trxFrom.Id, trxTo.Id);
                corpoInfoTo.ShareTransactions.Add(trxTo);
            }

            // Certificates reference issuing, cancelling and operation transactions, so every
            // transaction must already be mapped.
            if (!TransfertCertificates(corpoInfoFrom, corpoInfoTo))
                return false;

            // link linked share trx
            foreach (var trxFrom in corpoInfoFrom.ShareTransactions.Where(x => x.LinkedTransactionId != 0))
            {
                // Every source transaction was mapped and added in the first loop, so both this
                // lookup and First below find a match.
                var trxToId = this.Context.Mappings.ShareTrxMapping.Get(trxFrom.Id);
                var trxTo = corpoInfoTo.ShareTransactions.First(x => x.Id == trxToId);

                // Each transaction with a link is saved a second time once its linked target has
                // an id.
                trxTo.LinkedTransactionId = this.Context.Mappings.ShareTrxMapping.Get(trxFrom.LinkedTransactionId);
                var status = trxTo.Save();
                if (status != Status.Success)
                {
                    Log.Error("Unable to transfert share transaction {0}", trxTo.Id);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Copies only each certificate's number and its transaction links, then recreates its
        /// operations pointing at the new certificate.
        /// </summary>
        private bool TransfertCertificates(CorporationInfo corpoInfoFrom, CorporationInfo corpoInfoTo)
        {
            // Returns false at the first failed save; certificates and operations saved earlier
            // remain.
            foreach (var certFrom in corpoInfoFrom.ShareTransactions.LoadCertificatesIssued())
            {
                var certTo = new ShareCertificate(this.Context.ContextTo);
                certTo.Number = certFrom.Number;
                if (certFrom.IssuedFromId != 0)
                    certTo.IssuedFromId = this.Context.Mappings.ShareTrxMapping.Get(certFrom.IssuedFromId);
                if (certFrom.CanceledFromId != 0)
                    certTo.CanceledFromId = this.Context.Mappings.ShareTrxMapping.Get(certFrom.CanceledFromId);

                var status = certTo.Save();
                if (status != Status.Success)
                {
                    Log.Error("Unable to transfert share certificate {0}", certFrom.Id);
                    return false;
                }

                // The certificate must be saved first so that its operations attach to a persisted
                // certificate.
                foreach (var operationFrom in certFrom.CertificateOperationsFromCertificate)
                {
                    var operationTo = new CertificateOperation(this.Context.ContextTo);
                    operationTo.TransactionId = this.Context.Mappings.ShareTrxMapping.Get(operationFrom.TransactionId);
                    operationTo.Certificate = certTo;
                    operationTo.Quantity = operationFrom.Quantity;
                    status = operationTo.Save();
                    if (status != Status.Success)
                    {
                        Log.Error("Unable to transfert share certificate operation {0}", operationFrom.Id);
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Runs after transactions, as noted in Import, and brings each category's indexed
        /// counterpart into line with the category through SyncFrom.
        /// </summary>
        private void FixIndexedShareCategory(CorporationInfo corpoInfoTo)
        {
            foreach (var category in corpoInfoTo.ShareCategories)
            {
                // Looks up an existing indexed record by category id, creating a new one in the
                // corporation's context when none is returned.
                var indexed = Singleton<IndexedShareCategoryCreator>.Instance.Create(category.Id, corpoInfoTo.Context);
                if (indexed == null) indexed = new IndexedShareCategory(corpoInfoTo.Context);
                indexed.SyncFrom(category);
            }
        }
  }

    #endregion CorpoImporter
}
