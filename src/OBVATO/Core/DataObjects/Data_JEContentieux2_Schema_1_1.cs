/*
 * Declares version 1.1 of the "data_je_contentieux2" schema, parented to 1.0. Its data-access
 * object is a DAData_JEContentieux2_Schema_1_1 bound to the given storage, and its logger is
 * created on first use.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataAccess.Schema;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;

namespace OBVATO.Core.DataObjects
{
    public sealed class Data_JEContentieux2_Schema_1_1 : Schema
    {
        public Data_JEContentieux2_Schema_1_1() : base("data_je_contentieux2")
        {
            AddParent(nameof(Data_JEContentieux2_Schema_1_0));
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAData_JEContentieux2_Schema_1_1(storage);
        }

        /// <summary>
        /// The migration returns Success without reading or writing any records, so this version's
        /// data step leaves stored data unchanged.
        /// </summary>
        protected override Status Migrate(DbStorage storage, IJCProgress progress)
        {
            var context = new Context();
            context.Storage = storage;
            context.CurrentUserCode = "jcupdate";
            context.Mode = ContextMode.Migration;

            return Status.Success;
        }

        private OBVATO.Utilities.Logging.Logger m_logger;
        private OBVATO.Utilities.Logging.Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataObjects.Data_JEContentieux2_Schema_1_1");
                }
                return m_logger;
            }
        }
    }
}
