/*
 * Matter schema version following MatterSchema_1_11. Its migration replaces the respondent id kept
 * in each client's and each supplier's data with the Id of the actor that ActorCreator builds from
 * it, set on the object itself. It loads all clients, then all suppliers, in a migration-mode
 * context over the given storage. Each object with such an id has the old field cleared and is
 * saved, and progress is reported per object. The first failed save stops the migration with its
 * Status, while a failed collection load only skips that group.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccess;
using OBVATO.Core.MetaData;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;
using System;
using System.Linq;

namespace OBVATO.Core.DataObjects
{
    public sealed class MatterSchema_1_12 : Schema
    {
        private Logger m_logger;

        public MatterSchema_1_12()
            : base("matter")
        {
            // References
            AddParent("MatterSchema_1_11");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAMatterSchema_1_12(storage);
        }

        protected override Status Migrate(DbStorage storage, IJCProgress progress)
        {
            var result = Status.Success;
            var context = new Context();
            context.Storage = storage;
            context.CurrentUserCode = C.Code_jcupdate;
            context.Mode = ContextMode.Migration;

            // migration des données client
            var clients = new ClientBOCollection(context);
            // If the clients fail to load, that group is skipped without reporting the failure and
            // the migration goes on to the suppliers.
            if (clients.Load() == Status.Success)
            {
                if (progress != null)
                {
                    // Progress is reset for each group, with Maximum set to the group's count.
                    progress.Reset("Migration Data Client");
                    progress.Value = 0;
                    progress.Maximum = clients.Count();
                }

                foreach (var client in clients)
                {
                    if (client.ClientData != null)
                    {
                        // Only objects whose data holds a RespondentId are changed and saved; the
                        // rest are only counted.
                        if (client.ClientData.RespondentId.HasValue)
                        {
                            var respondent = ActorCreator.Instance.Create(client.ClientData.RespondentId.Value, context);
                            // When no actor is created, the client's RespondentId keeps its
                            // previous value, but the data field is still cleared and the client
                            // is saved.
                            if (respondent != null)
                            {
                                client.RespondentId = respondent.Id;
                            }

                            client.ClientData.RespondentId = null;

                            client.Tracker.IsDirty = true;
                            client.Tracker.ForceHasChanged();

                            // A failed save returns at once, leaving later clients, all suppliers
                            // and the progress reset unprocessed.
                            result = client.Save();
                            if (result != Status.Success)
                            {
                                return result;
                            }
                        }
                    }

                    if (progress != null)
                    {
                        // Advanced once per client, whether or not the client was saved.
                        progress.Value++;
                    }
                }
            }


            // migration des données fournisseur
            var suppliers = new SupplierBOCollection(context);
            // Supplier pass: the same steps as for clients, with the same skip on a failed load
            // and the same early return on a failed save.
            if (suppliers.Load() == Status.Success)
            {
                if (progress != null)
                {
                    progress.Reset("Migration Data Supplier");
                    progress.Value = 0;
                    progress.Maximum = suppliers.Count();
                }

                foreach (var supplier in suppliers)
                {
                    if (supplier.SupplierData != null)
                    {
                        if (supplier.SupplierData.RespondentId.HasValue)
                        {
                            // When no actor is created, the supplier's RespondentId keeps its
                            // previous value, but the data field is still cleared and the supplier
                            // is saved.
                            var respondent = ActorCreator.Instance.Create(supplier.SupplierData.RespondentId.Value, context);
                            if (respondent != null)
                            {
                                supplier.RespondentId = respondent.Id;
                            }

                            supplier.SupplierData.RespondentId = null;

                            supplier.Tracker.IsDirty = true;
                            supplier.Tracker.ForceHasChanged();

                            result = supplier.Save();
                            if (result != Status.Success)
                            {
                                return result;
                            }
                        }
                    }

                    if (progress != null)
                    {
                        progress.Value++;
                    }
                }
            }


            // Progress is cleared with an empty title only when no save failed.
            if (progress != null)
                progress.Reset(String.Empty);


            // At this point result is Success, since every failed save has already returned.
            return result;
        }


        #region Properties
        private Logger Log
        {
            get { return m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.MatterSchema_1_10")); }
        }
        #endregion
    }
}
