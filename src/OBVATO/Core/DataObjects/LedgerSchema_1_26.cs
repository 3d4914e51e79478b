/*
 * Ledger schema step after LedgerSchema_1_25 that ensures an invoice draft status classification
 * exists for the InvoiceDraft class, with three items carrying system ids 1, 2 and 3. Each default
 * is matched to an existing item by its French text or else created. Every invoice draft row is
 * then given the item with system id 1.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Classes;
using OBVATO.Utilities;
using System.Data;
using System.Linq;
using OBVATO.Utilities.Extensions;
using System.Reflection;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
    public sealed class LedgerSchema_1_26 : Schema
    {
        public LedgerSchema_1_26()
            : base("ledger")
        {
            AddParent("LedgerSchema_1_25");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        { return new DALedgerSchema_1_26(storage); }

        protected override Status Migrate(DbStorage storage, IJCProgress progress)
        {
            var ret = base.Migrate(storage, progress);

            var context = new Context();
            context.Storage = storage;
            context.CurrentUserCode = "jcupdate";
            context.Mode = ContextMode.Migration;

            var defaultItems = new System.Collections.Generic.List<DefaultActivityStatus>();
            defaultItems.Add(new DefaultActivityStatus("En projet", "Draft", 1));
            defaultItems.Add(new DefaultActivityStatus("Validé", "Confirmed", 2));
            defaultItems.Add(new DefaultActivityStatus("Refusé", "Rejected", 3));

            var names = new System.Collections.Generic.Dictionary<string, string>();
            names.Add("fr", "Statut du projet de facture");
            names.Add("en", "Invoice batch status");

            // A null result leads to a lookup by the French name: NotFound if that also fails,
            // otherwise the found definition is given the system id and saved.
            var cDef = BTClassification.CreateClassificationDef(names, ClassificationSystemIds.InvoiceDraftStatus, new[] { ClassIds.Get(typeof(InvoiceDraft))}, context);
            if(cDef == null)
            {
                var t = BTClassification.GetClassificationDefByName(context, "Statut du projet de facture", true);
                if(t == null)
                    return Status.NotFound;

                t.SystemId = ClassificationSystemIds.InvoiceDraftStatus;
                ret = t.Save();
                cDef = t;
            }

            // Id of the item that ends up with SystemId 1; it stays null when the loop stops
            // before reaching that item.
            int? approveItemId = null;
            foreach(var defaultItem in defaultItems)
            {
                // A non-Ok status from the base migration, the definition save or an earlier item
                // save stops the remaining items.
                if (ret != Status.Ok)
                    break;

                // Matching on the French description lets an existing item be reused, with only
                // its SystemId updated.
                var item = cDef.Items.FirstOrDefault(x => x.Value.ContainsValue(defaultItem.DescFR, false));
                if (item != null)
                {
                    item.SystemId = defaultItem.SystemId;

                    if (defaultItem.SystemId == 1)
                    { approveItemId = item.Id; }

                    ret = item.Save();
                }
                else
                {
                    var dic = new System.Collections.Generic.Dictionary<string, string>();
                    dic.Add("fr", defaultItem.DescFR);
                    dic.Add("en", defaultItem.DescEN);

                    // A new item gets French and English text, stored as a localizable string,
                    // before it is saved under this definition.
                    var v = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("classification_item_value", dic, context, false);

                    var newItem = new ClassificationItem(context);
                    newItem.Value = v;
                    newItem.SystemId = defaultItem.SystemId;
                    newItem.Definition = cDef;
                    ret = newItem.Save();

                    if (newItem.SystemId == 1)
                    { approveItemId = newItem.Id; }
                }
            }

            // The update has no WHERE clause, so every row of ledger.invoice_draft gets this
            // status; its row count does not change ret.
            if(approveItemId != null)
            {
                using (var cmd = storage.CreateCommand())
                {
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "UPDATE ledger.invoice_draft SET status_id = @statusId";
                    var statusParam = cmd.CreateParameter();
                    statusParam.ParameterName = "@statusId";
                    statusParam.Value = approveItemId.Value;
                    cmd.Parameters.Add(statusParam);
                    cmd.ExecuteNonQuery();
                }
            }

            return ret;
        }
        Logger m_logger; 

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                { m_logger = OBVATO.Utilities.Logging.Logger.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType.FullName); }
                return m_logger;
            }
        }
    }
}
