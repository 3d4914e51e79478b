/*
 * Declares version 1.2 of the "data_je_contentieux2" schema, parented to 1.1. Its migration
 * registers one event hook definition for the event name "MatterIntervenantChanged" and returns
 * the status of that single save.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataAccess.Schema;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;

namespace OBVATO.Core.DataObjects
{
    public sealed class Data_JEContentieux2_Schema_1_2 : Schema
    {
        public Data_JEContentieux2_Schema_1_2() : base("data_je_contentieux2")
        {
            AddParent(nameof(Data_JEContentieux2_Schema_1_1));
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAData_JEContentieux2_Schema_1_2(storage);
        }

        protected override Status Migrate(DbStorage storage, IJCProgress progress)
        {
            // Only the event name is set before the hook definition is saved, and its other
            // properties keep the values EventHookDef gives them.
            var eventHookDef = new EventHookDef(new Context() { Storage = storage, CurrentUserCode = "jcupdate", Mode = ContextMode.Migration });
            eventHookDef.EventName = "MatterIntervenantChanged";
            return eventHookDef.Save();
        }

        private OBVATO.Utilities.Logging.Logger m_logger;
        private OBVATO.Utilities.Logging.Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataObjects.Data_JEContentieux2_Schema_1_2");
                }
                return m_logger;
            }
        }
    }
}
