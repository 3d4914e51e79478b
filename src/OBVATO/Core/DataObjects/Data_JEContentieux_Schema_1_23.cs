/*
 * Migration step on data_je_contentieux that merges duplicate activity-definition-type
 * classification items and then adds one intervenor-role item. System ids 9 and 10 are handled in
 * turn. When more than one item under the activity-def-types definition carries the id, the
 * lowest-Id item is kept. A first batch update repoints every link aimed at the others to that
 * item, and a second batch flags the others as deleted. Next, one intervenor role is built through
 * Data_JEContentieux_Schema_1_0.CreateClassificationItem and saved. Both phases are skipped when
 * the activity-def-types definition is not found.
 */
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Core.DataObjects
{
    public sealed class Data_JEContentieux_Schema_1_23 : Schema
    {
        #region Private members

        private Logger m_logger = null;

        #endregion

        #region Constructor

        public Data_JEContentieux_Schema_1_23()
            : base("data_je_contentieux")
        {
            AddParent("Data_JEContentieux_Schema_1_22");
        }

        #endregion

        #region Schema override

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAData_JEContentieux_Schema_1_23(storage);
        }

        protected override Status Migrate(DbStorage storage, IJCProgress progress)
        {
            // Every save in this step runs under the jcupdate user code and in migration mode.
            Context c = new Context() { Storage = storage, CurrentUserCode = "jcupdate", Mode = ContextMode.Migration };

            Status s = Status.Success;

            ClassificationDef activityDefTypes = BTClassification.GetClassificationDef(c, ClassificationSystemIds.ActivityDefTypes, false);

            if (activityDefTypes != null)
            {
                // Each system id is merged on its own, and a failed link update for either id ends
                // the whole migration.
                foreach (int item in new int[] { 9, 10 })
                {
                    ClassificationItemCollection toRemove = new ClassificationItemCollection(c);
                    toRemove.Load(new Criteria()
                    .Add(new Criterion(ListEntity.ClassificationItem, ClassificationItemAttributes.ClassificationDefId, activityDefTypes.Id, Criterion.Operators.Equal))
                    .Add(new Criterion(ListEntity.ClassificationItem, ClassificationItemAttributes.SystemId, item, Criterion.Operators.Equal))
                    );

                    // With zero or one match there is nothing to merge. Example: items with Ids
                    // 40, 12 and 33 for system id 9 keep 12, and 40 and 33 are merged into it.
                    if (toRemove.Count > 1)
                    {
                        ClassificationItem toKeep = toRemove.OrderBy(x => x.Id).FirstOrDefault();
                        // From here on, toRemove holds only the duplicates, so the Id arrays built
                        // below never include the kept item.
                        toRemove.Remove(toKeep);

                        ClassificationItemLinkCollection linkCollection = new ClassificationItemLinkCollection(c);
                        JCAttributeCollection attributes = new JCAttributeCollection();
                        attributes[ClassificationItemLinkAttributes.ClassificationItemId] = toKeep.Id;
                        // Links are repointed before the duplicates are flagged deleted, so no
                        // link is left on an item this step marks deleted.
                        Criterion crit = new Criterion(ListEntity.ClassificationItemLink, ClassificationItemLinkAttributes.ClassificationItemId, toRemove.Select(x => x.Id).ToArray(), Criterion.Operators.In);
                        s = linkCollection.DataAccessInstance.BatchUpdate(attributes, crit);

                        if (s != Status.Success)
                        {
                            // Failures are logged and returned, so the duplicates are not deleted.
                            Log.Error("Failed to update classifications item link.");
                            return s;
                        }

                        attributes = new JCAttributeCollection();
                        // The duplicates are marked through the Deleted tracking attribute in one
                        // batch, not removed row by row.
                        attributes[TrackingAttributes.Deleted] = true;
                        crit = new Criterion(ListEntity.ClassificationItem, StandardAttributes.Id, toRemove.Select(x => x.Id).ToArray(), Criterion.Operators.In);
                        s = toRemove.DataAccessInstance.BatchUpdate(attributes, crit);

                        // Here the failure is only logged and the loop goes on; s keeps the failed
                        // status until a later operation assigns it again.
                        if (s != Status.Success)
                        {
                            Log.Error("Failed to delete classifications item.");
                        }
                    }
                }

                var titleAndFunctionDef = new int[] { 1, 3, 2, 21 };
                // The matter-type items are handed to CreateClassificationItem together with each
                // new role.
                var matterTypes = BTClassification.GetClassificationDef(c, ClassificationSystemIds.MatterTypes, false).Items;

                var toCreate = new List<ClassificationItemCreatorHelper>();

                // The helper gets the code, French and English labels, the Judge role system id
                // and the title-and-function array above.
                toCreate.Add(new ClassificationItemCreatorHelper("WJDG", "Juge", "Judge", IntervenorRoleSystemIds.Judge, titleAndFunctionDef));

                var def = BTClassification.GetClassificationDef(c, ClassificationSystemIds.IntervenorRole, false);

                // Each role is saved as soon as it is built. The first failed save is logged with
                // the item's French value and returned, and earlier saves stay in place.
                foreach (var item in toCreate)
                {
                    ClassificationItem cci = Data_JEContentieux_Schema_1_0.CreateClassificationItem(item, c, matterTypes, def, true);
                    s = cci.Save();
                    if (s != Status.Success)
                    {
                        Log.Error("Unable to create the IntervenorRoleClassification - " + cci.Value.Values["fr"]);
                        return s;
                    }
                }
            }


            // Returns the status of the last operation run, or Success when the activity-def-types
            // definition is missing.
            return s;
        }

        #endregion

        #region Private properties

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.Data_JEContentieux_Schema_1_23");
                }
                return m_logger;
            }
        }
        #endregion
    }
}
