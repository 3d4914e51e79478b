/*
 * Ledger schema step after LedgerSchema_1_26 that ensures a credit note types classification
 * exists, falling back to one found by its French name. It adds a Regular credit note item, links
 * it to two GLAccount system accounts and assigns it to every credit transaction that has no type
 * yet. Each step returns the first non-Ok status at once.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataAccess;
using OBVATO.Core.MetaData;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Classes;
using OBVATO.Utilities;
using System.Data;
using OBVATO.Utilities.Extensions;
using System.Reflection;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
    public sealed class LedgerSchema_1_27 : Schema
    {
        public LedgerSchema_1_27()
            : base("ledger")
        {
            AddParent("LedgerSchema_1_26");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        { return new DALedgerSchema_1_27(storage); }

        protected override Status Migrate(DbStorage storage, IJCProgress progress)
        {
            var ret = base.Migrate(storage, progress);
            // The base migration must succeed before any data is written.
            if (ret != Status.Ok)
                return ret;

            var context = new Context();
            context.Storage = storage;
            context.CurrentUserCode = "jcupdate";
            context.Mode = ContextMode.Migration;

            var names = new System.Collections.Generic.Dictionary<string, string>();
            names.Add("fr", "Types de note de crédit");
            names.Add("en", "Credit note types");

            // No class ids are given; a null result leads to a lookup by the French name, NotFound
            // when that also fails, otherwise the found definition is tagged and saved.
            var cDef = BTClassification.CreateClassificationDef(names, ClassificationSystemIds.CreditNoteTypes, null, context);
            if (cDef == null)
            {
                var t = BTClassification.GetClassificationDefByName(context, "Types de note de crédit", true);
                if (t == null)
                    return Status.NotFound;

                t.SystemId = ClassificationSystemIds.CreditNoteTypes;
                ret = t.Save();
                if (ret != Status.Ok)
                    return ret;

                cDef = t;
            }

            var dic = new System.Collections.Generic.Dictionary<string, string>();
            dic.Add("fr", "Note de crédit régulière");
            dic.Add("en", "Regular credit note");

            var v = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("classification_item_value", dic, context, false);

            var newItem = new ClassificationItem(context);
            newItem.Value = v;
            newItem.Definition = cDef;
            newItem.Rank = -1;
            // The item is saved before the links and the update because all of them use its Id.
            ret = newItem.Save();

            if (ret != Status.Ok)
                return ret;

            // First link, rank 1, to the CO00403Clients system account; Create is given 0, and the
            // item, class and object ids are set afterwards.
            var clinkAR = Singleton<ClassificationItemLinkCreator>.Instance.Create(0, context);
            clinkAR.ClassificationItemId = newItem.Id;
            clinkAR.ObjectClassId = ClassIds.Get(typeof(GLAccount));
            clinkAR.ObjectId = BTGL.GetSystemAccountId(context, (int)AccountCore.CO00403Clients, null);
            clinkAR.Rank = 1;
            ret = clinkAR.Save();

            if (ret != Status.Ok)
                return ret;

            // Second link, rank 2, to the CO00406ProduitsNonTaxables system account, also typed as
            // a GLAccount object.
            var clinkRT = Singleton<ClassificationItemLinkCreator>.Instance.Create(0, context);
            clinkRT.ClassificationItemId = newItem.Id;
            clinkRT.ObjectClassId = ClassIds.Get(typeof(GLAccount));
            clinkRT.ObjectId = BTGL.GetSystemAccountId(context, (int)AccountCore.CO00406ProduitsNonTaxables, null);
            clinkRT.Rank = 2;
            ret = clinkRT.Save();

            if (ret != Status.Ok)
                return ret;

            using (var cmd = storage.CreateCommand())
            {
                cmd.CommandType = CommandType.Text;
                // Only credit transactions whose type_id is null or 0 get the new item, so credits
                // that already have a type keep it; the item id is passed as @typeId.
                cmd.CommandText = "UPDATE ledger.subledger_transaction SET type_id = @typeId WHERE ";
                cmd.CommandText += " COALESCE (type_id,0) = 0 ";
                cmd.CommandText += " AND trans_type = " + (int)SubLedgerTransactionType.Credit;
                var typeParam = cmd.CreateParameter();
                typeParam.ParameterName = "@typeId";
                typeParam.Value = newItem.Id;
                cmd.Parameters.Add(typeParam);
                cmd.ExecuteNonQuery();
            }

            // Every earlier status was checked, so ret is Ok here; the row count from the update
            // is not used.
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
