/*
 * Migration step for the data_je_contentieux schema that creates two immutable items in the
 * activity definition type classification, labelled Cours/Court and Prescription. It then assigns
 * those items as the code type of existing activity definitions: system id 8 gets the court item
 * and system id 5 gets the prescription item. The items are saved before any definition refers to
 * them. A failed save is logged with its item text or system id, and its status is returned
 * immediately, leaving the earlier steps committed.
 */
using OBVATO.Core.Types;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Classes;
using OBVATO.Core.Filter;
using System.Security.Cryptography.X509Certificates;
using OBVATO.Core.Milestones;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Schema adding the court and prescription activity definition types
    /// </summary>
    public sealed class Data_JEContentieux_Schema_1_21 : Schema
    {
        #region Member

        /// <summary>
        /// Holds the logger once Log has been read. It is null before the first error is logged.
        /// </summary>
        private OBVATO.Utilities.Logging.Logger m_logger;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public Data_JEContentieux_Schema_1_21()
            : base("data_je_contentieux")
        {
            AddParent("Data_JEContentieux_Schema_1_20");
        }

        #endregion

        #region Methods

        /// <summary>
        /// Get the instance of the DA object used to create Date Storage Schema
        /// </summary>
        /// <param name="storage">The DB Storage needed to created the schema content</param>
        /// <returns></returns>
        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAData_JEContentieux_Schema_1_21(storage);
        }

        /// <summary>
        /// Migrate the Schema with the given storage
        /// </summary>
        /// <param name="storage">The storage used to migrate the Schema</param>
        /// <param name="progress">A progress pointer</param>
        /// <returns>The status</returns>
        protected override Status Migrate(DbStorage storage, IJCProgress progress)
        {
            #region General part

            // Everything below reads and writes through this Context in Migration mode, bound to
            // the given storage. base.Migrate is not invoked.
            Context l_context = new Context();
            l_context.Storage = storage;
            l_context.CurrentUserCode = "jcupdate";
            l_context.Mode = ContextMode.Migration;

            #endregion

            Status l_st = Status.Success;

            ClassificationDef l_codeTypeDef = OBVATO.Core.BusinessTools.BTClassification.GetClassificationDef(l_context, ClassificationSystemIds.ActivityDefTypes, false);
            // The court item is made through
            // Data_JEContentieux_Schema_1_0.CreateClassificationItem, with its labels and the
            // number 9 passed to the helper as given. It is marked immutable before saving.
            ClassificationItem l_item = Data_JEContentieux_Schema_1_0.CreateClassificationItem(new ClassificationItemCreatorHelper("", "Cours", "Court", 9, null, null), l_context, null, l_codeTypeDef, true);
            l_item.IsImmutable = true;
            l_st = l_item.Save();
            if (l_st != Status.Success)
            {
                // Only the fr entry of the item's value goes into the message, so building it
                // assumes that entry exists.
                Log.Error("Unable to create the ActivityDefTypeClassification - " + l_item.Value.Values["fr"]);
                return l_st;
            }

            // The prescription item follows the same path with the number 10. It is saved only
            // after the court item succeeded.
            ClassificationItem l_item1 = Data_JEContentieux_Schema_1_0.CreateClassificationItem(new ClassificationItemCreatorHelper("", "Prescription", "Prescription", 10, null, null), l_context, null, l_codeTypeDef, true);
            l_item1.IsImmutable = true;
            l_st = l_item1.Save();
            if (l_st != Status.Success)
            {
                Log.Error("Unable to create the ActivityDefTypeClassification - " + l_item1.Value.Values["fr"]);
                return l_st;
            }

            // Kept in a variable so the filter and the error message below report the same system
            // id.
            int l_sId = 8;
            ActivityDefinitionCollection l_activityList = new ActivityDefinitionCollection(l_context);
            l_activityList.Load(new OBVATO.Core.Filter.Criterion(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.SystemId, l_sId, OBVATO.Core.Filter.Criterion.Operators.Equal), 0, 0);

            foreach (ActivityDefinition l_activity in l_activityList)
            {
                // All definitions with system id 8 take the court item's Id. With no match, the
                // loop is skipped and an empty collection is saved.
                l_activity.CodeTypeId = l_item.Id;
            }

            // One save call writes the whole collection after every CodeTypeId in it has been set.
            l_st = l_activityList.Save();
            if (l_st != Status.Success)
            {
                Log.Error("Unable to save the activity definitions for system id " + l_sId);
                return l_st;
            }

            l_sId = 5;
            // Reassigning to a new collection keeps the id 8 definitions out of this second save.
            l_activityList = new ActivityDefinitionCollection(l_context);
            l_activityList.Load(new OBVATO.Core.Filter.Criterion(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.SystemId, l_sId, OBVATO.Core.Filter.Criterion.Operators.Equal), 0, 0);

            foreach (ActivityDefinition l_activity in l_activityList)
            {
                l_activity.CodeTypeId = l_item1.Id;
            }

            l_st = l_activityList.Save();
            if (l_st != Status.Success)
            {
                Log.Error("Unable to save the activity definitions for system id " + l_sId);
                return l_st;
            }

            return l_st;
        }

        #endregion

        #region Private properties

        /// <summary>
        /// Lazily creates the logger on first access and reuses it on later calls.
        /// </summary>
        private OBVATO.Utilities.Logging.Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataObjects.Data_JEContentieux_Schema_1_21");
                }
                return m_logger;
            }
        }

        #endregion
    }
}
