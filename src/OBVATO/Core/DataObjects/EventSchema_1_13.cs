using System;
using System.Linq;
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Each DataObjects schema update class has a specific version linked to that model. The increment consists
    /// of an incrementation of the revision number. 
    /// </summary>
    public sealed class EventSchema_1_13 : Schema
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public EventSchema_1_13()
            : base("event")
        {
            // Chains to 1.12; IndexedDataSchema_1_20 depends on this version, so the activity
            // state move below runs before that index step.
            AddParent("EventSchema_1_12");
        }

        /// <summary>
        /// OVERRIDE -
        /// Get the Data Access instance of this schema version
        /// </summary>
        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAEventSchema_1_13(storage);
        }

        /// <summary>
        /// OVERRIDE -
        /// Data migration procedures to reach this schema version
        /// </summary>
        protected override Status Migrate(DbStorage storage, IJCProgress progress)
        {
            // Unlike the other migrations, base.Migrate is not called here.
            var tmpContext = new Context { Storage = storage, CurrentUserCode = "jcupdate", Mode = ContextMode.Migration };
            // Indexation is turned off so each activity save below does not reindex.
            tmpContext.DisableIndexation();

            var result = Status.Success;

            // Page size for loading activities. For example, 2500 activities give 2500 / 999 + 1 =
            // 3 passes at offsets 0, 999 and 1998; an exact multiple adds one empty pass.
            const uint qtyMatterPerpass = 999;
            if (progress != null)
            {
                progress.Reset(CoreStrings.StepAppOptimization);
                progress.IncrementValue(null, "Mise à jours des activités...");
            }

            ActivityCollection activities = new ActivityCollection(tmpContext);
            var count = activities.QueryCount();
            if (progress != null)
            {
                progress.Value = 0;
                progress.Maximum = count;
            }
            // Cached definitions are cleared so the loads below read the current database state.
            Singleton<JCCache>.Instance.ClearAll();

            #region Retirer l'activité status de la définition de classification "ActivityClassification"
            if (result == Status.Success)
            {
                //Retire le ActivityClassification de la classification "ActivityStatus", l'activityStatus aura dorénavant son propre ACS Attribute
                ClassificationDef defActivity = new ClassificationDef(tmpContext);
                // If the ActivityStatus definition is missing, the link removal is skipped and the
                // activity pass still runs.
                if (defActivity.Load(new Criterion(ListEntity.ClassificationDef, ClassificationDefAttributes.SystemId,
                    ClassificationSystemIds.ActivityStatus)) == Status.Success)
                {
                    // Only the link to the Activity class is removed; links to other classes stay
                    // on the definition.
                    ClassificationDefLink defLink = defActivity.DefLinks.FirstOrDefault(x => x.ObjectClassId == ClassIds.Get(typeof(Activity)));
                    if (defLink != null)
                    {
                        defActivity.DefLinks.Remove(defLink);
                        // A failed save here stops the migration before the activity loop runs.
                        result = defActivity.Save();
                        if (result != Status.Success)
                            return result;
                    }
                }
            }
            #endregion

            #region ACS migration to ActivityStateCatalog
            //Set each activity 's status to the matching one
            var passes = (int)(count / qtyMatterPerpass) + 1;
            // Paging relies on the ascending Id sort, so each pass reads a stable, non-overlapping
            // slice while activities are saved.
            for (int i = 0; i < passes; i++)
            {
                //Modifying each activity in order to have the state set in activityStatus from their ACS Attr "ClassificationItem";
                //and remove them from the classification link
                ActivityCollection workingColl = new ActivityCollection(tmpContext)
                {
                    SortDescriptor = {
                        {EventEntity.Activity, StandardAttributes.Id, SortOrder.Ascending}
                    }
                };
                workingColl.Load((uint)i * qtyMatterPerpass, qtyMatterPerpass);

                //Charger les relation ACS<->ACSItem<-ACSitemDef
                ClassificationItemLinkCollection itemLinks = workingColl.LoadRelatedClassifications();
                ClassificationItemCollection relatedItems = itemLinks.LoadRelatedClassificationItems();
                ClassificationDefCollection relatedDefs = relatedItems.LoadRelatedClassificationDefs();
                //Assigner les relations ACSitemDef<-ACSItem
                relatedItems.AssignClassificationDefs(relatedDefs);
                //Assigner les relations ACSitemlink<->ACSItem
                itemLinks.AssignClassificationItems(relatedItems);
                workingColl.AssignClassifications(itemLinks);


                //passe en boucle, peut-être long sur un gros dataset; mais pas le choix.
                foreach (var activity in workingColl)
                {
                    if (activity.Classifications.Count > 0)
                    {
                        // Only the first ActivityStatus classification moves; any others on the
                        // same activity are left in place.
                        var status = activity.Classifications.FirstOrDefault(x => x.ClassificationItem.Definition.SystemId == ClassificationSystemIds.ActivityStatus);
                        if (status != null)
                        {
                            // The classification item id becomes the state id, so state ids must
                            // equal the former status item ids.
                            activity.ActivityStateId = status.ClassificationItemId;
                            activity.Classifications.Remove(status);

                            // The first activity that fails to save stops the migration, and
                            // earlier pages stay migrated.
                            result = activity.Save();
                            if (result != Status.Success)
                            {
                                Log.Error("Erreur lors de la migration de l'activité {0}: \n Status retourné: {1}", activity.Id, result.ToString());
                                return result;
                            }
                        }
                    }

                    // Progress advances for every activity, whether migrated or not, so it ends at
                    // count.
                    if (progress != null)
                        progress.Value++;
                    #endregion
                }
            }
            return result;
        }

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.EventSchema_1_13");
                return m_logger;
            }
        }
        private Logger m_logger = null;
    }
}
