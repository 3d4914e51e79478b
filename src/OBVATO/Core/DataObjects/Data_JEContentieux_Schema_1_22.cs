/*
 * Registers the data_je_contentieux schema step that follows Data_JEContentieux_Schema_1_21 and
 * hands out its data-access object. It overrides no migration step. The parent is named by string
 * in the constructor, and GetDataAccessInstance builds a DAData_JEContentieux_Schema_1_22 bound to
 * the storage it is given.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
    public sealed class Data_JEContentieux_Schema_1_22 : Schema
    {
        #region Private members

        private Logger m_logger = null;

        #endregion

        #region Constructor

        public Data_JEContentieux_Schema_1_22()
            : base("data_je_contentieux")
        {
            AddParent("Data_JEContentieux_Schema_1_21");
        }

        #endregion

        #region Schema override

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAData_JEContentieux_Schema_1_22(storage);
        }
        #endregion

        #region Private properties

        /// <summary>
        /// Created through Logger.GetLogger on first read and cached in m_logger for later reads.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.Data_JEContentieux_Schema_1_22");
                }
                return m_logger;
            }
        }

        #endregion
    }
}
