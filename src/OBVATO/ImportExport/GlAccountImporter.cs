/*
 * Replaces the destination's chart of GL accounts with the source accounts. `Validate` refuses the
 * run when the destination already holds any GL transaction. `Initialize` then clears the
 * destination in a fixed order: system accounts are deleted, a raw SQL update nulls the GL account
 * columns in the tax and activity definition tables, and every destination GL account is deleted.
 * Only after that does it call the base initialization. `Import` copies each source account,
 * remaps its localized name, group and bank actor, and records the id pair in `GLAccountMapping`.
 */
using System;

using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.MetaData;
using OBVATO.Core.Storage;

namespace OBVATO.ImportExport
{
    internal class GLAccountImporter : BaseImporter<GLAccount, GLAccount>
    {
        /// <summary>
        /// Source accounts are read in ascending `Id` order.
        /// </summary>
        public GLAccountImporter(MigrationContext context)
            : base(context, "GL accounts", x =>
            {
                var collection = new GLAccountCollection(x);
                collection.SortDescriptor.Add(LedgerEntity.GLAccount, StandardAttributes.Id, SortOrder.Ascending, SortNullOptions.Default);
                return collection;
            }, null)
        {
        }

        /// <summary>
        /// Each stage returns early with its failing status, so a failure leaves the later stages
        /// undone. The column clearing comes before the account delete so that no tax or activity
        /// definition row still points at a deleted account.
        /// </summary>
        protected override Status Initialize()
        {
            var systemAccountCollection = new SystemAccountCollection(Context.ContextTo);
            // The `Load` status is not checked; only a positive `Count` leads to a delete.
            Status status = systemAccountCollection.Load();

            if (systemAccountCollection.Count > 0)
            {
                status = systemAccountCollection.Delete();
                if (status != Status.OK)
                {
                    Log.Error("Unable to delete system accounts on destinaton DB.");
                    return status;
                }
            }

            DbStorageRef reference = Context.ContextTo.Storage.NewReference();
            try
            {
                reference.Open(false);
                using (var cmd = reference.Storage.CreateCommand())
                {
                    // One command text holds two `UPDATE` statements with no `WHERE` clause, so
                    // every tax row loses both its paid and received account, and every activity
                    // definition loses its account.
                    cmd.CommandText = "UPDATE " + Context.ContextTo.Storage.TableName(LedgerEntity.Tax)
                                    + " SET paid_glaccount_id = NULL, received_glaccount_id = NULL;"
                                    + "UPDATE " + Context.ContextTo.Storage.TableName(EventEntity.ActivityDefinition)
                                    + " SET gl_account_id = NULL;";
                    cmd.ExecuteNonQuery();
                }
                reference.Close();
            }
            catch (Exception e)
            {
                // The reference is closed and the error is returned, so the deletes below do not run.
                status = reference.Close(e);
                Log.Error("Unable to clear GL account references on destinaton DB: " + e.Message);
                return status;
            }

            //Remove all account on the destination DB
            GLAccountCollection sourceCollection = new GLAccountCollection(Context.ContextTo);
            // This collection is built on `ContextTo`, so it loads and deletes the destination's
            // accounts.
            status = sourceCollection.Load();

            if (sourceCollection.Count > 0)
            {
                status = sourceCollection.Delete();
                if (status != Status.OK)
                {
                    Log.Error("Unable to delete GL accounts on destinaton DB.");
                    return status;
                }
            }

            return base.Initialize();
        }

        /// <summary>
        /// `QueryCount` over the destination's GL transactions must be 0. Any count above zero
        /// fails validation, because `Initialize` deletes every destination account.
        /// </summary>
        public override bool Validate()
        {
            GLTransactionCollection collection = new GLTransactionCollection(Context.ContextTo);
            long qCount = collection.QueryCount(null);

            if (qCount > 0)
            {
                Log.Error("Cannot transfert GL account because there is GL transaction in the destination DB.");
                return false;
            }

            return true;
        }

        protected override Status Import(GLAccount from)
        {
            GLAccount to = new GLAccount(Context.ContextTo);
            // Remaining funds, credit balance and cashflow class are left out of the copy.
            to.CopyFrom(from, false, GLAccountAttributes.RemainingFunds,
                                     GLAccountAttributes.CreditBalance,
                                     GLAccountAttributes.GlCashflowClass);

            // The name is copied as a localizable string under the `gl_account_name` key, created
            // in the destination context.
            to.Name = MigrationUtils.CopyLocalizableString("gl_account_name", from.Name, Context.ContextTo);

            // A null and a 0 `GroupId` both leave the group unset. Otherwise the group is remapped
            // as a classification item.
            if (from.GroupId != null && from.GroupId.Value != 0)
            {
                to.GroupId = Context.Mappings.ClassificationItemMapping.Get(from.GroupId.GetValueOrDefault());
            }

            SyncSubCategoryMetaData(to);

            // Failures return without logging, and the mapping is recorded only after a successful
            // save.
            Status status = to.Save();
            if (status != Status.OK)
            {
                return status;
            }

            Context.Mappings.GLAccountMapping.Add(from.Id, to.Id);
            return status;
        }

        /// <summary>
        /// Only Bank and CreditCard sub-categories are touched, and only when their metadata has
        /// the matching type. In those cases `BankActorId` is replaced by its `ActorMapping` value,
        /// and any other sub-category keeps its metadata unchanged.
        /// </summary>
        private void SyncSubCategoryMetaData(GLAccount to)
        {
            if (to.SubCategoryMetaData != null)
            {
                switch (to.SubCategory)
                {
                    case GLAccountSubCategory.Bank:
                    {
                        if (to.SubCategoryMetaData is BankAccountInfo metaData)
                        {
                            metaData.BankActorId = Context.Mappings.ActorMapping.Get(metaData.BankActorId);
                        }
                        break;
                    }

                    case GLAccountSubCategory.CreditCard:
                    {
                        if (to.SubCategoryMetaData is CreditCardAccountInfo metaData)
                        {
                            metaData.BankActorId = Context.Mappings.ActorMapping.Get(metaData.BankActorId);
                        }
                        break;
                    }
                }
            }
        }
    }
}
