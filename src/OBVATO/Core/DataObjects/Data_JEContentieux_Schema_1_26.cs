/*
 * Migration step that saves a new EventHookDef for the EmailNotification event and returns the
 * status of that save. No hook definitions are set on it. The context attributes the row to the
 * jcupdate user code and runs the save in migration mode.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
    public sealed class Data_JEContentieux_Schema_1_26 : Schema
    {
        #region Private members

        private Logger m_logger = null;

        #endregion

        #region Constructor

        public Data_JEContentieux_Schema_1_26()
            : base("data_je_contentieux")
        {
            AddParent("Data_JEContentieux_Schema_1_25");
        }

        #endregion

        #region Schema override

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAData_JEContentieux_Schema_1_26(storage);
        }

        protected override Status Migrate(DbStorage storage, IJCProgress progress)
        {
            Context c = new Context() { Storage = storage, CurrentUserCode = "jcupdate", Mode = ContextMode.Migration };

            EventHookDef eventHookDef = new EventHookDef(c);
            // Only the event name is set; HookDefinitions keeps whatever the constructor gives it.
            eventHookDef.EventName = "EmailNotification";

            return eventHookDef.Save();
        }

        #endregion

        #region Private properties

        /// <summary>
        /// Built through Logger.GetLogger on first read and cached in m_logger.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.Data_JEContentieux_Schema_1_26");
                }
                return m_logger;
            }
        }

        #endregion
    }
}
