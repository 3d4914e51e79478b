using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Core.Validation;
using OBVATO.Core.BusinessTools;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;

namespace OBVATO.Core.DataObjects
{
    public sealed class Data_JEContentieux_Schema_1_19 : Schema
    {
        #region Constructors
        public Data_JEContentieux_Schema_1_19()
                : base("data_je_contentieux")
        {
            this.AddParent("Data_JEContentieux_Schema_1_18");
        }
        #endregion

        #region Static Methods
        /// <summary>
        /// Gets an instance of the DataAccess for this schema.
        /// </summary>
        /// <param name="storage">The storage to use to get the instance.</param>
        /// <returns>An instance of the DataAccess</returns>
        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAData_JEContentieux_Schema_1_19(storage);
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// Takes the necessary actions to upgrade the schema.
        /// </summary>
        /// <param name="storage">The storage in which to perform the upgrade.</param>
        /// <param name="progress">Used to report the progresss.</param>
        /// <returns>A Status indicating if the upgrade action was successful.</returns>
        protected override Status Migrate(DbStorage storage, IJCProgress progress)
        {
            var context = new Context
            {
                Storage = storage,
                CurrentUserCode = "jcupdate",
                Mode = ContextMode.Migration,
            };

            Singleton<LocalizableStringManager>.Instance.CreateLocalisableString(
                "activity_definition_description",
                new Dictionary<string, string>()
                {
                    { "en", "Chronometer" },
                    { "fr", "Chronomètre" }
                },
                context,
                true,
                32,
                0
                );

            // clear the cache
            Singleton<JCCache>.Instance.ClearAll();

            var newDefinition = new SystemActivityDef(
                32,
                x => {
                    x.IsOutlay = false;
                });

            return BTActivityDefinition.CreateSystemActivityDefinitions(new List<SystemActivityDef> { newDefinition }, context);

        }
        #endregion

        #region Private Properties

        /// <summary>
        /// Gets the Logger to be used by this instance.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerNonUserCode]
        [GeneratedCode("WelveVia Scripts", "1.0.0")]
        private Logger Log
        {
            get
            {
                if (this.m_logger == null)
                {
                    this.m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.Data_JEContentieux_Schema_1_19");
                }
                return this.m_logger;
            }
        }
        #endregion

        #region Private Fields

        [EditorBrowsable(EditorBrowsableState.Never)]
        [GeneratedCode("WelveVia Scripts", "1.0.0")]
        private Logger m_logger;

        #endregion
    }
}
