/*
 * Migration step that adds one statutory-holiday set, identified by the CivicDays system id, to
 * the data_je_contentieux data. Its name is a localizable string built from the CivicDaysName core
 * resource under that same system id. The set is marked version 1.0 and excludes weekends. The
 * status of its single save is the step's result.
 */
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccess;
using OBVATO.Core.MetaData;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataObjects
{
    public sealed class Data_JEContentieux_Schema_1_24 : Schema
    {
        #region Private members

        private Logger m_logger = null;

        #endregion

        #region Constructor

        public Data_JEContentieux_Schema_1_24()
            : base("data_je_contentieux")
        {
            AddParent("Data_JEContentieux_Schema_1_23");
        }

        #endregion

        #region Schema override

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAData_JEContentieux_Schema_1_24(storage);
        }

        protected override Status Migrate(DbStorage storage, IJCProgress progress)
        {
            // Saves in this step are attributed to the jcupdate user code and run in migration
            // mode.
            Context c = new Context() { Storage = storage, CurrentUserCode = "jcupdate", Mode = ContextMode.Migration };

            StatutoryHolidays sh = new StatutoryHolidays(c) 
            { 
                Name = LocalizableStringManager.Instance.CreateLocalisableString("statutory_holidays_name", CoreStrings.ResourceManager, "CivicDaysName", c, true, StatutoryHolidaysSystemId.CivicDays),
                Version = new Version("1.0"),
                SystemId = StatutoryHolidaysSystemId.CivicDays,
                IncludeWeekends = false
            };

            return sh.Save();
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
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.Data_JEContentieux_Schema_1_24");
                }
                return m_logger;
            }
        }

        #endregion
    }
}
