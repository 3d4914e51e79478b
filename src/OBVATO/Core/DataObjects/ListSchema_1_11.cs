/*
 * List schema step after ListSchema_1_10 that groups matter type items. Each item's GroupId
 * becomes the id of the item whose SystemId matches its BasedOnSystemId, or else its own id. Items
 * carrying a system id are made active, and the whole definition is saved once at the end.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Classes;
using System.Linq;
using OBVATO.Utilities.Logging;
using System.Reflection;


namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Schema for List.
    /// </summary>
    public sealed class ListSchema_1_11 : Schema
    {
        /// <summary>
        /// Initializes the schema.
        /// </summary>
        public ListSchema_1_11()
            : base("list")
        {
            AddParent("ListSchema_1_10");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        { return new DAListSchema_1_11(storage); }

        protected override Status Migrate(DbStorage storage, IJCProgress progress)
        {
            var ret = base.Migrate(storage, progress);
            if (ret != Status.Ok)
                return ret;

            var context = new Context();
            context.Storage = storage;
            context.CurrentUserCode = "jcupdate";
            context.Mode = ContextMode.Migration;
            var def = BTClassification.GetClassificationDef(context, ClassificationSystemIds.MatterTypes, true);

            // A missing or empty matter type definition is logged and ends the step with NotFound.
            if (def == null || def.Items == null || !def.Items.Any())
            {
                Log.Error("Unable to load matter types.");
                return Status.NotFound;
            }

            // Maps SystemId to item Id for system items; if two items share a SystemId, the later
            // one wins.
            var dic = new System.Collections.Generic.Dictionary<int, int>();
            foreach (var item in def.Items.Where(x => x.SystemId != 0))
            { dic[item.SystemId] = item.Id; }

            foreach (var item in def.Items)
            {
                // Example: item Id 10 with SystemId 3 and no base gets GroupId 10, item Id 25
                // based on SystemId 3 gets 10, and an item based on an unknown SystemId 7 groups
                // to its own Id.
                if (item.BasedOnSystemId == null)
                { item.GroupId = item.Id; }
                else if (dic.ContainsKey(item.BasedOnSystemId.Value))
                { item.GroupId = dic[item.BasedOnSystemId.Value]; }
                else
                { item.GroupId = item.Id; }

                if (item.SystemId != 0 && !item.IsActive)
                { item.IsActive = true; }
            }

            ret = def.Save();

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
