/*
 * Copies activities from the source context into the destination context `Context.ContextTo`.
 * `Initialize` narrows the source query by the migration's matter list and the TEC-only option,
 * then defers to the base class. `Import` handles one source activity at a time. It rebuilds the
 * activity with destination ids taken from the shared `Context.Mappings` tables, moves over its
 * assignees, time entries, notes and classifications, and saves it. Once saved, it records the
 * source-to-destination id pair in `ActivityMapping`, which `JaltetroDocImporter` later reads to
 * reattach documents. Billed activities all point to one zero-amount placeholder invoice that is
 * created once and cached per instance.
 */
using System;

using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.MetaData;

namespace OBVATO.ImportExport
{
    internal class ActivityImporter : BaseImporter<Activity, Activity>
    {
        /// <summary>
        /// The factory sorts source activities by ascending `Id`, so they are read in a stable
        /// order.
        /// </summary>
        public ActivityImporter(MigrationContext context)
            : base(context, "activities", x =>
            {
                var collection = new ActivityCollection(x);
                collection.SortDescriptor.Add(EventEntity.Activity, StandardAttributes.Id, SortOrder.Ascending, SortNullOptions.Default);
                return collection;
            }, null, true)
        {
        }

        /// <summary>
        /// This always returns true, so nothing in the destination blocks the activity import.
        /// </summary>
        public override bool Validate()
        {
            return true;
        }

        /// <summary>
        /// This is static, so the lock is shared by every importer instance, while the cached id
        /// below belongs to each instance.
        /// </summary>
        private static Object m_syncRoot = new object();

        /// <summary>
        /// A value of 0 means the placeholder invoice has not been created yet, or its creation
        /// failed.
        /// </summary>
        private int m_FakeInvoiceId = 0;

        /// <summary>
        /// Each enabled option adds one criterion. For example, with `MatterIds` {5, 9} and
        /// `MigrateTECOnly` set, the query keeps activities whose `MatterId` is 5 or 9 and whose
        /// `IsEntry` is null.
        /// </summary>
        protected override Status Initialize()
        {
            Criteria criteria = new Criteria();

            // The null-conditional makes a null or empty `MatterIds` skip the matter filter,
            // instead of throwing or filtering on nothing.
            if (Context.MatterIds?.Length > 0)
            {
                criteria.Add(new Criterion(EventEntity.Activity, ActivityAttributes.MatterId, Context.MatterIds, Criterion.Operators.In));
            }

            if (Context.MigrateTECOnly)
            {
                criteria.Add(new Criterion(EventEntity.Activity, ActivityAttributes.IsEntry, null, Criterion.Operators.IsNull));
            }

            // `Criteria` is replaced only when some filter was added, so with no options the base
            // keeps whatever criteria it already had.
            if (!criteria.IsEmpty)
            {
                Criteria = criteria;
            }

            return base.Initialize();
        }

        protected override Status Import(Activity from)
        {
            Activity to = new Activity(Context.ContextTo);

            // `DefinitionId`, `MatterId` and `InvoiceId` are among the listed attributes and are
            // assigned below from the mappings or the placeholder invoice, because source ids do
            // not hold in the destination.
            to.CopyFrom(from, false, ActivityAttributes.InvoiceId, ActivityAttributes.IsBilled, ActivityAttributes.DefinitionId,
                                     ActivityAttributes.IsExpense,
                                     ActivityAttributes.IsEntry,
                                     ActivityAttributes.MatterId,
                                     ActivityAttributes.RealTime,
                                     ActivityAttributes.IsCompleted,
                                     ActivityAttributes.CompletedOn);

            to.DefinitionId = Context.Mappings.ActivityDefMapping.Get(from.DefinitionId);
            to.MatterId = Context.Mappings.MatterMapping.Get(from.MatterId);

            // When the matter did not migrate, the activity is skipped with OK. Because no
            // `ActivityMapping` entry is added, documents attached to it also map to 0 and are
            // skipped by `JaltetroDocImporter`.
            if (to.MatterId == 0) //Activity was orphan
            {
                return Status.OK;
            }

            if (from.PlanningId != null)
                to.PlanningId = Context.Mappings.PlanningMapping.Get(from.PlanningId.Value);
            // A null and a 0 `PeriodicityId` are both treated as having no periodicity.
            if ((from.PeriodicityId ?? 0) != 0)
                to.PeriodicityId = Context.Mappings.PeriodicityMapping.Get(from.PeriodicityId.Value);
            if (from.ActivityStateId != null)
                to.ActivityStateId = Context.Mappings.ClassificationItemMapping.Get(from.ActivityStateId.Value);

            // Every billed activity gets the same placeholder invoice id, and a note keeps the
            // real invoice number and date. If the placeholder cannot be saved, `InvoiceId`
            // becomes 0.
            if (from.InvoiceId != 0)
            {
                to.InvoiceId = GetFakeInvoiceId();
                AddInvoiceNote(from, to);
            }

            TransfertAssignees(from, to);

            TransfertTimeEntries(from, to);

            MigrationUtils.TransfertNotes(from.Notes, to.Notes, to);

            MigrationUtils.TransfertClassificationItemLink(to, from.Classifications, Context);

            // The mapping is added only after a successful save, so `to.Id` is the destination id.
            // A failed activity leaves no mapping behind.
            Status status = to.Save();
            if (status != Status.OK)
            {
                Log.Error("Activity id {0} cannot be imported!", from.Id);
                return status;
            }

            Context.Mappings.ActivityMapping.Add(from.Id, to.Id);
            return status;
        }

        /// <summary>
        /// The note text fills `ImportExportStrings.InvoiceNote` with the source invoice number and
        /// its transaction date, formatted with the destination's date format.
        /// </summary>
        private void AddInvoiceNote(Activity from, Activity to)
        {
            Note invoiceNote = new Note(to, to.Context);
            invoiceNote.Value = string.Format(ImportExportStrings.InvoiceNote, from.Invoice.Number, from.Invoice.TransDate.Value.ToString(to.Context.ApplicationSettings.DateFormat));
            invoiceNote.Date = DateTime.Now;

            to.Notes.Add(invoiceNote);
        }

        private void TransfertTimeEntries(Activity from, Activity to)
        {
            foreach (var fromTime in from.TimeEntries)
            {
                // An actor that maps to 0 drops that time entry, while the activity's other
                // entries are still copied.
                var actorId = Context.Mappings.ActorMapping.Get(fromTime.ActorId);
                if (actorId == 0)
                {
                    // 0 or actor deleted
                    continue;
                }

                ActivityTime toTime = new ActivityTime(to.Context);
                toTime.CopyFrom(fromTime, false, StandardAttributes.Id, ActivityTimeAttributes.ActivityId, ActivityTimeAttributes.ActorId);

                toTime.ActorId = actorId;

                //From activity definition.
                if (toTime.ElapsedTime < to.Definition.DefaultMinimumTime)
                {
                    toTime.ElapsedTime = to.Definition.DefaultMinimumTime;
                }

                // The `ContainsKey` check means `FeeId` and `FeeRate` are assigned only when the
                // source fee was migrated. An entry with an unmapped fee is still added.
                if (fromTime.FeeId != null && Context.Mappings.FeeMapping.ContainsKey(fromTime.FeeId.Value))
                {
                    toTime.FeeId = Context.Mappings.FeeMapping.Get(fromTime.FeeId.Value);
                    toTime.FeeRate = fromTime.FeeRate;
                }

                to.TimeEntries.Add(toTime);
            }
        }

        /// <summary>
        /// Double-checked locking: the outer test avoids taking the lock once the id is known, and
        /// the inner test ensures only one caller saves the placeholder transaction. On a failed
        /// save it returns 0 and leaves the cache at 0, so the next billed activity tries again.
        /// </summary>
        private int GetFakeInvoiceId()
        {
            if (m_FakeInvoiceId == 0)
            {
                lock (m_syncRoot)
                {
                    if (m_FakeInvoiceId == 0)
                    {
                        ClientTransaction trans = new ClientTransaction(Context.ContextTo);
                        trans.TransType = SubLedgerTransactionType.FakeInvoice;
                        trans.TransDate = DateTime.Now;
                        trans.Description = "For billed activity without invoice number";
                        trans.Number = "FK0000";
                        trans.TotalTransAmount = 0;
                        trans.TransMode = SubLedgerTransactionMode.OwnAccount;

                        Status status = trans.Save();
                        if (status != Status.OK)
                        {
                            Log.Error("Unable to create fake invoice for billed activity without invoice number");
                            return 0;
                        }

                        m_FakeInvoiceId = trans.Id;
                    }
                }
            }

            return m_FakeInvoiceId;
        }

        private void TransfertAssignees(Activity from, Activity to)
        {
            foreach (var fromAssignee in from.Assignees)
            {
                ActivityAssignee toAssignee = new ActivityAssignee(to.Context);
                // The assignee object is built before the check and is simply discarded when its
                // actor maps to 0.
                toAssignee.ActorId = Context.Mappings.ActorMapping.Get(fromAssignee.ActorId);
                if (toAssignee.ActorId == 0)
                {
                    //0 -> not migrated; 
                    continue;
                }
                to.Assignees.Add(toAssignee);
            }
        }

        /// <summary>
        /// Copies the metadata, then remaps `StatutoryHolidaysId` through `HolidaysMapping` for
        /// entries of type `ActivityDateCalculation`. Other metadata types are left as copied.
        /// </summary>
        private void TransfertMetadata(Activity from, Activity to)
        {
            MigrationUtils.TransfertMetadata(from.MetaDataCollection, to.MetaDataCollection);
            // Ajuste le holidai
            foreach (var metaData in to.MetaDataCollection)
            {
                if (metaData.MetaDataObject is ActivityDateCalculation typedMetaData)
                {
                    typedMetaData.StatutoryHolidaysId = Context.Mappings.HolidaysMapping.Get(typedMetaData.StatutoryHolidaysId);
                }
            }
        }
    }
}
