using System.Collections.Generic;
using OBVATO.Core.Types;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Core.Filter;
using System.Security.Cryptography.X509Certificates;
using OBVATO.Core.Milestones;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Schema to install in order to use the matter assignation activity definition
    /// </summary>
    public sealed class Data_JEMandat_Schema_1_4 : Schema
    {
        #region Member

        private OBVATO.Utilities.Logging.Logger m_logger;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public Data_JEMandat_Schema_1_4()
            : base("data_je_mandat")
        {
            // The parent is given by class name, so Data_JEMandat_Schema_1_3 is applied before
            // this step.
            AddParent("Data_JEMandat_Schema_1_3");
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
            return new DAData_JEMandat_Schema_1_4(storage);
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

            // A fresh context bound to this storage, in migration mode and with a fixed user code,
            // is used for the calls below.
            Context l_context = new Context();
            l_context.Storage = storage;
            l_context.CurrentUserCode = "jcupdate";
            l_context.Mode = ContextMode.Migration;

            #endregion

            // Adds the English and French description; 33 here matches the system id of the
            // activity definition created below, so both numbers must change together.
            Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("activity_definition_description", new Dictionary<string, string>() { { "en", "Matter assignation" }, { "fr", "Assignation de dossier" } }, l_context, true, 33, 0);

            // Caches are cleared after the string is added so the definition creation below does
            // not read entries cached before it existed.
            Singleton<JCCache>.Instance.ClearAll();

            // Create the ACTIVITY_DEFINITIONS
            return OBVATO.Core.BusinessTools.BTActivityDefinition.CreateSystemActivityDefinitions(new List<SystemActivityDef> { new SystemActivityDef(33, null) }, l_context);
        }

        #endregion

        #region Private properties

        private OBVATO.Utilities.Logging.Logger Log
        {
            get
            {
                // The logger is created on first use and then reused by this instance.
                if (m_logger == null)
                {
                    m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataObjects.Data_JEMandat_Schema_1_4");
                }
                return m_logger;
            }
        }

        #endregion
    }
}
