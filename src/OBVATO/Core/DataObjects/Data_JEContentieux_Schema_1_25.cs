/*
 * Migration step that attaches one activity hook to the OpeningMatter event. The hook names the
 * activity definition fetched with 1, has no assignee, uses the default Done status and lasts zero
 * minutes. It is added to a new HookDefs list on a new EventHookDef, and the status of that save
 * is the step's result.
 */
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Core.Validation;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
    public sealed class Data_JEContentieux_Schema_1_25 : Schema
    {
        #region Private members

        private Logger m_logger = null;

        #endregion

        #region Constructor

        public Data_JEContentieux_Schema_1_25()
            : base("data_je_contentieux")
        {
            AddParent("Data_JEContentieux_Schema_1_24");
        }

        #endregion

        #region Schema override

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAData_JEContentieux_Schema_1_25(storage);
        }

        protected override Status Migrate(DbStorage storage, IJCProgress progress)
        {
            Context c = new Context() { Storage = storage, CurrentUserCode = "jcupdate", Mode = ContextMode.Migration };

            // GetActivityDefinition and GetDefaultStatusClassification are dereferenced at once,
            // so both must find a record in the data being migrated.
            ActivityHookDef ftlHook = new ActivityHookDef()
            {
                ActivityDefinitionId = BTActivityDefinition.GetActivityDefinition(1, c).Id,
                AssigneeType = AssigneeType.NoAssignee,
                ActivityStateId = BTActivity.GetDefaultStatusClassification(c, ActivityStatusIds.Done).Id,
                LengthInMinutes = 0,
            };

            EventHookDef eventHookDef = new EventHookDef(c);
            eventHookDef.EventName = "OpeningMatter";
            // A new HookDefs is assigned before Hooks is touched, so the hook is added to this
            // definition's own list.
            eventHookDef.HookDefinitions = new HookDefs();
            eventHookDef.HookDefinitions.Hooks.Add(ftlHook);

            return eventHookDef.Save();
        }

        #endregion

        #region Private properties

        /// <summary>
        /// Created on first read through Logger.GetLogger and cached for later reads.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.Data_JEContentieux_Schema_1_25");
                }
                return m_logger;
            }
        }
        #endregion
    }
}
