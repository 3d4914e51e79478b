/*
 * Schema step on data_je_contentieux whose parent is Data_JEContentieux_Schema_1_26. It adds no
 * migration of its own, and GetDataAccessInstance returns a DAData_JEContentieux_Schema_1_27 bound
 * to the storage it is given.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
    public sealed class Data_JEContentieux_Schema_1_27 : Schema
    {
        #region Private members

        private Logger m_logger = null;

        #endregion

        #region Constructor

        public Data_JEContentieux_Schema_1_27()
            : base("data_je_contentieux")
        {
            AddParent("Data_JEContentieux_Schema_1_26");
        }

        #endregion

        #region Schema override

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAData_JEContentieux_Schema_1_27(storage);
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
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.Data_JEContentieux_Schema_1_27");
                }
                return m_logger;
            }
        }

        #endregion
    }
}
